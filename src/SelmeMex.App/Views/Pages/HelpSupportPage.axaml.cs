/*
 * Help page code-behind whose click handler opens a fixed web address in the default browser.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using System.Diagnostics;

namespace SelmeMex.App.Views.Pages;

public partial class HelpSupportPage : UserControl
{
    public HelpSupportPage()
    {
        InitializeComponent();
    }

    private void OnOpenTicketSiteClicked(object? sender, RoutedEventArgs e)
    {
        // UseShellExecute hands the address to the OS shell; otherwise .NET would try to run it as
        // a program.
        Process.Start(new ProcessStartInfo("https://tickets.example/shape-battle.html")
        {
            UseShellExecute = true
        });
    }
}
