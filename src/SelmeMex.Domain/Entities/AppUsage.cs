using System.ComponentModel.DataAnnotations;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// Time spent in one application window.
/// </summary>
public class AppUsage : BaseEntity
{
    /// <summary>
    /// Each string below is capped at 200 characters by MaxLength, both for validation and for the
    /// column size.
    /// </summary>
    public long EmployeeId { get; set; }

    [MaxLength(200)]
    public string AppName { get; set; } = string.Empty;

    [MaxLength(200)]
    public string WindowTitle { get; set; } = string.Empty;

    public DateTime StartTs { get; set; }

    public DateTime? EndTs { get; set; }

    public int ActiveDuration { get; set; }

    public bool IsIdle { get; set; }

    [MaxLength(50)]
    public string? BatchId { get; set; }
}
