/*
 * Code-behind for an Avalonia page whose constructor only builds its markup-defined controls.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Pages;

public sealed partial class HomePage : UserControl
{
    public HomePage()
    {
        // Loads the paired markup, so the page has no content until this runs.
        InitializeComponent();
    }
}
