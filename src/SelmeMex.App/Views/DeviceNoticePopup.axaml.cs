/*
 * Shows one of two notices, a full-battery prompt or a clock-drift prompt. Callers pick one by
 * calling ShowBattery or ShowClock, each of which toggles icon and panel visibility, sets accent
 * colours through SetAccent and fills the texts. The chosen variant leaves a flag that the action
 * button reads: when it is set, a click opens the system date-and-time settings before closing;
 * otherwise the window just closes. The dismiss button always closes, and a left press on the
 * header drags the window.
 */
using System;
using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace SelmeMex.App.Views
{
    /// <summary>
    /// Notice window for clock drift and battery-full prompts. It only
    /// renders content and handles its own close.
    /// </summary>
    public partial class DeviceNoticePopup : Window
    {
        /// <summary>
        /// Set only by ShowClock on Windows or macOS; ShowBattery clears it, so the last Show call
        /// decides what the action button does.
        /// </summary>
        private bool _opensDateTimeSettings;

        public DeviceNoticePopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Configure the popup for a full-battery prompt.
        /// </summary>
        public void ShowBattery(int percent)
        {
            BatteryIcon.IsVisible = true;
            ClockIcon.IsVisible = false;
            ComparisonPanel.IsVisible = false;

            SetAccent(circle: "#E9F9EF", badgeBackground: "#E9F9EF", badgeForeground: "#15803D");
            BadgeText.Text = $"{percent}% charged";
            HeadlineText.Text = "Unplug your charger";
            DetailText.Text =
                "Your battery is full. Unplugging now keeps it healthy and helps it last longer.";
            FooterText.Text = "We'll remind you again in 30 minutes if it's still plugged in.";

            ActionButton.Content = "Got it";
            _opensDateTimeSettings = false;
        }

        /// <summary>
        /// Configure the popup for a clock-drift prompt, showing both the
        /// device clock and the actual time for comparison.
        /// </summary>
        public void ShowClock(DateTime deviceTime, DateTime actualTime)
        {
            BatteryIcon.IsVisible = false;
            ClockIcon.IsVisible = true;
            ComparisonPanel.IsVisible = true;

            SetAccent(circle: "#FEF3C7", badgeBackground: "#FEF3C7", badgeForeground: "#B45309");

            // Duration makes the gap positive whichever time is later; the direction is found by
            // comparing the two times separately.
            var difference = (deviceTime - actualTime).Duration();
            // Example: a device time of 10:00 against an actual 08:35 gives 1h25m, shown as "1h
            // 25m ahead"; a 40-minute lag shows "40 min behind". Equal times show "0 min behind"
            // because the ahead test is strict.
            BadgeText.Text = difference >= TimeSpan.FromHours(1)
                ? $"{(int)difference.TotalHours}h {difference.Minutes}m {(deviceTime > actualTime ? "ahead" : "behind")}"
                : $"{(int)difference.TotalMinutes} min {(deviceTime > actualTime ? "ahead" : "behind")}";
            HeadlineText.Text = "Your date & time is incorrect";
            DetailText.Text =
                "Turn on \"Set time automatically\" so your working hours are recorded correctly.";
            DeviceTimeText.Text = deviceTime.ToString("dd MMM yyyy, hh:mm tt");
            ActualTimeText.Text = actualTime.ToString("dd MMM yyyy, hh:mm tt");
            FooterText.Text = "We'll check again in 30 minutes.";

            // There is a settings page to open only on these two platforms; elsewhere the button
            // just dismisses.
            _opensDateTimeSettings = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS();
            ActionButton.Content = _opensDateTimeSettings ? "Open settings" : "Got it";
        }

        private void SetAccent(string circle, string badgeBackground, string badgeForeground)
        {
            IconCircle.Background = Avalonia.Media.SolidColorBrush.Parse(circle);
            BadgeBorder.Background = Avalonia.Media.SolidColorBrush.Parse(badgeBackground);
            BadgeText.Foreground = Avalonia.Media.SolidColorBrush.Parse(badgeForeground);
        }

        private void OnActionClicked(object? sender, RoutedEventArgs e)
        {
            if (_opensDateTimeSettings)
            {
                OpenDateTimeSettings();
            }

            // Close runs whether or not the settings page opened.
            Close();
        }

        private static void OpenDateTimeSettings()
        {
            try
            {
                // Only reached when ShowClock set the flag, so the non-Windows branch means macOS.
                var uri = OperatingSystem.IsWindows()
                    ? "ms-settings:dateandtime"
                    : "x-apple.systempreferences:com.apple.Date-Time-Settings.extension";

                // UseShellExecute lets the shell hand the URI scheme to its handler instead of
                // treating it as an executable path.
                Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
            }
            catch
            {
                // Failing to open the settings page is ignored.
            }
        }

        private void OnDismissClicked(object? sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnHeaderPointerPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            // Only the left button starts a drag; other buttons pressed on the header do nothing
            // here.
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                BeginMoveDrag(e);
            }
        }
    }
}
