/*
 * Startup checks. Both catalogs load the same sample project, and a headless MainWindow opens on
 * the login page. The locked theme stays hidden in the settings drop-down.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.LogicalTree;
using Launcher.Desktop.ViewModels;
using Launcher.Desktop.Views;
using Launcher.Desktop.Views.Pages;

namespace Launcher.Tests;

public sealed class StartTests
{
    [Fact]
    public async Task CatalogsLoadTheSampleProjectFromTheFileAndFromTheStandIn()
    {
        await using var standIn = await StandIn.StartAsync();

        var fromFile = await standIn.FileCatalog.LoadAsync();
        // The remote catalog goes through ApiStandIn's project endpoint, which removes the
        // accounts, so only fields that both sources share are compared.
        var fromServer = await standIn.RemoteCatalog.LoadAsync();

        Assert.Equal("GOYGA", fromFile.Name);
        Assert.Equal(fromFile.Name, fromServer.Name);
        Assert.Equal(fromFile.Profiles.Select(p => p.Loader), fromServer.Profiles.Select(p => p.Loader));
        Assert.Equal(3, fromServer.Profiles.Count);
    }

    [Fact]
    public async Task WindowOpensOnTheLoginPageWithTheProjectName()
    {
        await using var standIn = await StandIn.StartAsync();

        await Ui.Run(async () => {
            var window = new MainWindow { DataContext = await Ui.StartAsync(standIn.FileCatalog, standIn) };
            window.Show();

            // Capturing a frame makes the headless window lay out and render before the visibility
            // checks.
            Assert.NotNull(window.CaptureRenderedFrame());
            var loginPage = window.GetLogicalDescendants().OfType<LoginPage>().Single();
            Assert.True(loginPage.IsEffectivelyVisible);
            Assert.False(window.GetLogicalDescendants().OfType<HomePage>().Single().IsEffectivelyVisible);
            Assert.Contains("GOYGA", loginPage.GetLogicalDescendants().OfType<TextBlock>().Select(t => t.Text));
            window.Close();
        });
    }

    [Fact]
    public async Task BlueYellowThemeItemStaysHiddenWhenTheDropDownOpens()
    {
        await using var standIn = await StandIn.StartAsync();

        await Ui.Run(async () => {
            var viewModel = await Ui.SignedInAsync(standIn.FileCatalog, standIn);
            var window = new MainWindow { DataContext = viewModel };
            window.Show();
            viewModel.ShowSettingsCommand.Execute(null);
            // The theme box is found as the only ComboBox with four items.
            var themes = window.GetLogicalDescendants().OfType<ComboBox>().Single(c => c.ItemCount == 4);

            themes.IsDropDownOpen = true;
            // The frame is rendered with the drop-down open, which is the state in which the
            // fourth item must still be hidden.
            window.CaptureRenderedFrame();

            Assert.False(((ComboBoxItem)themes.Items[3]!).IsVisible);
            window.Close();
        });
    }
}
