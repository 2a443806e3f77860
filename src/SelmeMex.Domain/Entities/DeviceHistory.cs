using System.ComponentModel.DataAnnotations;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// A sample of the device's load, disk and battery state.
/// </summary>
public class DeviceHistory : BaseEntity
{
    /// <summary>
    /// Unlike the other entities, this one names its employee key EmpId.
    /// </summary>
    public long EmpId { get; set; }

    public DateTime EntryTs { get; set; }

    /// <summary>
    /// 20 characters is enough for a dotted IPv4 address, which is at most 15.
    /// </summary>
    [MaxLength(20)]
    public string IpAddress { get; set; } = string.Empty;

    public double CpuLoad { get; set; }

    public double CpuTemp { get; set; }

    public double RamLoad { get; set; }

    public double DiskTotal { get; set; }

    public double DiskFree { get; set; }

    public int BatteryStatus { get; set; }

    public int EstimatedChargeRemaining { get; set; }

    public int DesignVoltage { get; set; }
}
