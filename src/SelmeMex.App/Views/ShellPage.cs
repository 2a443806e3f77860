/*
 * Declares six page values, numbered 0 through 5 in order.
 */
namespace SelmeMex.App.Views;

public enum ShellPage
{
    /// <summary>
    /// Dashboard is 0, so it is the default value.
    /// </summary>
    Dashboard,
    Timesheet,
    ActivityLog,
    Settings,
    HelpSupport,
    Config
}
