/*
 * Shows a window that resists being closed or resized: a one-second timer forwards ticks to an
 * IdleReasonViewModel data context and calls WindowActivator.KeepOnTop, minimize or maximize is
 * reverted to Normal, and closing is cancelled unless ForceClose was used or the app or OS is
 * shutting down.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using SelmeMex.ViewModel;

namespace SelmeMex.App.Views;

public partial class IdleReason : Window
{
    private readonly DispatcherTimer _timer;
    private bool _allowClose;

    public IdleReason()
    {
        InitializeComponent();

        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _timer.Tick += (_, _) =>
        {
            if (DataContext is IdleReasonViewModel vm)
            {
                vm.Tick();
            }

            WindowActivator.KeepOnTop(this);
        };
        _timer.Start();
        // Stopping on Closed ends the ticks once the window is gone.
        Closed += (_, _) => _timer.Stop();

        PropertyChanged += (_, e) =>
        {
            if (e.Property == WindowStateProperty && WindowState != WindowState.Normal)
            {
                // Posted rather than set inline, so the reset runs after the current property
                // change finishes instead of reentering it.
                Dispatcher.UIThread.Post(() => WindowState = WindowState.Normal);
            }
        };
    }

    public void ForceClose()
    {
        // Must be set before Close, since OnClosing reads it to let this close through.
        _allowClose = true;
        Close();
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        if (!_allowClose
            && e.CloseReason is not WindowCloseReason.ApplicationShutdown
                and not WindowCloseReason.OSShutdown)
        {
            e.Cancel = true;
        }

        base.OnClosing(e);
    }
}
