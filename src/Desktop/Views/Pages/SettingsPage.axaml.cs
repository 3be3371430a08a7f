/*
 * Avalonia user control whose constructor loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Pages;

public sealed partial class SettingsPage : UserControl
{
    public SettingsPage()
    {
        // Builds the child controls from the paired AXAML file.
        InitializeComponent();
    }
}
