/*
 * Code-behind for an Avalonia user control that loads its markup-defined layout on construction.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Components;

public sealed partial class HomeNewsPanel : UserControl
{
    public HomeNewsPanel()
    {
        // Loads the paired .axaml markup, so its child controls exist only after this call.
        InitializeComponent();
    }
}
