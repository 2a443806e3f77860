/*
 * Login window that hides instead of closing when dismissed, and truly closes only after
 * ForceClose or during application or OS shutdown.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using SelmeMex.ViewModel;

namespace SelmeMex.App.Views;

public partial class LoginWindow : Window
{
    private bool _allowClose;

    public LoginWindow()
    {
        InitializeComponent();
    }

    public void ForceClose()
    {
        // Set before Close so OnClosing lets this close through.
        _allowClose = true;
        Close();
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        if (_allowClose || e.CloseReason is WindowCloseReason.ApplicationShutdown or WindowCloseReason.OSShutdown)
        {
            base.OnClosing(e);
            return;
        }

        // The window stays open but invisible.
        e.Cancel = true;
        Hide();
        base.OnClosing(e);
    }

    private void OnCloseClicked(object? sender, RoutedEventArgs e)
    {
        // Goes through OnClosing, so this only hides the window.
        Close();
    }
}
