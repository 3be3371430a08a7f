/*
 * Configures Avalonia for App with platform detection, the Inter font and trace logging, then runs
 * the classic desktop lifetime.
 */
using Avalonia;

namespace Launcher.Desktop;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp()
    {
        return AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
    }
}
