/*
 * Tests the settings page. The chosen theme is written to the settings file and applied to the
 * running Avalonia application. A hidden theme unlocks after enough clicks. The update check
 * reports what the project's release list offers.
 */
using Launcher.Desktop.Services;
using Launcher.Desktop.ViewModels;

namespace Launcher.Tests;

public sealed class SettingsTests
{
    [Fact]
    public async Task ThemeIsSavedWithTheLoginKeptAndReadBackAtTheNextStart()
    {
        await using var standIn = await StandIn.StartAsync();

        await Ui.Run(async () => {
            var viewModel = await Ui.SignedInAsync(standIn.FileCatalog, standIn);
            // Index 2 in the theme list stands for "dark". Setting it saves at once without a
            // separate save command, and the saved file still holds the login from sign-in.
            viewModel.SelectedThemeIndex = 2;

            var saved = new LauncherPreferencesService(standIn.SettingsPath).Load();
            Assert.Equal("dark", saved.Theme);
            Assert.Equal("steve", saved.Login);
            Assert.Equal(Avalonia.Styling.ThemeVariant.Dark, Avalonia.Application.Current!.RequestedThemeVariant);
            Assert.Equal(2, new MainWindowViewModel(standIn.FileCatalog, standIn.SettingsPath).SelectedThemeIndex);
        });
    }

    [Fact]
    public async Task SeventeenthClickUnlocksTheBlueYellowThemeWithTheGlitch()
    {
        await using var standIn = await StandIn.StartAsync();

        await Ui.Run(async () => {
            var viewModel = await Ui.StartAsync(standIn.FileCatalog, standIn);
            // Sixteen clicks are one short of the unlock.
            for (var click = 0; click < 16; click++)
                await viewModel.ClickThemeWordCommand.ExecuteAsync(null);
            Assert.False(viewModel.IsBlueYellowThemeUnlocked);

            // This call is not awaited, so the glitch can be checked while the command is still
            // running; the theme has already switched by then, and the glitch must be gone once
            // the command finishes.
            var seventeenth = viewModel.ClickThemeWordCommand.ExecuteAsync(null);
            Assert.True(viewModel.IsGlitchEffectVisible);
            Assert.True(viewModel.IsBlueYellowThemeActive);
            Assert.Equal(MainWindowViewModel.BlueYellowTheme, Avalonia.Application.Current!.RequestedThemeVariant);
            await seventeenth;

            Assert.False(viewModel.IsGlitchEffectVisible);
            // The unlock is saved, so a new view model over the same settings file sees it.
            Assert.True(new MainWindowViewModel(standIn.FileCatalog, standIn.SettingsPath).IsBlueYellowThemeUnlocked);
        });
    }

    [Fact]
    public async Task UpdateCheckReportsThePublishedReleaseOrNone()
    {
        await using var standIn = await StandIn.StartAsync();

        await Ui.Run(async () => {
            var viewModel = await Ui.StartAsync(standIn.FileCatalog, standIn);
            // Opening the update before any check only sets a status text.
            viewModel.OpenLauncherUpdateCommand.Execute(null);
            Assert.Equal("Сначала проверьте обновления", viewModel.UpdateStatus);

            await viewModel.CheckUpdatesCommand.ExecuteAsync(null);
            Assert.Equal("Доступна версия 0.0.2b", viewModel.UpdateStatus);

            // After the runtime ids that start with linux- are renamed, no published release
            // matches any more, and the check reports that no update is available.
            standIn.EditConfig("\"runtimeId\": \"linux-", "\"runtimeId\": \"none-");
            await viewModel.CheckUpdatesCommand.ExecuteAsync(null);
            Assert.Equal("Обновлений нет: установлена актуальная версия", viewModel.UpdateStatus);
        });
    }
}
