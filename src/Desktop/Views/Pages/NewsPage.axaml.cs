/*
 * Code-behind for an Avalonia page that only loads its markup-defined controls.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Pages;

public sealed partial class NewsPage : UserControl
{
    public NewsPage()
    {
        // Builds the visual tree from markup; nothing else happens during construction.
        InitializeComponent();
    }
}
