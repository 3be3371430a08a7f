/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Components;

public sealed partial class SettingsUpdatePanel : UserControl
{
    public SettingsUpdatePanel()
    {
        InitializeComponent();
    }
}
