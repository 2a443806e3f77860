using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.VisualTree;

namespace SelmeMex.App.Views;

/// <summary>
/// A non-dismissable, fullscreen overlay window. Covers the target monitor completely
/// and hosts exactly one page (the timesheet fill-in form) in a centered card, or
/// shows a short hint instead on screens that do not host the form.
/// </summary>
public partial class TimesheetLockWindow : Window
{
    private bool _allowClose;

    public TimesheetLockWindow()
    {
        InitializeComponent();

        // Preference order for the OS-level transparency behind this window.
        // The level the platform actually honoured is read back from
        // ActualTransparencyLevel in ApplyBackdrop.
        TransparencyLevelHint = new[]
        {
            WindowTransparencyLevel.AcrylicBlur,
            WindowTransparencyLevel.Blur,
            WindowTransparencyLevel.Transparent,
        };

        Opened += (_, _) => ApplyBackdrop();
        PropertyChanged += (_, e) =>
        {
            // The honoured level can change after opening, so the tint is recomputed whenever it
            // does.
            if (e.Property == ActualTransparencyLevelProperty)
                ApplyBackdrop();
        };
    }

    /// <summary>
    /// Raised when the backdrop is clicked after the secondary hint has been shown.
    /// </summary>
    public event Action? BackdropClicked;

    /// <summary>
    /// Positions and sizes this window to exactly cover the given monitor's bounds
    /// at its current DPI scaling, and switches it to fullscreen once it is opened.
    /// </summary>
    public void CoverScreen(Screen screen)
    {
        Position = screen.Bounds.Position;
        // Window size is in device-independent units and Bounds is in physical pixels, so divide
        // by Scaling. For example, a 3840-pixel-wide monitor at Scaling 2.0 gives Width 1920.
        Width = screen.Bounds.Width / screen.Scaling;
        Height = screen.Bounds.Height / screen.Scaling;
        // Fullscreen is applied on Opened so the window is already placed on the target monitor
        // when it switches state. Each call adds another handler.
        Opened += (_, _) => WindowState = WindowState.FullScreen;
    }
    /// <summary>
    /// Hosts the page (e.g. the timesheet fill-in form) in the centered card and makes
    /// the card visible. The card's maximum height is derived from this window's
    /// current Height so the page fits on the covered screen.
    /// </summary>
    public void ShowPage(Control page)
    {
        PageHost.Content = page;
        Card.IsVisible = true;
        // Leave room for the card's 24-unit margin on each side, with a floor of 400. For example,
        // Height 1080 gives MaxHeight 1032, and Height 300 still gives 400.
        Card.MaxHeight = Math.Max(400, Height - 48);
    }

    /// <summary>
    /// Shows the test close button in the card's header and invokes the given
    /// callback when it is clicked.
    /// </summary>
    public void ShowTestCloseButton(Action onClose)
    {
        TestCloseButton.IsVisible = true;
        // Each call adds another Click handler, so the callback runs once per call.
        TestCloseButton.Click += (_, _) => onClose();
    }

    /// <summary>
    /// Focuses the first focusable, enabled and visible input inside the hosted page.
    /// </summary>
    public void FocusPage()
    {
        if (PageHost.Content is not Control page) return;
        // Only visual descendants are searched, so this finds nothing before the page has been
        // laid out.
        page.GetVisualDescendants().OfType<InputElement>()
            .FirstOrDefault(e => e.Focusable && e.IsEffectivelyEnabled && e.IsEffectivelyVisible)
            ?.Focus();
    }

    /// <summary>
    /// Shows the centered hint telling the user to fill in the form on the main
    /// screen, and raises BackdropClicked whenever the backdrop is pressed.
    /// </summary>
    public void ShowSecondaryHint()
    {
        SecondaryHint.IsVisible = true;
        // The handler is attached on each call, so calling this twice raises BackdropClicked twice
        // per press.
        Backdrop.PointerPressed += (_, _) => BackdropClicked?.Invoke();
    }

    /// <summary>
    /// The only way this window actually closes. Drops the hosted page and closes
    /// the window.
    /// </summary>
    public void ForceClose()
    {
        // Set this before Close so that OnClosing lets the close proceed.
        _allowClose = true;
        PageHost.Content = null;
        Close();
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // Only allow programmatic close (after successful form submit).
        if (!_allowClose && e.CloseReason is not (WindowCloseReason.OSShutdown or WindowCloseReason.ApplicationShutdown))
        {
            e.Cancel = true;
        }

        base.OnClosing(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Swallow Escape at the overlay level.
        if (e.Key == Key.Escape)
        {
            // Marking Escape as handled stops it from reaching controls further up the overlay.
            e.Handled = true;
        }

        base.OnKeyDown(e);
    }

    /// <summary>
    /// Picks the backdrop tint from the transparency level the platform actually
    /// honoured: fully opaque when there is none, a heavy tint when the window is
    /// merely transparent, and a light tint over a real blur.
    /// </summary>
    private void ApplyBackdrop()
    {
        Backdrop.Background = new SolidColorBrush(
            ActualTransparencyLevel == WindowTransparencyLevel.None
                ? Color.Parse("#0F172A")
                : ActualTransparencyLevel == WindowTransparencyLevel.Transparent
                    ? Color.Parse("#B30F172A")
                    : Color.Parse("#590F172A"));
    }
}
