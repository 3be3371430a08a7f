/*
 * Avalonia user control that only loads its markup-defined layout when constructed.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Components;

public sealed partial class ProfileList : UserControl
{
    public ProfileList()
    {
        InitializeComponent();
    }
}
