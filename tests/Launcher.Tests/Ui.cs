using Avalonia;
using Avalonia.Headless;
using Launcher.Desktop;
using Launcher.Desktop.ViewModels;
using Launcher.Shared.Services;

namespace Launcher.Tests;

/// <summary>
/// One headless Avalonia session with the launcher's App; view models run on its UI thread, as in the
/// program.
/// </summary>
public static class Ui
{
    private static readonly HeadlessUnitTestSession Session = HeadlessUnitTestSession.StartNew(typeof(Ui));

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    public static Task Run(Func<Task> body) => Session.Dispatch(async () => {
        await body();
        return true;
    }, CancellationToken.None);

    /// <summary>
    /// A started view model over the catalog with the project loaded.
    /// </summary>
    public static async Task<MainWindowViewModel> StartAsync(ILauncherCatalog catalog, StandIn standIn)
    {
        var viewModel = new MainWindowViewModel(catalog, standIn.SettingsPath);
        await viewModel.RefreshCommand.ExecutionTask!;
        return viewModel;
    }

    /// <summary>
    /// A started view model whose user registered through the login form.
    /// </summary>
    public static async Task<MainWindowViewModel> SignedInAsync(ILauncherCatalog catalog, StandIn standIn, string login = "steve")
    {
        var viewModel = await StartAsync(catalog, standIn);
        viewModel.ShowRegisterFormCommand.Execute(null);
        viewModel.LoginUsername = login;
        viewModel.LoginPassword = "secret1";
        await viewModel.SubmitAuthCommand.ExecuteAsync(null);
        Assert.True(viewModel.IsMainVisible, viewModel.StatusText);
        return viewModel;
    }
}
