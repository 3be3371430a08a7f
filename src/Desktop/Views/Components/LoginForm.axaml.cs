/*
 * Avalonia user control whose content is defined in XAML.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Components;

public sealed partial class LoginForm : UserControl
{
    public LoginForm()
    {
        // Loads the XAML layout into this control.
        InitializeComponent();
    }
}
