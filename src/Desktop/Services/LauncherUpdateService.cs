/*
 * Asks the launcher API for the latest release built for the running platform, and compares
 * version strings against the compiled-in CurrentVersion. CheckAsync returns null when no base URL
 * is given or the server answers with a non-success status. IsNewer is static and independent of
 * the request.
 */
using System.Net.Http.Json;
using Launcher.Shared.Models;

namespace Launcher.Desktop.Services;

public sealed class LauncherUpdateService
{
    private readonly HttpClient _httpClient = new();

    public const string CurrentVersion = "0.0.1b";

    public async Task<LauncherRelease?> CheckAsync(string apiBaseUrl, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(apiBaseUrl))
            return null;

        var runtimeId = GetRuntimeId();
        var requestUrl = $"{apiBaseUrl.TrimEnd('/')}/api/launcher/releases/latest?runtimeId={runtimeId}";
        using var response = await _httpClient.GetAsync(requestUrl, cancellationToken);

        if (!response.IsSuccessStatusCode)
            return null;

        await using var body = await response.Content.ReadAsStreamAsync(cancellationToken);
        // A JSON null body gives null; malformed JSON throws to the caller.
        return await System.Text.Json.JsonSerializer.DeserializeAsync<LauncherRelease>(body,
            new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web),
            cancellationToken);
    }

    public static bool IsNewer(string? latest)
    {
        if (string.IsNullOrWhiteSpace(latest))
            return false;

        // Equality only, ignoring case: any non-blank tag other than CurrentVersion returns true,
        // with no ordering of versions.
        return !latest.Equals(CurrentVersion, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Windows always maps to win-x64 whatever the architecture; any OS that is neither Windows nor
    /// macOS is treated as Linux, e.g. an Arm64 Mac gives osx-arm64.
    /// </summary>
    private static string GetRuntimeId()
    {
        if (OperatingSystem.IsWindows())
            return "win-x64";

        if (OperatingSystem.IsMacOS())
            return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture == System.Runtime.InteropServices.Architecture.Arm64
                ? "osx-arm64"
                : "osx-x64";

        return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture == System.Runtime.InteropServices.Architecture.Arm64
            ? "linux-arm64"
            : "linux-x64";
    }
}
