/*
 * Checks what the home page shows after sign-in: the listed profiles, the selected server's online
 * count, the order of the news and the RAM setting, and that a refresh re-reads the edited project
 * file without losing the selected profile.
 */
namespace Launcher.Tests;

public sealed class HomeTests
{
    [Fact]
    public async Task VisibleProfilesOnlineCountRamAndNewestNewsFirst()
    {
        await using var standIn = await StandIn.StartAsync();
        // Every "serverId": "classic-server" entry is emptied, and the dash expected for the
        // second profile's online count follows from that.
        standIn.EditConfig("\"serverId\": \"classic-server\"", "\"serverId\": \"\"");

        await Ui.Run(async () => {
            var viewModel = await Ui.SignedInAsync(standIn.RemoteCatalog, standIn);

            // The project has three profiles (StartTests counts them from the server), but only
            // these two are expected in the list.
            Assert.Equal(["survival", "classic"], viewModel.Profiles.Select(p => p.Id));
            Assert.Equal("survival", viewModel.SelectedProfile?.Id);
            Assert.Equal("42 / 100", viewModel.SelectedServerOnlinePlayers);
            Assert.Equal(["n2", "n3", "n1"], viewModel.News.Select(n => n.Id));

            Assert.Equal(4096, viewModel.AllocatedRamMb);

            viewModel.SelectedProfile = viewModel.Profiles[1];
            Assert.Equal("—", viewModel.SelectedServerOnlinePlayers);
            Assert.Equal(2048, viewModel.AllocatedRamMb);

            // Once the user sets a value, switching profiles no longer replaces it: 3000 chosen on
            // classic survives the switch back to survival instead of going back to 4096.
            viewModel.AllocatedRamMb = 3000;
            viewModel.SelectedProfile = viewModel.Profiles[0];
            Assert.Equal(3000, viewModel.AllocatedRamMb);
        });
    }

    [Fact]
    public async Task RefreshPicksUpTheEditedProjectAndKeepsTheSelection()
    {
        await using var standIn = await StandIn.StartAsync();

        await Ui.Run(async () => {
            var viewModel = await Ui.SignedInAsync(standIn.FileCatalog, standIn);
            // The selection must survive the refresh even though this profile's name changes, so
            // it cannot be matched by name.
            viewModel.SelectedProfile = viewModel.Profiles[1];
            standIn.EditConfig("\"name\": \"Классика\"", "\"name\": \"Классика 2\"");
            standIn.EditConfig("\"onlinePlayers\": 7", "\"onlinePlayers\": 9");
            // With websiteUrl empty, OpenWebsite reports a status instead of opening a link.
            standIn.EditConfig("\"websiteUrl\": \"https://goyga.example\"", "\"websiteUrl\": \"\"");

            await viewModel.RefreshCommand.ExecuteAsync(null);
            viewModel.OpenWebsiteCommand.Execute(null);

            Assert.Equal("Классика 2", viewModel.SelectedProfile?.Name);
            Assert.Equal("9 / 50", viewModel.SelectedServerOnlinePlayers);
            Assert.Equal("Ссылка не указана в настройках проекта", viewModel.StatusText);
        });
    }
}
