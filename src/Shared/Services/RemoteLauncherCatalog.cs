using System.Net.Http.Headers;
using System.Net.Http.Json;
using Launcher.Shared.Models;

namespace Launcher.Shared.Services;

/// <summary>
/// Loads the project from the launcher API server and keeps players and skins there. A null base URL
/// takes the LAUNCHER_API_URL setting, else the default API address.
/// </summary>
public sealed class RemoteLauncherCatalog : ILauncherCatalog
{
    private readonly string _apiBaseUrl;
    private readonly HttpClient _httpClient;

    public RemoteLauncherCatalog(string? apiBaseUrl, HttpClient? httpClient)
    {
        var configured = apiBaseUrl ?? Environment.GetEnvironmentVariable("LAUNCHER_API_URL");
        _apiBaseUrl = (string.IsNullOrWhiteSpace(configured) ? "https://launcher-api.example" : configured).TrimEnd('/');
        _httpClient = httpClient ?? new HttpClient();
    }

    public async Task<LauncherProject> LoadAsync(CancellationToken cancellationToken = default) =>
        await _httpClient.GetFromJsonAsync<LauncherProject>($"{_apiBaseUrl}/api/launcher/project", FileLauncherCatalog.JsonOptions, cancellationToken)
            ?? throw new InvalidDataException("Сервер вернул пустой проект");

    public async Task SavePlayerAsync(PlayerProfile player, CancellationToken cancellationToken = default)
    {
        using var response = await _httpClient.PutAsJsonAsync(PlayerUrl(player.Nickname), player, FileLauncherCatalog.JsonOptions, cancellationToken);
        response.EnsureSuccessStatusCode();
    }

    public async Task<PlayerSkin> UploadSkinAsync(string nickname, string fileName, byte[] png, string model, CancellationToken cancellationToken = default)
    {
        using var content = new ByteArrayContent(png);
        content.Headers.ContentType = new MediaTypeHeaderValue("image/png");
        using var response = await _httpClient.PostAsync(
            $"{PlayerUrl(nickname)}/skins?fileName={Uri.EscapeDataString(fileName)}&model={Uri.EscapeDataString(model)}",
            content,
            cancellationToken);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<PlayerSkin>(FileLauncherCatalog.JsonOptions, cancellationToken)
            ?? throw new InvalidDataException("Сервер не вернул скин");
    }

    private string PlayerUrl(string nickname) => $"{_apiBaseUrl}/api/launcher/players/{Uri.EscapeDataString(nickname)}";
}
