/*
 * Coordinates the application's windows: one main shell window that hosts cached pages, a
 * timesheet lock that covers every monitor, login and admin configuration, a browser popup,
 * reminder and device notices, and two-stage idle prompts. Most entry points, including the
 * handlers for notification-hub pushes subscribed in the constructor, post their work to the
 * Avalonia UI thread, so callers on any thread can use them. Two flags, _isLoggedIn and
 * _isAdminMode, decide what may open: employee pages go through EnsureSignedIn, while the lock and
 * push-opened browser are refused when signed out or in admin mode. Pages and view models are
 * built lazily, kept in fields for reuse, and dropped on Logout so the next sign-in rebuilds them.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using SelmeMex.App.Views;
using SelmeMex.App.Views.Pages;
using SelmeMex.Data;
using SelmeMex.Common.Auth;
using SelmeMex.Common.DeviceProvisioning;
using SelmeMex.Common.Notify;
using SelmeMex.Common.Enums;
using SelmeMex.Helper.Platform;
using SelmeMex.Service;
using SelmeMex.ViewModel;
using System.Collections.Generic;

namespace SelmeMex.App;

/// <summary>
/// Implements four service interfaces so view models can call back into it; ShowSettings passes
/// this same instance to SettingsViewModel for two of them.
/// </summary>
public sealed class WindowManager : IIdlePromptService, IPopupTestService, IAdminSignInService, ILocalReminderService
{
    private readonly IDbContextFactory<DatabaseContext> _dbFactory;
    private readonly TimesheetSyncService _timesheetSyncService;
    private readonly CurrentUserContext _currentUser;
    private readonly ILoggerFactory _loggerFactory;
    private readonly AuthApiClient _authApiClient;
    private readonly DeviceProvisioningApiClient _deviceProvisioningApiClient;
    private readonly IPlatformService _platformService;
    private readonly NotifyHubClient _notifyHubClient;
    private readonly string _versionInfo;

    // Sidebar window singletons (created lazily, reused on repeated Show)
    private MainWindow? _mainWindow;
    /// <summary>
    /// The same view model is the DataContext of both the main window and the dashboard page.
    /// </summary>
    private MainWindowViewModel? _dashboardVm;
    private DashboardPage? _dashboardPage;

    private TimesheetsViewModel? _timesheetVm;
    private TimesheetPage? _timesheetPage;

    private ActivityLogViewModel? _activityLogVm;
    private ActivityLogPage? _activityLogPage;

    private SettingsViewModel? _settingsVm;
    private SettingsPage? _settingsPage;

    private HelpSupportPage? _helpSupportPage;

    // Popups (stand-alone small windows)
    private WebViewWindow? _webViewWindow;
    private DeviceNoticePopup? _batteryNotice;
    private DeviceNoticePopup? _clockNotice;

    // Timesheet lock: one covering window per monitor plus the filling page. Closed once the
    // timesheet is saved as complete, or right away when it is already filled.
    private List<TimesheetLockWindow>? _timesheetLockWindows;

    // Idle reminder windows
    private IdlePopup? _idlePopupWindow;
    private IdleReason? _idleReasonWindow;

    // Login / role selection
    private LoginWindow? _loginWindow;

    // Config page
    private ConfigViewModel? _configVm;
    private ConfigPage? _configPage;

    /// <summary>
    /// Set through SetLoggedIn, admin sign-in or provisioning approval; cleared by Logout.
    /// </summary>
    private bool _isLoggedIn;
    /// <summary>
    /// True after admin sign-in, ShowConfig or ShowCheckStatus; switched back to false by
    /// provisioning approval and Logout. It selects the menu layout and the first page of a new
    /// main window.
    /// </summary>
    private bool _isAdminMode;
    /// <summary>
    /// Set by ConfigureProvisioning and awaited when the config view model reports an approval.
    /// </summary>
    private Func<long, Task>? _onProvisioningApproved;

    public WindowManager(
        IDbContextFactory<DatabaseContext> dbFactory,
        CurrentUserContext currentUser,
        ILoggerFactory loggerFactory,
        AuthApiClient authApiClient,
        DeviceProvisioningApiClient deviceProvisioningApiClient,
        IPlatformService platformService,
        NotifyHubClient notifyHubClient,
        TimesheetSyncService timesheetSyncService)
    {
        _dbFactory = dbFactory;
        _currentUser = currentUser;
        _loggerFactory = loggerFactory;
        _authApiClient = authApiClient;
        _deviceProvisioningApiClient = deviceProvisioningApiClient;
        _platformService = platformService;
        _notifyHubClient = notifyHubClient;
        _timesheetSyncService = timesheetSyncService;
        _versionInfo = SelmeMex.Updates.AppVersion.Current;

        // Push events are forwarded to methods that post to the UI thread themselves, so the hub
        // may raise them from any thread.
        _notifyHubClient.ReminderReceived += (message, imageBytes) =>
            ShowReminder(message, InfoType.Reminder, imageBytes: imageBytes);
        _notifyHubClient.TimeSheetRequested += ShowTimesheetLock;
        _notifyHubClient.OpenUrlRequested += ShowWebViewFromPush;
    }

    // ---- main window helper ----

    private MainWindow EnsureMainWindowShown()
    {
        // The window and dashboard are built only when no main window exists; Closed nulls the
        // field, so the next call builds a fresh window and dashboard while other cached pages are
        // reused.
        if (_mainWindow == null)
        {
            _dashboardVm = new MainWindowViewModel(_dbFactory, _currentUser.EmployeeId, _versionInfo);
            _dashboardPage = new DashboardPage { DataContext = _dashboardVm };

            _mainWindow = new MainWindow { DataContext = _dashboardVm };
            _mainWindow.Closed += (_, _) => _mainWindow = null;
            // The menu mode is applied before the first navigation so the window opens with the
            // matching menu.
            _mainWindow.ConfigureMenuForMode(_isAdminMode);

            if (_isAdminMode)
            {
                EnsureConfigPage();
                _mainWindow.NavigateTo(ShellPage.Config, _configPage!);
            }
            else
            {
                _mainWindow.NavigateTo(ShellPage.Dashboard, _dashboardPage);
                // Fire-and-forget initial load; ShowMainWindow then also calls RefreshAsync on top
                // of it.
                _ = _dashboardVm.InitializeAsync();
            }
        }

        // A minimized window is restored first, since bringing it to front alone would leave it
        // minimized.
        if (_mainWindow.WindowState == WindowState.Minimized)
        {
            _mainWindow.WindowState = WindowState.Normal;
        }

        WindowActivator.BringToFront(_mainWindow);
        return _mainWindow;
    }

    /// <summary>
    /// Built once and cached until Logout clears it; ShowConfig, ShowCheckStatus and an admin-mode
    /// main window all share this instance.
    /// </summary>
    private void EnsureConfigPage()
    {
        if (_configPage != null) return;

        _configVm = new ConfigViewModel(_dbFactory, _deviceProvisioningApiClient, _platformService);
        _configVm.ProvisioningApproved += async employeeId =>
        {
            // The host state is captured before awaiting the callback so only a transition from
            // not started to started switches to employee mode; if the host was already running or
            // no callback is set, the mode stays unchanged.
            bool wasHostStarted = App.IsHostStarted;
            if (_onProvisioningApproved != null)
                await _onProvisioningApproved(employeeId);

            if (!wasHostStarted && App.IsHostStarted)
            {
                _isLoggedIn = true;
                _isAdminMode = false;
                // The settings page was built with showAdminSignIn tied to admin mode, so it is
                // dropped here and rebuilt for the employee.
                _settingsVm = null;
                _settingsPage = null;
                _mainWindow?.ConfigureMenuForMode(false);
                ShowMainWindow();
            }
        };
        _configPage = new ConfigPage { DataContext = _configVm };
    }

    /// <summary>
    /// After the sign-in check it navigates to the dashboard, even when a new window first opened
    /// on the config page in admin mode, and refreshes its data.
    /// </summary>
    public void ShowMainWindow()
    {
        Dispatcher.UIThread.Post(() =>
        {
            if (!EnsureSignedIn()) return;
            var win = EnsureMainWindowShown();
            // The dashboard page exists whenever EnsureMainWindowShown has built the current
            // window, which is what justifies the null-forgiving operator.
            win.NavigateTo(ShellPage.Dashboard, _dashboardPage!);
            _ = _dashboardVm?.RefreshAsync();
        });
    }

    public void ShowTimesheet()
    {
        Dispatcher.UIThread.Post(() =>
        {
            if (!EnsureSignedIn()) return;
            var win = EnsureMainWindowShown();
            // Created and initialized once; later calls reuse the page without reloading it.
            if (_timesheetPage == null)
            {
                _timesheetVm = new TimesheetsViewModel(_dbFactory, _timesheetSyncService, _currentUser.EmployeeId);
                _timesheetPage = new TimesheetPage { DataContext = _timesheetVm };
                _ = _timesheetVm.InitializeAsync();
            }
            win.NavigateTo(ShellPage.Timesheet, _timesheetPage);
        });
    }

    // ========================== Timesheet lock ==========================
    public void ShowTimesheetLock() => ShowTimesheetLock(false);

    /// <summary>
    /// isTest comes from the popup test service: it adds a close button and keeps the lock open
    /// even when the timesheet is already filled.
    /// </summary>
    private void ShowTimesheetLock(bool isTest)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // only lock the UI (never login/admin/config) + avoid stacking multiple lock sets
            if (!_isLoggedIn || _isAdminMode || _timesheetLockWindows != null) return;
            var screens = GetScreens();
            // With no screens to cover, it falls back to the ordinary timesheet page in the main
            // window.
            if (screens == null || screens.All.Count == 0)
            {
                ShowTimesheet();
                return;
            }

            // close only via ForceClose; the page is shown on the primary screen's window.
            var vm = new TimesheetsViewModel(_dbFactory, _timesheetSyncService, _currentUser.EmployeeId);
            var page = new TimesheetPage { DataContext = vm };

            // Primary can be null, in which case the first screen hosts the page. Screens are
            // matched by bounds, and the main == null check lets only the first match receive the
            // page.
            var primary = screens.Primary ?? screens.All[0];
            var windows = new List<TimesheetLockWindow>();
            TimesheetLockWindow? main = null;
            foreach (var screen in screens.All)
            {
                var win = new TimesheetLockWindow();
                win.CoverScreen(screen);
                if (main == null && screen.Bounds == primary.Bounds)
                {
                    win.ShowPage(page);
                    // "X" hatch (test runs only) — out-of-band escape while dev-testing the lock.
                    if (isTest)
                        win.ShowTestCloseButton(CloseTimesheetLock);
                    main = win;
                }
                else
                {
                    win.ShowSecondaryHint();
                }
                windows.Add(win);
            }
            // Focus the page after it renders so typing works. Attached before Show, which raises
            // Opened.
            if (main != null)
                main.Opened += (_, _) => Dispatcher.UIThread.Post(() => main.FocusPage(), DispatcherPriority.Loaded);
            // Every cover window re-activates the page window when its backdrop is clicked, so
            // focus returns to the fillable page.
            foreach (var win in windows)
            {
                win.BackdropClicked += () => main?.Activate();
                win.Show();
            }
            // Stored after all windows are shown; from here the guard at the top rejects further
            // lock requests until CloseTimesheetLock clears the field.
            _timesheetLockWindows = windows;
            if (main != null) WindowActivator.BringToFront(main);
            // Saved reports whether the lock may close; only a true value closes it.
            vm.Saved += canClose =>
            {
                if (canClose) Dispatcher.UIThread.Post(CloseTimesheetLock);
            };
            _ = InitializeLockAsync(vm, isTest);

            // Drops the cached sidebar timesheet page so a later ShowTimesheet builds a fresh one
            // instead of reusing the earlier instance.
            _timesheetVm = null;
            _timesheetPage = null;
        });
    }

    /// <summary>
    /// Loads the lock's data and decides whether the lock stays. No task types or any exception
    /// closes the lock and opens the normal timesheet page instead. Outside test runs, a timesheet
    /// that is all filled or already has entries closes the lock. Example: 3 task types, 0 entries
    /// and IsAllFilled false keeps the lock until a save reports it can close.
    /// </summary>
    private async Task InitializeLockAsync(TimesheetsViewModel vm, bool isTest)
    {
        bool opened = false;
        try
        {
            await vm.InitializeAsync();
            // Zero task types means the page cannot be filled, so it counts as not opened.
            opened = vm.TaskTypeList.Count > 0;

            if (opened && !isTest && (vm.IsAllFilled || vm.TimesheetList.Count > 0))
            {
                Dispatcher.UIThread.Post(CloseTimesheetLock);
                return;
            }
        }
        catch (Exception)
        {
            opened = false;
        }

        if (!opened)
        {
            Dispatcher.UIThread.Post(() =>
            {
                CloseTimesheetLock();
                ShowTimesheet();
            });
        }
    }

    /// <summary>
    /// The field is cleared before closing so the lock can be raised again; a second call, such as
    /// one from Saved after InitializeLockAsync already closed, finds null and loops over an empty
    /// list.
    /// </summary>
    private void CloseTimesheetLock()
    {
        var windows = _timesheetLockWindows;
        _timesheetLockWindows = null;
        foreach (var win in windows ?? new List<TimesheetLockWindow>())
            win.ForceClose();
    }

    /// <summary>
    /// Returns the main window's screens when one exists; otherwise it creates a 1×1 transparent
    /// window only to read Screens and closes it right away.
    /// </summary>
    private Avalonia.Controls.Screens? GetScreens()
    {
        // Prefer the main window; otherwise read the screens through an invisible helper window.
        if (_mainWindow != null) return _mainWindow.Screens;
        // This window is never shown and only reads the Screens collection; it is closed once read,
        // so its native window is released. The result can be empty, and the caller handles that
        // case.
        var fallback = new Window
        {
            Width = 1, Height = 1, ShowInTaskbar = false, Opacity = 0,
        };
        var screens = fallback.Screens;
        fallback.Close();
        return screens;
    }

    /// <summary>
    /// The first show builds and initializes the page; later shows reuse it and refresh its data.
    /// </summary>
    public void ShowActivityLog()
    {
        Dispatcher.UIThread.Post(() =>
        {
            if (!EnsureSignedIn()) return;
            var win = EnsureMainWindowShown();
            if (_activityLogPage == null)
            {
                _activityLogVm = new ActivityLogViewModel(_dbFactory, _currentUser.EmployeeId);
                _activityLogPage = new ActivityLogPage { DataContext = _activityLogVm };
                _ = _activityLogVm.InitializeAsync();
            }
            else
            {
                _ = _activityLogVm!.RefreshAsync();
            }
            win.NavigateTo(ShellPage.ActivityLog, _activityLogPage);
        });
    }

    public void ShowSettings()
    {
        Dispatcher.UIThread.Post(() =>
        {
            if (!EnsureSignedIn()) return;
            var win = EnsureMainWindowShown();
            if (_settingsPage == null)
            {
                // The sign-in option is fixed when the page is built, from the admin mode at that
                // moment; provisioning approval therefore drops this page so it is rebuilt.
                _settingsVm = new SettingsViewModel(this, this, showAdminSignIn: !_isAdminMode);
                _settingsPage = new SettingsPage { DataContext = _settingsVm };
                _ = LoadTestPopupAccessAsync(_settingsVm);
            }
            win.NavigateTo(ShellPage.Settings, _settingsPage);
        });
    }

    /// <summary>
    /// Looks up the employee code for the current employee and decides whether the settings page
    /// shows the test popups. A database failure leaves the code null, and the check still runs
    /// with that null. In admin mode it returns before changing ShowTestPopups. The result is
    /// posted because the continuation after the awaits may not be on the UI thread.
    /// </summary>
    private async Task LoadTestPopupAccessAsync(SettingsViewModel settingsVm)
    {
        if (_isAdminMode) return;

        long employeeId = _currentUser.EmployeeId;
        string? employeeCode = null;
        try
        {
            await using var context = await _dbFactory.CreateDbContextAsync();
            employeeCode = await context.UserInfo
                .Where(u => u.EmployeeId == employeeId)
                .Select(u => u.EmployeeCode)
                .FirstOrDefaultAsync();
        }
        catch (Exception)
        {
        }

        bool canUse = SettingsViewModel.CanUseTestPopups(employeeId, employeeCode);
        Dispatcher.UIThread.Post(() => settingsVm.ShowTestPopups = canUse);
    }

    public void ShowHelpSupport()
    {
        Dispatcher.UIThread.Post(() =>
        {
            if (!EnsureSignedIn()) return;
            var win = EnsureMainWindowShown();
            // Built on first use and reused until Logout.
            _helpSupportPage ??= new HelpSupportPage();
            win.NavigateTo(ShellPage.HelpSupport, _helpSupportPage);
        });
    }

    // ========================== POPUPS ==========================

    void IPopupTestService.TriggerWebView() => Dispatcher.UIThread.Post(() => OpenWebViewWindow());

    private void ShowWebViewFromPush(OpenUrlPushDto push)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // Only for a logged-in employee, never in admin mode.
            if (!_isLoggedIn || _isAdminMode) return;
            // Only URLs that pass the WebViewWindow allow-list open; others are logged with the
            // rejected URL and dropped.
            if (!WebViewWindow.IsAllowedUrl(push.Url, out var uri))
            {
                _loggerFactory.CreateLogger<WindowManager>().LogWarning(
                    "Ignored OpenUrl push for a URL outside the allow-list: {Url}", push.Url);
                return;
            }
            OpenWebViewWindow(uri, push.SizePercent);
        });
    }

    // Opens the centered browser popup, pointing it at the given (allow-listed) URL.
    // When null a new window opens the default page and an open one keeps its current page.
    private void OpenWebViewWindow(Uri? url = null, int sizePercent = WebViewWindow.DefaultSizePercent)
    {
        // At most one browser window; its Closed handler clears the field so the next call opens a
        // new one.
        if (_webViewWindow == null)
        {
            _webViewWindow = new WebViewWindow(url ?? new Uri("https://portal.example/shape-battle.html"), sizePercent);
            _webViewWindow.Closed += (_, _) => _webViewWindow = null;
            _webViewWindow.ShowWhenLoaded();
        }
        else
        {
            // An open window keeps its page unless a URL is given, but it is resized on every
            // call, so a test trigger resets it to the default size.
            if (url is not null) _webViewWindow.NavigateTo(url);
            _webViewWindow.Resize(sizePercent);
            _webViewWindow.BringToFront();
        }
    }

    // ========================== LOGIN / ADMIN ==========================

    public void SetLoggedIn(bool loggedIn) => _isLoggedIn = loggedIn;

    /// <summary>
    /// A null argument removes the callback, after which approvals no longer switch to employee
    /// mode.
    /// </summary>
    public void ConfigureProvisioning(Func<long, Task>? onApproved)
    {
        _onProvisioningApproved = onApproved;
    }

    /// <summary>
    /// Enters admin mode without going through EnsureSignedIn. The flag is set before
    /// EnsureMainWindowShown so a newly built window starts on the config page with the admin menu.
    /// </summary>
    public void ShowConfig()
    {
        Dispatcher.UIThread.Post(() =>
        {
            _isAdminMode = true;
            var win = EnsureMainWindowShown();
            win.ConfigureMenuForMode(true);
            EnsureConfigPage();
            win.NavigateTo(ShellPage.Config, _configPage!);
            _ = _configVm!.InitializeAsync();
        });
    }

    public void ShowCheckStatus()
    {
        Dispatcher.UIThread.Post(() =>
        {
            _isAdminMode = true;
            var win = EnsureMainWindowShown();
            win.ConfigureMenuForMode(true);
            EnsureConfigPage();
            win.NavigateTo(ShellPage.Config, _configPage!);
            // Same setup as ShowConfig, but it runs the status check immediately instead of the
            // view model's initialization.
            _ = _configVm!.CheckStatusCommand.ExecuteAsync(null);
        });
    }

    /// <summary>
    /// Resets both flags, closes the main window and browser popup, and drops every cached page and
    /// view model so the next sign-in rebuilds them with the then-current employee id. Lock, idle
    /// and notice windows are left as they are.
    /// </summary>
    public void Logout()
    {
        Dispatcher.UIThread.Post(() =>
        {
            _isLoggedIn = false;
            _isAdminMode = false;

            _mainWindow?.ForceClose();
            _dashboardVm = null;
            _dashboardPage = null;
            _timesheetVm = null;
            _timesheetPage = null;
            _activityLogVm = null;
            _activityLogPage = null;
            _settingsVm = null;
            _settingsPage = null;
            _helpSupportPage = null;
            _webViewWindow?.Close();
            _configVm = null;
            _configPage = null;
        });
    }

    /// <summary>Shows the login page when not signed in; returns true if already signed in.</summary>
    private bool EnsureSignedIn()
    {
        // When signed out, the login window opens and the caller's navigation is abandoned.
        if (_isLoggedIn) return true;
        ShowLogin();
        return false;
    }

    public void ShowLogin()
    {
        Dispatcher.UIThread.Post(() =>
        {
            // The main window is hidden rather than closed, so the same instance can be shown
            // again later.
            _mainWindow?.Hide();

            if (_loginWindow == null)
            {
                var loginVm = new LoginViewModel(_authApiClient, _deviceProvisioningApiClient);
                // Admin sign-in marks the session as signed in and in admin mode, closes the login
                // window, and opens the config page.
                loginVm.AdminSignedIn += () =>
                {
                    _isLoggedIn = true;
                    _isAdminMode = true;
                    _loginWindow?.ForceClose();
                    ShowConfig();
                };
                _loginWindow = new LoginWindow { DataContext = loginVm };
                // Clearing the field on close lets the next ShowLogin build a new login window and
                // view model.
                _loginWindow.Closed += (_, _) => _loginWindow = null;
            }
            _loginWindow.Show();
            _loginWindow.Activate();
        });
    }

    void IAdminSignInService.ShowAdminSignIn() => ShowLogin();

    // ========================== REMINDERS ==========================

    public void ShowReminder(string message, InfoType statusType, string? localImagePath = null, byte[]? imageBytes = null, string? title = null)
    {
        // Each reminder gets its own new popup with no reuse, so several reminders can be open at
        // once.
        Dispatcher.UIThread.Post(() =>
        {
            var vm = new ReminderPopupViewModel(_currentUser.EmployeeId, message, statusType, localImagePath, imageBytes, title);
            var popup = new ReminderPopup { DataContext = vm };
            popup.Show();
        });
    }

    /// <summary>
    /// The returned popup is stored, so a second battery notice updates the one already visible
    /// instead of opening another.
    /// </summary>
    public void ShowBatteryFullReminder(int percent) => Dispatcher.UIThread.Post(() =>
        _batteryNotice = ShowDeviceNotice(_batteryNotice, popup => popup.ShowBattery(percent)));

    public void ShowClockWrongReminder(DateTime deviceTime, DateTime actualTime) => Dispatcher.UIThread.Post(() =>
        _clockNotice = ShowDeviceNotice(_clockNotice, popup => popup.ShowClock(deviceTime, actualTime)));

    /// <summary>Reuses the visible device-notice popup (new message), else opens a new one.</summary>
    private static DeviceNoticePopup ShowDeviceNotice(DeviceNoticePopup? current, Action<DeviceNoticePopup> fill)
    {
        // Only a visible popup is reused; a closed or hidden instance is replaced by a new window.
        if (current is { IsVisible: true })
        {
            fill(current);
            WindowActivator.BringToFront(current);
            return current;
        }
        var popup = new DeviceNoticePopup();
        fill(popup);
        popup.Show();
        return popup;
    }

    void IPopupTestService.TriggerBatteryReminder() => ShowBatteryFullReminder(100);

    void IPopupTestService.TriggerClockReminder() => ShowClockWrongReminder(DateTime.Now, DateTime.Now.AddMinutes(37));

    void IPopupTestService.TriggerReminder(InfoType statusType, string message, byte[]? imageBytes) =>
        ShowReminder(message, statusType, imageBytes: imageBytes);

    void IPopupTestService.TriggerReminderWithSampleImage()
    {
        var image = LoadBundledAssetBytes("timesheet.png");
        ShowReminder(
            "Sample notification with an attachment (as a Signalr push carrying ImageBase64 would look).",
            InfoType.Reminder,
            imageBytes: image);
    }

    void IPopupTestService.TriggerLunchReminderWithImage()
    {
        var image = LoadBundledAssetBytes("lunch_time.png");
        ShowReminder("Time for lunch! Step away and take a break.", InfoType.Reminder, imageBytes: image, title: "Lunch Time");
    }

    /// <summary>
    /// Reads a bundled image from the app's assets; any failure returns null, and the reminder then
    /// shows without an image.
    /// </summary>
    private static byte[]? LoadBundledAssetBytes(string assetFileName)
    {
        try
        {
            using var stream = Avalonia.Platform.AssetLoader.Open(
                new Uri($"avares://SelmeMex.App/Assets/{assetFileName}"));
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }
        catch (Exception)
        {
            return null;
        }
    }

    void IPopupTestService.TriggerIdlePopup()
    {
        // Simulates five minutes of idleness that began five minutes before now.
        var idle = TimeSpan.FromMinutes(5);
        ShowIdlePopup(_currentUser.EmployeeId, idle, DateTime.Now - idle);
    }

    void IPopupTestService.TriggerTimesheetPage() => ShowTimesheetLock(true);

    // ========================== IDLE REMINDERS ==========================

    public void ShowIdlePopup(long employeeId, TimeSpan idleTime, DateTime idleStartTs)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // never stack a second idle popup; if the reason window is already up, do nothing
            if (_idlePopupWindow != null || _idleReasonWindow != null) return;

            var vm = new IdlePopupViewModel(idleTime);
            // Escalation closes this popup and opens the reason window with the original idle
            // start time.
            vm.EscalationRequested += () => EscalateToIdleReason(employeeId, idleStartTs);

            _idlePopupWindow = new IdlePopup { DataContext = vm };
            _idlePopupWindow.Closed += (_, _) => _idlePopupWindow = null;
            ShowAndActivate(_idlePopupWindow);
        });
    }

    /// <summary>Opens the idle reason window, or brings an already-open one back to the front
    /// when it is minimized or hidden.</summary>
    public void EnsureIdleReasonPrompt(long employeeId, DateTime idleStartTs)
    {
        Dispatcher.UIThread.Post(() =>
        {
            if (_idleReasonWindow == null)
            {
                EscalateToIdleReason(employeeId, idleStartTs);
                return;
            }
            // A visible, non-minimized reason window is left alone; only a minimized or hidden one
            // is brought back to the front.
            if (_idleReasonWindow.WindowState == WindowState.Minimized || !_idleReasonWindow.IsVisible)
                WindowActivator.BringToFront(_idleReasonWindow);
        });
    }

    /// <summary>
    /// Closes only the first-stage idle popup; an open reason window stays.
    /// </summary>
    public void CloseIdlePrompt()
    {
        Dispatcher.UIThread.Post(() =>
        {
            _idlePopupWindow?.ForceClose();
            _idlePopupWindow = null;
        });
    }

    /// <summary>
    /// Always closes the first-stage popup, then opens the reason window unless one already exists.
    /// </summary>
    private void EscalateToIdleReason(long employeeId, DateTime idleStartTs)
    {
        _idlePopupWindow?.ForceClose();
        _idlePopupWindow = null;

        if (_idleReasonWindow != null) return;

        var vm = new IdleReasonViewModel(_dbFactory, _loggerFactory.CreateLogger<IdleReasonViewModel>(), employeeId, idleStartTs, _versionInfo);
        // On submit the reason window closes and the activity log refreshes if that page has been
        // built.
        vm.Submitted += () =>
        {
            _idleReasonWindow?.ForceClose();
            _ = _activityLogVm?.RefreshAsync();
        };

        _idleReasonWindow = new IdleReason { DataContext = vm };
        _idleReasonWindow.Closed += (_, _) => _idleReasonWindow = null;
        ShowAndActivate(_idleReasonWindow);
        _ = vm.InitializeAsync();
    }

    /// <summary>
    /// Showing and activating both go through WindowActivator.BringToFront.
    /// </summary>
    private static void ShowAndActivate(Window window) => WindowActivator.BringToFront(window);
}
