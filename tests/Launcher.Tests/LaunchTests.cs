/*
 * Tests GameLaunchService and the view model's launch command against the sample survival modpack
 * that StandIn serves. The full launch test points JAVA_HOME at the java under the repository's
 * stubs folder and reads the resulting command line back from launch-command.txt in the game
 * folder. The sync test calls SyncAsync directly on a folder it fills by hand. The last test goes
 * through the cases where a launch is refused.
 */
using Launcher.Desktop.Services;
using Launcher.Shared.Models;

namespace Launcher.Tests;

public sealed class LaunchTests
{
    [Fact]
    public async Task LaunchSyncsTheModpackAndStartsTheGameWithTheUsersSession()
    {
        Environment.SetEnvironmentVariable("JAVA_HOME", Path.Combine(StandIn.RepoRoot, "stubs", "java"));
        await using var standIn = await StandIn.StartAsync();

        await Ui.Run(async () => {
            var viewModel = await Ui.SignedInAsync(standIn.RemoteCatalog, standIn);
            viewModel.AllocatedRamMb = 3072;

            await viewModel.LaunchCommand.ExecuteAsync(null);

            // The game folder comes from the settings path: storage/<profile id> inside the folder
            // of settings.json.
            var gameFolder = Path.Combine(standIn.Folder, "settings", "storage", "survival");
            var command = await File.ReadAllLinesAsync(Path.Combine(gameFolder, "launch-command.txt"));
            var token = new LauncherPreferencesService(standIn.SettingsPath).Load().AccessToken;
            Assert.Equal("Игра завершена, код выхода 0", viewModel.StatusText);
            Assert.Equal(100, viewModel.Progress);
            Assert.Equal("Играть", viewModel.LaunchButtonText);
            Assert.True(File.Exists(Path.Combine(gameFolder, "config", "goyga-core.properties")));
            // The heap flag follows the RAM setting, so 3072 becomes -Xmx3072M; entry 3 is the
            // class path, which is checked separately below.
            Assert.Equal(["-Xmx3072M", "-XX:+UseG1GC", "-cp"], command[..3]);
            // The uuid belongs to the only account, the one SignedInAsync registered, and the
            // token is the one saved at sign-in, so the game starts with the user's session.
            Assert.Equal(
                [
                    "net.fabricmc.loader.impl.launch.knot.KnotClient", "--username", "steve", "--uuid",
                    (await standIn.FileCatalog.LoadAsync()).AuthAccounts![0].UserUuid, "--accessToken", token,
                    "--version", "1.21.1", "--gameDir", gameFolder, "--width", "1280", "--height", "720",
                    "--server", "play.goyga.example", "--port", "25565", "--quickPlayMultiplayer"
                ],
                command[4..]);
            // The class path lists client.jar first and then the mod, joined with the platform's
            // path separator.
            Assert.Equal(
                [Path.Combine(gameFolder, "client.jar"), Path.Combine(gameFolder, "mods", "goyga-core.jar")],
                command[3].Split(Path.PathSeparator));
        });
    }

    [Fact]
    public async Task SyncReplacesCorruptedFilesKeepsPreservedOnesAndSkipsBrokenOptionalOnes()
    {
        await using var standIn = await StandIn.StartAsync();
        // Every optional file in the manifest gets a checksum that no download can match, while
        // required files keep theirs.
        var profile = WithOptionalSha((await standIn.FileCatalog.LoadAsync()).Profiles[0], "00");
        var folder = Path.Combine(standIn.Folder, "game");
        Directory.CreateDirectory(folder);
        // A wrong client.jar and the user's options.txt are placed before the sync; the first must
        // be replaced and the second left untouched.
        await File.WriteAllTextAsync(Path.Combine(folder, "client.jar"), "corrupted");
        await File.WriteAllTextAsync(Path.Combine(folder, "options.txt"), "renderDistance:32");
        var intact = Path.Combine(folder, "mods", "goyga-core.jar");
        Directory.CreateDirectory(Path.GetDirectoryName(intact)!);
        File.Copy(Path.Combine(standIn.Folder, "config", "files", "modpacks", "survival", "mods", "goyga-core.jar"), intact);
        // The old timestamp shows whether the sync rewrote the matching mod: a file that is intact
        // must be left alone and keep the 2020 year.
        File.SetLastWriteTimeUtc(intact, new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        var progress = new List<double>();

        await new GameLaunchService().SyncAsync(profile, folder, progress.Add);

        Assert.StartsWith("Stand-in client jar", await File.ReadAllTextAsync(Path.Combine(folder, "client.jar")));
        Assert.Equal("renderDistance:32", await File.ReadAllTextAsync(Path.Combine(folder, "options.txt")));
        // The optional properties file fails its check and is skipped, and the sync still
        // finishes.
        Assert.False(File.Exists(Path.Combine(folder, "config", "goyga-core.properties")));
        Assert.Equal(2020, File.GetLastWriteTimeUtc(intact).Year);
        Assert.Equal(100, progress[^1]);
        // Progress must end at 100 and never go down: the list must equal its own sorted copy.
        Assert.Equal(progress.Order(), progress);
    }

    [Fact]
    public async Task LaunchIsRefusedWithoutSessionManifestOrAnIntactRequiredFile()
    {
        await using var standIn = await StandIn.StartAsync();
        // One checksum in the project is replaced with 64 zeros; the status expected below names
        // client.jar as the file whose download then fails.
        standIn.EditConfig("db04235e31118bf157666cd9136aec9e32bdee7c20e0f80e6bcccd9034ca21db", new string('0', 64));

        await Ui.Run(async () => {
            var anonymous = await Ui.StartAsync(standIn.FileCatalog, standIn);
            await anonymous.LaunchCommand.ExecuteAsync(null);
            // With no signed-in user the launch stops before any download.
            Assert.Equal("Войдите в аккаунт, чтобы играть", anonymous.StatusText);

            var viewModel = await Ui.SignedInAsync(standIn.FileCatalog, standIn);
            await viewModel.LaunchCommand.ExecuteAsync(null);
            Assert.Equal("Не удалось загрузить client.jar: контрольная сумма не совпадает", viewModel.StatusText);
            // A download that fails its checksum leaves no client.jar in the game folder.
            Assert.False(File.Exists(Path.Combine(standIn.Folder, "settings", "storage", "survival", "client.jar")));

            viewModel.SelectedProfile = viewModel.Profiles[1];
            await viewModel.LaunchCommand.ExecuteAsync(null);
            Assert.Equal("Для этого сервера нет сборки", viewModel.StatusText);
        });
    }

    /// <summary>
    /// Returns a copy of the profile with a copied manifest, so the loaded profile itself is not
    /// changed; the profile must have a manifest.
    /// </summary>
    private static GameProfile WithOptionalSha(GameProfile profile, string sha256) => profile with
    {
        Manifest = profile.Manifest! with
        {
            Files = profile.Manifest.Files.Select(f => f.IsRequired ? f : f with { Sha256 = sha256 }).ToList()
        }
    };
}
