/*
 * Builds the main window for the classic desktop lifetime and gives its view model a catalog
 * chosen at startup. If a project.json is found by walking up from the working directory or the
 * app's base directory, it uses a file-backed catalog, and otherwise a remote one.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Launcher.Desktop.Views;
using Launcher.Shared.Services;

namespace Launcher.Desktop;

public sealed class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Only the classic desktop lifetime gets a window and catalog; other lifetimes go straight
        // to the base call.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            ILauncherCatalog catalog = CreateCatalog();
            desktop.MainWindow = new MainWindow
            {
                DataContext = new ViewModels.MainWindowViewModel(catalog)
            };
        }

        base.OnFrameworkInitializationCompleted();
    }

    private static ILauncherCatalog CreateCatalog()
    {
        string? path = FindConnectedConfigPath();
        if (path is not null)
        {
            return new FileLauncherCatalog(path);
        }

        return new RemoteLauncherCatalog(null, null);
    }

    private static string? FindConnectedConfigPath()
    {
        // The working directory is searched before the base directory, so a config found there
        // wins.
        string[] roots =
        [
            Directory.GetCurrentDirectory(),
            AppContext.BaseDirectory
        ];

        DirectoryInfo[] directories = roots.Select(root => new DirectoryInfo(root)).ToArray();
        foreach (DirectoryInfo directory in directories)
        {
            // Walks each ancestor up to the filesystem root, trying realise/config before config
            // at every level: from /a/b it tries /a/b/realise/config/project.json, then
            // /a/b/config/project.json, then /a/realise/config/project.json.
            for (DirectoryInfo? current = directory; current is not null; current = current.Parent)
            {
                string wrapped = Path.Combine(current.FullName, "realise", "config", "project.json");
                if (File.Exists(wrapped))
                {
                    return wrapped;
                }

                string plain = Path.Combine(current.FullName, "config", "project.json");
                if (File.Exists(plain))
                {
                    return plain;
                }
            }
        }

        // Null means neither root nor any of their ancestors held either path, so the caller falls
        // back to the remote catalog.
        return null;
    }
}
