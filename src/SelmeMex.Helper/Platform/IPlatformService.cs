using SelmeMex.Common.Models;

namespace SelmeMex.Helper.Platform;

/// <summary>
/// Reads battery and hardware facts from the operating system.
/// </summary>
public interface IPlatformService
{
    /// <summary>The battery's charge and whether AC power is connected; null when there is no battery.</summary>
    BatteryState? GetBatteryState();

    /// <summary>
    /// Returns <paramref name="seed"/> with the CPU name, cores, logical processors, max clock
    /// (MHz) and total RAM (GB) filled in where known; its other values are kept.
    /// </summary>
    SystemTelemetry GetTelemetry(SystemTelemetry seed);
}
