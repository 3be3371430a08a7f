/*
 * Runs the skin upload through the view model twice, once over the project file and once through
 * StandIn's HTTP API, then checks what a fresh view model reads back. A second test offers files
 * that are not valid skins.
 */
using Launcher.Desktop.ViewModels;
using Launcher.Shared.Services;

namespace Launcher.Tests;

public sealed class SkinTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task UploadedSkinAppliedWithItsModelIsReadBackAfterSaving(bool remote)
    {
        await using var standIn = await StandIn.StartAsync();
        // Builds a new catalog on every call, so the restarted view model below does not share one
        // with the first.
        ILauncherCatalog Catalog() => remote ? standIn.RemoteCatalog : standIn.FileCatalog;
        var skins = Path.Combine(standIn.Folder, "config", "files", "skins");

        await Ui.Run(async () => {
            var viewModel = await Ui.SignedInAsync(Catalog(), standIn);
            await viewModel.AddSkinAsync("first.png", await File.ReadAllBytesAsync(Path.Combine(skins, "sample-classic.png")));
            await viewModel.AddSkinAsync("second.png", await File.ReadAllBytesAsync(Path.Combine(skins, "sample-slim.png")));
            // The skin added last becomes the active one.
            Assert.Equal(viewModel.Skins[1].Url, viewModel.ActiveSkinSource);

            viewModel.SelectSkinCommand.Execute(viewModel.Skins[0]);
            // Model index 1 is read back below as the "slim" model.
            viewModel.SelectedSkinModelIndex = 1;
            await viewModel.SavePlayerProfileCommand.ExecuteAsync(null);
            Assert.Equal("Профиль сохранён", viewModel.SkinStatusText);

            var restarted = new MainWindowViewModel(Catalog(), standIn.SettingsPath);
            // Waits for the refresh the constructor starts before reading the loaded player.
            await restarted.RefreshCommand.ExecutionTask!;
            Assert.Equal("steve", restarted.PlayerName);
            // Skin names are the uploaded file names without their extension.
            Assert.Equal(["first", "second"], restarted.Skins.Select(s => s.Name));
            Assert.Equal(restarted.Skins[0].Url, restarted.ActiveSkinSource);
            Assert.Equal("slim", restarted.ActiveSkinModel);
            Assert.Equal(1, restarted.SelectedSkinModelIndex);
            // The active skin must hold the bytes of the first upload. Over HTTP its URL is the
            // one ApiStandIn rewrites to /files/skins on the request's host; otherwise it is a
            // local file path.
            Assert.Equal(
                await File.ReadAllBytesAsync(Path.Combine(skins, "sample-classic.png")),
                remote ? await new HttpClient().GetByteArrayAsync(restarted.ActiveSkinSource) : await File.ReadAllBytesAsync(restarted.ActiveSkinSource));
        });
    }

    [Fact]
    public async Task FilesThatAreNotSkinPngsAreRefused()
    {
        await using var standIn = await StandIn.StartAsync();
        byte[] square32 = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 32, 0, 0, 0, 32, 8, 6, 0, 0, 0];

        await Ui.Run(async () => {
            var viewModel = await Ui.SignedInAsync(standIn.FileCatalog, standIn);
            // Neither the plain text nor square32 is accepted, and both get the same message.
            foreach (var file in new[] { "not a png"u8.ToArray(), square32 })
            {
                await viewModel.AddSkinAsync("bad.png", file);
                Assert.Equal("Скин должен быть PNG размером 64x64 или 64x32", viewModel.SkinStatusText);
            }

            Assert.Empty(viewModel.Skins);
            // Two is the number of files copied with the config, so the refused uploads wrote
            // nothing.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(standIn.Folder, "config", "files", "skins")).Length);
        });
    }
}
