/*
 * Avalonia user control whose constructor just loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Components;

public sealed partial class NewsFeed : UserControl
{
    public NewsFeed()
    {
        InitializeComponent();
    }
}
