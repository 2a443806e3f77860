/*
 * Avalonia user control whose content comes from its paired XAML file.
 */
using Avalonia.Controls;

namespace SelmeMex.App.Views.Pages
{
    public partial class ConfigPage : UserControl
    {
        public ConfigPage()
        {
            // Loads the XAML content; without this call the page renders empty.
            InitializeComponent();
        }
    }
}
