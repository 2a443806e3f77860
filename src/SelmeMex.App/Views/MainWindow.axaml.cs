/*
 * Hosts the application shell: the sidebar buttons ask a window manager, taken from the app's
 * service container, to show pages, and NavigateTo puts each page in the content area and moves
 * the "active" highlight. The view model refreshes once a minute from a timer and again whenever
 * the master sync service reports a finished sync. Both hooks are removed when the window really
 * closes. Title-bar closes only hide the window, so it lives on until ForceClose or a shutdown.
 * Admin and regular modes show separate sets of nav items, and neither mode changes Settings.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Microsoft.Extensions.DependencyInjection;
using Avalonia.Threading;
using SelmeMex.Service;
using SelmeMex.ViewModel;

namespace SelmeMex.App.Views;

public partial class MainWindow : Window
{
    /// <summary>
    /// A DispatcherTimer ticks on the UI thread, so RefreshAsync is awaited there.
    /// </summary>
    private readonly DispatcherTimer _refreshTimer;
    /// <summary>
    /// Holds the button that has the "active" class, and is null until the first NavigateTo.
    /// </summary>
    private Button? _activeNavButton;

    /// <summary>
    /// Only ForceClose sets this, and OnClosing reads it.
    /// </summary>
    private bool _allowClose;

    public MainWindow()
    {
        InitializeComponent();

        _refreshTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMinutes(1)
        };
        // If DataContext is not yet set or is another type, the tick does nothing.
        _refreshTimer.Tick += async (_, _) =>
        {
            if (DataContext is MainWindowViewModel vm)
                await vm.RefreshAsync();
        };
        _refreshTimer.Start();

        // Refresh as soon as a sync completes instead of waiting for the next timer tick.
        // Marshalling back onto the UI thread because the event may fire from a background task.
        var masterSync = App.Services.GetRequiredService<MasterSyncService>();
        masterSync.SyncCompleted += OnSyncCompleted;

        // Detaching here stops later syncs from refreshing a window that has closed.
        Closed += (_, _) =>
        {
            _refreshTimer.Stop();
            masterSync.SyncCompleted -= OnSyncCompleted;
        };
    }

    private void OnSyncCompleted()
    {
        Dispatcher.UIThread.Post(async () =>
        {
            if (DataContext is MainWindowViewModel vm)
                await vm.RefreshAsync();
        });
    }

    /// <summary>
    /// Shows the sidebar nav items that belong to admin mode or to regular mode.
    /// </summary>
    public void ConfigureMenuForMode(bool isAdminMode)
    {
        NavDashboard.IsVisible = !isAdminMode;
        NavTimesheet.IsVisible = !isAdminMode;
        NavActivityLog.IsVisible = !isAdminMode;
        NavSync.IsVisible = !isAdminMode;
        NavHelp.IsVisible = !isAdminMode;
        NavConfig.IsVisible = isAdminMode;
        NavCheckStatus.IsVisible = isAdminMode;
        NavLogout.IsVisible = isAdminMode;
    }

    /// <summary>
    /// Bypasses the hide-on-close interception and actually closes the window.
    /// </summary>
    public void ForceClose()
    {
        _allowClose = true;
        Close();
    }

    /// <summary>
    /// Regular closes only hide this window - the process keeps running in the system tray.
    /// Only a forced close or an application / OS shutdown actually tears the window down.
    /// </summary>
    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // Only these cases let the close go ahead, so Closed fires and the timer and subscription
        // are released.
        if (_allowClose || e.CloseReason is WindowCloseReason.ApplicationShutdown or WindowCloseReason.OSShutdown)
        {
            base.OnClosing(e);
            return;
        }

        // Cancelling keeps the window object, its timer and its sync subscription alive, and Hide
        // only takes it out of view.
        e.Cancel = true;
        Hide();
        base.OnClosing(e);
    }

    public void NavigateTo(ShellPage page, Control content)
    {
        PageHost.Content = content;

        // Pages without their own sidebar entry fall back to the Dashboard button
        // for the active highlight.
        var targetButton = page switch
        {
            ShellPage.Dashboard => NavDashboard,
            ShellPage.Timesheet => NavTimesheet,
            ShellPage.ActivityLog => NavActivityLog,
            ShellPage.Settings => NavSettings,
            ShellPage.HelpSupport => NavHelp,
            ShellPage.Config => NavConfig,
            _ => NavDashboard
        };

        // The old button loses the class before the new one gets it, so only one item is
        // highlighted. Going to the same page again removes the class and adds it back on the same
        // button.
        _activeNavButton?.Classes.Remove("active");
        targetButton.Classes.Add("active");
        _activeNavButton = targetButton;
    }

    private void OnHeaderPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press starts a drag, so other buttons on the header leave the window
        // still.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            BeginMoveDrag(e);
    }

    private void OnMinimizeClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        WindowState = WindowState.Minimized;
    }

    private void OnCloseClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // This passes through OnClosing, so it hides the window unless ForceClose has set the
        // flag.
        Close();
    }

    private async void OnLogoutClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        var confirmDialog = new LogoutConfirmDialog
        {
            DataContext = new LogoutConfirmDialogViewModel()
        };

        // A false result, such as a cancel, returns without logging out.
        if (!await confirmDialog.ShowDialog<bool>(this))
            return;

        GetWindowManager().Logout();
    }

    /// <summary>
    /// The manager is fetched from the container on each call, not cached.
    /// </summary>
    private static WindowManager GetWindowManager()
        => App.Services.GetRequiredService<WindowManager>();

    private void OnNavDashboardClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        GetWindowManager().ShowMainWindow();
    }

    private void OnNavTimesheetClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        GetWindowManager().ShowTimesheet();
    }

    private void OnNavActivityLogClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        GetWindowManager().ShowActivityLog();
    }

    /// <summary>
    /// Stops repeated clicks from starting overlapping syncs. Reads and writes happen on the UI
    /// thread, before and after the await.
    /// </summary>
    private bool _isSyncing;

    private async void OnSyncNowClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (_isSyncing)
            return;

        _isSyncing = true;
        NavSync.Classes.Add("syncing");
        NavSyncLabel.Text = "Syncing…";

        try
        {
            var masterSync = App.Services.GetRequiredService<MasterSyncService>();
            // Task.Run keeps the sync's startup work off the UI thread. The await resumes on the
            // UI thread, so the finally block can touch controls.
            await Task.Run(() => masterSync.SyncNowAsync());
        }
        finally
        {
            // Runs even if the sync throws, so the button always returns to its idle label and
            // style.
            NavSyncLabel.Text = "Sync Now";
            NavSync.Classes.Remove("syncing");
            _isSyncing = false;
        }
    }

    private void OnNavSettingsClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        GetWindowManager().ShowSettings();
    }

    private void OnNavHelpClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        GetWindowManager().ShowHelpSupport();
    }

    private void OnNavConfigClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        GetWindowManager().ShowConfig();
    }

    private void OnNavCheckStatusClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        GetWindowManager().ShowCheckStatus();
    }
}
