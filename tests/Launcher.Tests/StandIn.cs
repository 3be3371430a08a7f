/*
 * Gives each test its own copy of the repository's config folder, with an ApiStandIn server over
 * that copy on a port the OS picks. The real address is known only after the server starts, so the
 * copied project.json is rewritten afterwards. The server still serves the new text because its
 * handlers call LoadAsync on every request. Tests change the copy through EditConfig, and
 * disposing the object stops the server and deletes the folder.
 */
using Launcher.Shared.Services;
using Microsoft.AspNetCore.Builder;

namespace Launcher.Tests;

/// <summary>
/// A copy of config/ in a temp folder with the API stand-in serving it on a free loopback port; the
/// copy's ApiBaseUrl and sample file URLs point at that port.
/// </summary>
public sealed class StandIn : IAsyncDisposable
{
    private readonly WebApplication _app;

    private StandIn(string folder, WebApplication app, string address)
    {
        Folder = folder;
        _app = app;
        Address = address;
    }

    public string Folder { get; }

    public string Address { get; }

    public string ConfigPath => Path.Combine(Folder, "config", "project.json");

    public string SettingsPath => Path.Combine(Folder, "settings", "settings.json");

    /// <summary>
    /// Each access builds a new catalog over the copied file.
    /// </summary>
    public FileLauncherCatalog FileCatalog => new(ConfigPath);

    public RemoteLauncherCatalog RemoteCatalog => new(Address, null);

    /// <summary>
    /// Worked out once per test run by walking up from the test binaries. If the solution file is
    /// missing, every use of StandIn fails.
    /// </summary>
    public static string RepoRoot { get; } = FindRepoRoot();

    public static async Task<StandIn> StartAsync()
    {
        var folder = Directory.CreateTempSubdirectory("launcher-tests-").FullName;
        var source = Path.Combine(RepoRoot, "config");
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(folder, "config", Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }

        var configPath = Path.Combine(folder, "config", "project.json");
        // Port 0 lets the OS pick a free port, and app.Urls holds the bound address only after
        // StartAsync.
        var app = ApiStandIn.Create(configPath, "http://127.0.0.1:0");
        await app.StartAsync();
        var address = app.Urls.First();
        // Every occurrence of the fixed address is swapped for the bound one, which covers
        // ApiBaseUrl and the sample file URLs.
        await File.WriteAllTextAsync(configPath, (await File.ReadAllTextAsync(configPath)).Replace("http://127.0.0.1:5080", address));
        return new StandIn(folder, app, address);
    }

    /// <summary>
    /// Rewrites the copied project file through a text replacement.
    /// </summary>
    public void EditConfig(string oldText, string newText) =>
        File.WriteAllText(ConfigPath, File.ReadAllText(ConfigPath).Replace(oldText, newText));

    public async ValueTask DisposeAsync()
    {
        // The server is stopped before the folder it serves from is deleted.
        await _app.DisposeAsync();
        Directory.Delete(Folder, recursive: true);
    }

    private static string FindRepoRoot()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
        {
            if (File.Exists(Path.Combine(dir.FullName, "Launcher.slnx")))
                return dir.FullName;
        }

        throw new DirectoryNotFoundException("Launcher.slnx not found above the test folder");
    }
}
