/*
 * Avalonia user control whose constructor only loads its XAML-defined content.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Components;

public sealed partial class SettingsGeneralPanel : UserControl
{
    public SettingsGeneralPanel()
    {
        InitializeComponent();
    }
}
