namespace SelmeMex.Common.Constants;

/// <summary>
/// Read-only static values rather than compile-time constants, so changing them takes effect
/// without recompiling callers.
/// </summary>
public static class IdleConstants
{
    /// <summary>
    /// Window between the inactivity popup opening and the tracker idling itself
    /// if the popup is not confirmed.
    /// </summary>
    public static readonly TimeSpan WarningLeadTime = TimeSpan.FromSeconds(30);
}
