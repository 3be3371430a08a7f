/*
 * Avalonia user control whose content is defined entirely in its XAML markup.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Components;

public sealed partial class LoginHelpPanel : UserControl
{
    /// <summary>
    /// Loads the paired XAML; named child controls exist only after this.
    /// </summary>
    public LoginHelpPanel() => InitializeComponent();
}
