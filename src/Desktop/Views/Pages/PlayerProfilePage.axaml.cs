/*
 * Code-behind for a user control that only loads its AXAML-defined layout.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Pages;

public sealed partial class PlayerProfilePage : UserControl
{
    public PlayerProfilePage()
    {
        // Must run first so named controls exist before use.
        InitializeComponent();
    }
}
