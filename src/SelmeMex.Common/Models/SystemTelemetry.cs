/*
 * A mutable set of battery, CPU, memory, disk and network readings, all settable without checks.
 * String properties start empty and numeric ones start at zero, so a reading that was never set
 * looks the same as a real zero.
 */
namespace SelmeMex.Common.Models;

public sealed class SystemTelemetry
{
    public int EstimatedChargeRemaining { get; set; }
    /// <summary>
    /// Battery capacities are held as text, while charge, status and voltage are integers.
    /// </summary>
    public string DesignCapacity { get; set; } = string.Empty;
    public string FullChargeCapacity { get; set; } = string.Empty;
    public int BatteryStatus { get; set; }
    public int DesignVoltage { get; set; }
    public string CpuName { get; set; } = string.Empty;
    public int CpuCores { get; set; }
    public int CpuLogicalProcessors { get; set; }
    public int CpuMaxClockSpeed { get; set; }
    public int CpuLoadPercentage { get; set; }
    public double CpuTemp { get; set; }
    public double RamTotal { get; set; }
    public double RamFree { get; set; }
    public double RamUsedPercentage { get; set; }
    public double DiskTotal { get; set; }
    public double DiskFree { get; set; }
    public string IpAddress { get; set; } = string.Empty;
    public int Drive { get; set; }
    public string DriveInfo { get; set; } = string.Empty;
}
