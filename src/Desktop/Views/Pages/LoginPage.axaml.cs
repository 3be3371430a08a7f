/*
 * Avalonia page code-behind with no logic beyond loading the layout declared in markup.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Pages;

public sealed partial class LoginPage : UserControl
{
    public LoginPage()
    {
        // Named controls from the markup can be used only after this call.
        InitializeComponent();
    }
}
