using Avalonia.Controls;
using Avalonia.Platform;

namespace SelmeMex.App;

/// <summary>
/// Raises, pins and locates application windows.
/// </summary>
public static class WindowActivator
{
    /// <summary>
    /// Shows the window if it was never shown or is hidden, restores it from minimized and
    /// activates it.
    /// </summary>
    public static void BringToFront(Window window)
    {
        if (!window.IsVisible)
        {
            window.Show();
        }

        if (window.WindowState == WindowState.Minimized)
        {
            window.WindowState = WindowState.Normal;
        }

        window.Activate();
    }

    /// <summary>
    /// Keeps a visible window above other windows.
    /// </summary>
    public static void KeepOnTop(Window window)
    {
        if (window.IsVisible && !window.Topmost)
        {
            window.Topmost = true;
        }
    }

    /// <summary>
    /// The screen the window is on; the primary (or first) screen when that is unknown, e.g.
    /// before the window is shown. Null when no screen information is available.
    /// </summary>
    public static Screen? GetActiveScreen(Window window)
    {
        var screens = window.Screens;
        return screens.ScreenFromWindow(window) ?? screens.Primary ?? screens.All.FirstOrDefault();
    }
}
