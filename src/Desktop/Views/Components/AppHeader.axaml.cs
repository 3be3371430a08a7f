using Avalonia.Controls;

namespace Launcher.Desktop.Views.Components;

public sealed partial class AppHeader : UserControl
{
    public AppHeader()
    {
        InitializeComponent(true);
    }
}
