using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Launcher.Desktop.Views.Components;
using Launcher.Desktop.Views.Pages;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Launcher.Desktop.Views;

public sealed partial class MainWindow : Window
{
    public MainWindow()
    {
        // Loads the markup from MainWindow.axaml; without it the window stays empty.
        InitializeComponent();
    }
}
