using System.Diagnostics;
using System.Security.Cryptography;
using Launcher.Shared.Models;

namespace Launcher.Desktop.Services;

public sealed class GameLaunchService
{
    private readonly HttpClient _httpClient = new();

    /// <summary>
    /// Brings the profile's modpack into the game folder: a file present with the right SHA-256, or
    /// present under one of PreservedPaths, is kept; any other is downloaded from BaseUrl/Path and
    /// checked. A failed or wrong download stops the sync for a required file and is skipped for an
    /// optional one. Progress (0-100) follows the bytes of the manifest.
    /// </summary>
    public async Task SyncAsync(GameProfile profile, string gameFolder, Action<double> reportProgress, CancellationToken cancellationToken = default)
    {
        var manifest = profile.Manifest ?? throw new InvalidOperationException("Для этого сервера нет сборки");
        var total = Math.Max(1, manifest.Files.Sum(f => f.SizeBytes));
        long done = 0;
        foreach (var file in manifest.Files)
        {
            var target = Path.Combine(gameFolder, file.Path);
            var preserved = profile.PreservedPaths?.Any(p => file.Path == p.TrimEnd('/') || file.Path.StartsWith(p.TrimEnd('/') + "/")) == true;
            if (!File.Exists(target) || !preserved && !await HasSha256Async(target, file.Sha256, cancellationToken))
            {
                try {
                    await DownloadAsync($"{manifest.BaseUrl.TrimEnd('/')}/{file.Path}", target, file.Sha256, bytes => reportProgress(100.0 * (done + bytes) / total), cancellationToken);
                } catch (Exception ex) when (ex is HttpRequestException or InvalidDataException) {
                    if (file.IsRequired)
                        throw new InvalidOperationException($"Не удалось загрузить {file.Path}: {ex.Message}", ex);
                }
            }

            done += file.SizeBytes;
            reportProgress(100.0 * done / total);
        }
    }

    /// <summary>
    /// Starts $JAVA_HOME/bin/java (else java on PATH) in the game folder with the profile's main class
    /// and the game folder's jars; the server is joined on start when one is given.
    /// </summary>
    public Process Start(GameProfile profile, GameServer? server, string gameFolder, int ramMb, string login, string userUuid, string accessToken)
    {
        var javaHome = Environment.GetEnvironmentVariable("JAVA_HOME");
        string[] arguments =
        [
            $"-Xmx{ramMb}M",
            .. Split(profile.JavaArguments),
            "-cp", string.Join(Path.PathSeparator, Directory.GetFiles(gameFolder, "*.jar", SearchOption.AllDirectories).Order()),
            MainClass(profile.Loader),
            "--username", login,
            "--uuid", userUuid,
            "--accessToken", accessToken,
            "--version", profile.GameVersion,
            "--gameDir", gameFolder,
            "--width", profile.WindowWidth.ToString(),
            "--height", profile.WindowHeight.ToString(),
            .. server is null ? [] : new[] { "--server", server.Host, "--port", server.Port.ToString() },
            .. Split(profile.GameArguments)
        ];

        var startInfo = new ProcessStartInfo(string.IsNullOrEmpty(javaHome) ? "java" : Path.Combine(javaHome, "bin", "java"), arguments)
        {
            WorkingDirectory = gameFolder,
            UseShellExecute = false
        };
        return Process.Start(startInfo) ?? throw new InvalidOperationException("Не удалось запустить игру");
    }

    private static string[] Split(string arguments) => arguments.Split(' ', StringSplitOptions.RemoveEmptyEntries);

    private static string MainClass(LoaderKind loader) => loader switch
    {
        LoaderKind.Fabric => "net.fabricmc.loader.impl.launch.knot.KnotClient",
        LoaderKind.Quilt => "org.quiltmc.loader.impl.launch.knot.KnotClient",
        LoaderKind.Forge or LoaderKind.NeoForge => "cpw.mods.bootstraplauncher.BootstrapLauncher",
        _ => "net.minecraft.client.main.Main"
    };

    private static async Task<bool> HasSha256Async(string path, string sha256, CancellationToken cancellationToken)
    {
        await using var stream = File.OpenRead(path);
        return IsSha256(await SHA256.HashDataAsync(stream, cancellationToken), sha256);
    }

    private static bool IsSha256(byte[] hash, string sha256) => Convert.ToHexString(hash).Equals(sha256, StringComparison.OrdinalIgnoreCase);

    private async Task DownloadAsync(string url, string target, string sha256, Action<long> reportBytes, CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        var partPath = target + ".part";
        using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        using (var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
        {
            response.EnsureSuccessStatusCode();
            await using var source = await response.Content.ReadAsStreamAsync(cancellationToken);
            await using var output = File.Create(partPath);
            var buffer = new byte[81920];
            long received = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
            {
                await output.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                hash.AppendData(buffer, 0, read);
                reportBytes(received += read);
            }
        }

        if (!IsSha256(hash.GetHashAndReset(), sha256)) {
            File.Delete(partPath);
            throw new InvalidDataException("контрольная сумма не совпадает");
        }

        File.Move(partPath, target, overwrite: true);
    }
}
