/*
 * Avalonia main window whose constructor only loads its XAML-declared layout.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views;

public sealed partial class MainWindow : Window
{
    public MainWindow()
    {
        // Must run first so named controls exist before use.
        InitializeComponent();
    }
}
