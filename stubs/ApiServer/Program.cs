// Stand-in for the launcher API server, which is not part of this repository: a small ASP.NET minimal
// API on the loopback address that config/project.json names as ApiBaseUrl. It reads and writes the
// same project file (accounts, players) and serves the sample files beside it (config/files).
using System.Security.Cryptography;
using Launcher.Shared.Models;
using Launcher.Shared.Services;
using Microsoft.Extensions.FileProviders;

var configPath = args.Length > 0 ? args[0] : Path.Combine("config", "project.json");
var project = await new FileLauncherCatalog(configPath).LoadAsync();
await ApiStandIn.Create(configPath, project.ApiBaseUrl).RunAsync();

public static class ApiStandIn
{
    public static WebApplication Create(string configPath, string url)
    {
        var catalog = new FileLauncherCatalog(configPath);
        var gate = new SemaphoreSlim(1, 1);
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();

        Directory.CreateDirectory(catalog.SkinFolder);
        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(Path.GetDirectoryName(catalog.SkinFolder)!),
            RequestPath = "/files",
            ServeUnknownFileTypes = true
        });

        app.MapGet("/api/launcher/project", async () =>
            Json((await catalog.LoadAsync()) with { AuthAccounts = null }));

        app.MapPost("/api/v1/integrations/auth/signup", async (AuthRequest request) =>
        {
            await gate.WaitAsync();
            try {
                var loaded = await catalog.LoadAsync();
                var accounts = loaded.AuthAccounts ?? [];
                if (accounts.Any(a => a.Login.Equals(request.Login, StringComparison.OrdinalIgnoreCase)))
                    return Fail(StatusCodes.Status409Conflict, "Этот логин уже занят");

                var salt = RandomNumberGenerator.GetBytes(16);
                var account = new LauncherAuthAccount(request.Login, Hash(request.Password, salt), Convert.ToHexString(salt), Guid.NewGuid().ToString(), DateTimeOffset.UtcNow);
                await catalog.SaveAsync(loaded with { AuthAccounts = [.. accounts, account] });
                return Signed(account, "Регистрация выполнена");
            } finally {
                gate.Release();
            }
        });

        app.MapPost("/api/v1/integrations/auth/signin", async (AuthRequest request) =>
        {
            var account = (await catalog.LoadAsync()).AuthAccounts?
                .FirstOrDefault(a => a.Login.Equals(request.Login, StringComparison.OrdinalIgnoreCase));
            return account is null || Hash(request.Password, Convert.FromHexString(account.PasswordSalt)) != account.PasswordHash
                ? Fail(StatusCodes.Status401Unauthorized, "Неверный логин или пароль")
                : Signed(account, "Успешная авторизация");
        });

        app.MapGet("/api/launcher/releases/latest", async (string runtimeId) =>
        {
            var release = (await catalog.LoadAsync()).Releases?
                .Where(r => r.IsPublished && r.RuntimeId == runtimeId)
                .MaxBy(r => r.PublishedAt);
            return release is null ? Results.NotFound() : Json(release);
        });

        app.MapPut("/api/launcher/players/{nickname}", async (string nickname, PlayerProfile player) =>
        {
            await gate.WaitAsync();
            try {
                await catalog.SavePlayerAsync(player with { Nickname = nickname });
            } finally {
                gate.Release();
            }

            return Results.NoContent();
        });

        app.MapPost("/api/launcher/players/{nickname}/skins", async (HttpRequest request, string nickname, string fileName, string model) =>
        {
            using var body = new MemoryStream();
            await request.Body.CopyToAsync(body);
            var skin = await catalog.UploadSkinAsync(nickname, fileName, body.ToArray(), model);
            return Json(skin with { Url = $"{request.Scheme}://{request.Host}/files/skins/{Path.GetFileName(skin.Url)}" });
        });

        return app;
    }

    private static IResult Json(object value) => Results.Json(value, FileLauncherCatalog.JsonOptions);

    private static IResult Fail(int statusCode, string message) => Results.Json(new { message }, statusCode: statusCode);

    private static IResult Signed(LauncherAuthAccount account, string message) =>
        Results.Json(new { login = account.Login, userUuid = account.UserUuid, message, accessToken = ApiTokenGenerator.Create() });

    private static string Hash(string password, byte[] salt) =>
        Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(password, salt, 100_000, HashAlgorithmName.SHA256, 32));

    private sealed record AuthRequest(string Login, string Password);
}
