/*
 * Avalonia user control whose constructor loads the layout defined in its XAML.
 */
using Avalonia.Controls;

namespace SelmeMex.App.Views.Pages
{
    public partial class SettingsPage : UserControl
    {
        public SettingsPage()
        {
            InitializeComponent(true);
        }
    }
}
