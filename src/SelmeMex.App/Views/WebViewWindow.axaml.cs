using System;
using System.IO;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform;
using Avalonia.Threading;
using SelmeMex.Data;

namespace SelmeMex.App.Views;

/// <summary>
/// Hosts whitelisted pages in a native webview window with deliberately minimal chrome
/// (back / forward / refresh + close). <c>Avalonia.Controls.WebView</c> provides the browser engine.
/// </summary>
public partial class WebViewWindow : Window
{
    public const string HomeUrl = "https://app.pelmedor.example/shape-battle.html";
    public const int DefaultSizePercent = 80;

    private bool _revealed;
    private Action? _onRevealed;
    private System.IDisposable? _revealTimer;

    // Straightens the pages we host: kills the browser-style right-click menu and keeps
    // devtools / reload / save / print shortcuts from popping out of an embedded view.
    // Re-applied on every navigation because internal navigation replaces the JS context.
    private const string LockDownScript = """
        (function () {
            if (window.__quavanoLockedDown) return;
            window.__quavanoLockedDown = true;
            document.addEventListener('contextmenu', function (e) { e.preventDefault(); }, true);
            document.addEventListener('keydown', function (e) {
                var key = (e.key || '').toLowerCase();
                var mod = e.ctrlKey || e.metaKey;
                if (key === 'f12' || key === 'f5'
                    || (mod && e.shiftKey && (key === 'i' || key === 'j' || key === 'c'))
                    || (mod && (key === 'u' || key === 'r' || key === 's' || key === 'p'))) {
                    e.preventDefault();
                    e.stopPropagation();
                }
            }, true);
        })();
        """;

    /// <summary>Allows only https URLs on the whitelisted domain (the bare domain or any subdomain).</summary>
    public static bool IsAllowedUrl(string url, out Uri? uri)
    {
        uri = null;
        // Relative URLs and any scheme other than https are rejected. On every false return, uri
        // is left null.
        if (!Uri.TryCreate(url, UriKind.Absolute, out var parsed) || parsed.Scheme != Uri.UriSchemeHttps)
        {
            return false;
        }

        var host = parsed.Host;
        // The suffix check includes the leading dot, so a host such as xpelmedor.example does not
        // match.
        if (!host.Equals("pelmedor.example", StringComparison.OrdinalIgnoreCase)
            && !host.EndsWith(".pelmedor.example", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        uri = parsed;
        return true;
    }

    /// <summary>Window width/height as a percentage of the active screen's working area.</summary>
    public static int NormalizeSizePercent(int sizePercent)
    {
        // Zero or negative values fall back to 80. Other values are clamped, so 5 becomes 20 and
        // 150 becomes 100.
        return sizePercent > 0 ? Math.Clamp(sizePercent, 20, 100) : DefaultSizePercent;
    }

    public WebViewWindow()
        : this(new Uri(HomeUrl), DefaultSizePercent)
    {
    }

    private int _sizePercent = DefaultSizePercent;

    public WebViewWindow(Uri url, int sizePercent)
    {
        InitializeComponent();
        _sizePercent = NormalizeSizePercent(sizePercent);

        WebView.EnvironmentRequested += (_, e) =>
        {
            // Profile data on a folder outside the app install dir so updates don't wipe it.
            if (e is WindowsWebView2EnvironmentRequestedEventArgs windowsArgs)
            {
                windowsArgs.UserDataFolder = Path.Combine(
                    DatabasePathProvider.GetUpdateSurvivingAppDataDirectory(),
                    "webview");
            }
        };
        // The back and forward buttons start disabled in XAML. They are refreshed whenever a
        // navigation starts or completes.
        // Posted: on Linux NavigationStarted is raised while the web view's thread waits for it to
        // return, and reading CanGoBack there would wait on that same thread.
        WebView.NavigationStarted += (_, _) => Dispatcher.UIThread.Post(UpdateNavigationState);
        WebView.NavigationCompleted += (_, _) =>
        {
            UpdateNavigationState();
            // The script is injected after every completed navigation. Its window flag makes a
            // repeat injection into the same document do nothing.
            LockDownPage();
            Reveal();
        };
        PropertyChanged += (_, e) =>
        {
            // A revealed window is a popup: it must always return to the normal state.
            if (e.Property == WindowStateProperty
                && _revealed
                && WindowState != WindowState.Normal)
            {
                // The reset is posted rather than applied inside the handler, so the WindowState
                // change does not re-enter this PropertyChanged handler.
                Dispatcher.UIThread.Post(() =>
                {
                    WindowState = WindowState.Normal;
                    PlaceOnActiveScreen();
                });
            }
        };
        // Disposing the timer on close stops a pending timeout from revealing and activating a
        // window that has already closed.
        Closed += (_, _) => _revealTimer?.Dispose();

        // The source is set last, so all navigation handlers are attached before the first load
        // starts.
        WebView.Source = url;
    }

    // How long to wait for the first page before revealing the window anyway.
    private static readonly TimeSpan RevealTimeout = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Reveals the window — unminimized, raised, centred on the active screen —
    /// once the first page has loaded (or after <see cref="RevealTimeout"/> if it never finishes).
    /// </summary>
    public void ShowWhenLoaded(Action? onRevealed = null)
    {
        _onRevealed = onRevealed;
        PlaceOnActiveScreen();
        ShowActivated = false;
        // The window is shown minimized and unactivated so the web view can start loading the page
        // without appearing on screen or taking focus. Reveal later restores it.
        WindowState = WindowState.Minimized;
        Show();
        _revealTimer = DispatcherTimer.RunOnce(Reveal, RevealTimeout);
    }

    /// <summary>
    /// Raises the window if it has been revealed. Returns false while it is still hidden.
    /// </summary>
    public bool BringToFront()
    {
        // While the window is still hidden it is not raised, so the pending reveal stays in
        // control of when it first appears.
        if (!_revealed)
        {
            return false;
        }

        WindowActivator.BringToFront(this);
        return true;
    }

    private void Reveal()
    {
        // Reveal can be called by the timeout timer and by every NavigationCompleted. This flag
        // makes the restore, placement and callback run only once.
        if (_revealed)
        {
            return;
        }

        _revealed = true;
        // Disposing the timer here stops the 15 s timeout from calling Reveal again after a fast
        // first load.
        _revealTimer?.Dispose();
        WindowState = WindowState.Normal;
        PlaceOnActiveScreen();
        WindowActivator.BringToFront(this);
        _onRevealed?.Invoke();
    }

    /// <summary>Re-applies a new size/placement percentage; takes effect once the window is visible.</summary>
    public void Resize(int sizePercent)
    {
        _sizePercent = NormalizeSizePercent(sizePercent);
        // Before the reveal, the new percentage is only stored. Reveal places the window using it.
        if (_revealed)
        {
            PlaceOnActiveScreen();
        }
    }

    private void PlaceOnActiveScreen()
    {
        var screen = WindowActivator.GetActiveScreen(this);
        if (screen is null)
        {
            return;
        }

        // Screen geometry and window position are in device pixels; window size is in device-independent pixels.
        var work = screen.WorkingArea;
        // For example, a 1920×1080 working area at 80% gives 1536×864 px. At 1.5 scaling the
        // window is 1024×576 DIPs, placed 192 px in from the left and 108 px down from the top.
        var pixelWidth = (int)(work.Width * _sizePercent / 100.0);
        var pixelHeight = (int)(work.Height * _sizePercent / 100.0);

        Width = pixelWidth / screen.Scaling;
        Height = pixelHeight / screen.Scaling;
        Position = new Avalonia.PixelPoint(
            work.X + (work.Width - pixelWidth) / 2,
            work.Y + (work.Height - pixelHeight) / 2);
    }

    private async void LockDownPage()
    {
        try
        {
            await WebView.InvokeScript(LockDownScript);
        }
        catch
        {
        }
    }

    public void NavigateTo(Uri url)
    {
        WebView.Navigate(url);
    }

    private void UpdateNavigationState()
    {
        BackButton.IsEnabled = WebView.CanGoBack;
        ForwardButton.IsEnabled = WebView.CanGoForward;
    }

    private void OnHeaderPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Dragging is only allowed in the normal state, so a minimized, not-yet-revealed window is
        // never moved.
        if (WindowState != WindowState.Normal)
        {
            return;
        }

        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            BeginMoveDrag(e);
        }
    }

    private void OnBackClicked(object? sender, RoutedEventArgs e)
    {
        WebView.GoBack();
    }

    private void OnForwardClicked(object? sender, RoutedEventArgs e)
    {
        WebView.GoForward();
    }

    private void OnRefreshClicked(object? sender, RoutedEventArgs e)
    {
        WebView.Refresh();
    }

    private void OnCloseClicked(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
