using System.ComponentModel.DataAnnotations;
using SelmeMex.Common.Enums;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// Per-employee agent settings.
/// </summary>
public class UserConfig : BaseEntity
{
    public long EmployeeId { get; set; }

    public AgentModeType AgentModeType { get; set; }

    public int IdleTimeoutInterval { get; set; }

    public int ScreenshotInterval { get; set; }

    public int MouseMonitorInterval { get; set; }

    public int KeyStrokeInterval { get; set; }

    public int DataSyncInterval { get; set; }

    public bool IsScreenshotCapture { get; set; }

    public bool IsLiveStreamEnable { get; set; }

    public int LiveStreamInterval { get; set; }

    public bool IsAutoApproval { get; set; }

    public ThemePreference ThemePreference { get; set; }

    /// <summary>
    /// RefJson is capped at 10000 characters by MaxLength.
    /// </summary>
    [MaxLength(10000)]
    public string? RefJson { get; set; }
}
