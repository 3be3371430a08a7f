/*
 * Avalonia user control whose constructor only builds the layout declared in its XAML.
 */
using Avalonia.Controls;

namespace Launcher.Desktop.Views.Components
{
    public sealed partial class NewsHeader : UserControl
    {
        public NewsHeader()
        {
            InitializeComponent();
        }
    }
}
