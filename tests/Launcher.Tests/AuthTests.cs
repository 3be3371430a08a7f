/*
 * Tests AuthService and the login form of MainWindowViewModel against a fresh StandIn in each
 * test, so every test starts from the copied sample project with its own server. The first test
 * calls the service directly and checks the texts the server sends back. The others go through the
 * view model's commands and then read the settings file, to see what a sign-in or logout left
 * behind, or read the project's account list, to show that no request was sent.
 */
using Launcher.Desktop.Services;
using Launcher.Desktop.ViewModels;

namespace Launcher.Tests;

public sealed class AuthTests
{
    [Fact]
    public async Task RegisterSignInAndServerMessagesThroughAuthService()
    {
        await using var standIn = await StandIn.StartAsync();
        var auth = new AuthService();

        // Registration stores alex with a salted hash. The second sign-up, whatever its password,
        // fails the case-insensitive login check and gets 409 with the "already taken" text.
        var registered = await auth.SignUpAsync(standIn.Address, "alex", "secret1");
        var taken = await Assert.ThrowsAsync<InvalidOperationException>(() => auth.SignUpAsync(standIn.Address, "alex", "other12"));
        // The extra slash at the end of the address must still reach the signin route, as the
        // checks on signedIn below require.
        var signedIn = await auth.SignInAsync(standIn.Address + "/", "alex", "secret1");
        var wrong = await Assert.ThrowsAsync<InvalidOperationException>(() => auth.SignInAsync(standIn.Address, "alex", "secret2"));
        // Adding /missing to the address sends the request to a path that no route in ApiStandIn
        // maps, so no server message comes back and the service has to use its own generic text.
        var emptyBody = await Assert.ThrowsAsync<InvalidOperationException>(() => auth.SignInAsync(standIn.Address + "/missing", "alex", "secret1"));

        Assert.Equal("alex", signedIn.Login);
        // ApiStandIn.Signed creates a new token on each successful call, so the registration and
        // sign-in tokens must differ, while the user id is the one saved at sign-up.
        Assert.Equal(registered.UserUuid, signedIn.UserUuid);
        Assert.StartsWith("lanmevan_", signedIn.AccessToken);
        Assert.NotEqual(registered.AccessToken, signedIn.AccessToken);
        Assert.Equal("Этот логин уже занят", taken.Message);
        Assert.Equal("Неверный логин или пароль", wrong.Message);
        Assert.Equal("Ошибка авторизации", emptyBody.Message);
    }

    [Fact]
    public async Task SignInIsRememberedUntilLogout()
    {
        await using var standIn = await StandIn.StartAsync();

        await Ui.Run(async () => {
            var viewModel = await Ui.SignedInAsync(standIn.FileCatalog, standIn);
            // After logout the submit must sign in rather than register, since a second sign-up
            // for steve would be refused as taken.
            viewModel.LogoutCommand.Execute(null);
            viewModel.LoginUsername = "steve";
            viewModel.LoginPassword = "secret1";
            await viewModel.SubmitAuthCommand.ExecuteAsync(null);

            var saved = new LauncherPreferencesService(standIn.SettingsPath).Load();
            // A new view model over the same settings file acts as the next program start; with
            // the saved token it opens straight on the home page.
            var restarted = new MainWindowViewModel(standIn.FileCatalog, standIn.SettingsPath);
            Assert.Equal("steve", saved.Login);
            Assert.False(string.IsNullOrEmpty(saved.AccessToken));
            Assert.True(restarted.IsMainVisible);
            Assert.True(restarted.IsHomePageVisible);

            restarted.LogoutCommand.Execute(null);
            Assert.True(restarted.IsLoginVisible);
            // Logout stores an empty token, and the next start falls back to the login page.
            Assert.Equal("", new LauncherPreferencesService(standIn.SettingsPath).Load().AccessToken);
            Assert.True(new MainWindowViewModel(standIn.FileCatalog, standIn.SettingsPath).IsLoginVisible);
        });
    }

    [Fact]
    public async Task EmptyFieldsAndShortPasswordsAreAnsweredWithoutARequest()
    {
        await using var standIn = await StandIn.StartAsync();

        await Ui.Run(async () => {
            var viewModel = await Ui.StartAsync(standIn.FileCatalog, standIn);
            viewModel.LoginUsername = "alex";
            // Only the login is filled in, so the command stops with a prompt and sends nothing.
            await viewModel.LoginCommand.ExecuteAsync(null);
            Assert.Equal("Введите логин и пароль", viewModel.StatusText);

            viewModel.ShowRegisterFormCommand.Execute(null);
            // Five characters is one short of the six the register form requires.
            viewModel.LoginPassword = "12345";
            await viewModel.SubmitAuthCommand.ExecuteAsync(null);
            Assert.Equal("Пароль должен быть не короче 6 символов", viewModel.StatusText);
            Assert.True(viewModel.IsLoginVisible);
            // An empty account list in the project file shows that the refused registration never
            // reached the server, which would have saved the account there.
            Assert.Empty((await standIn.FileCatalog.LoadAsync()).AuthAccounts!);

            viewModel.BackToLoginCommand.Execute(null);
            // Back on the login form the same alex/12345 pair is submitted; the expected text is
            // the one ApiStandIn returns for an unknown login or a wrong password.
            await viewModel.SubmitAuthCommand.ExecuteAsync(null);
            Assert.Equal("Неверный логин или пароль", viewModel.StatusText);
        });
    }
}
