using System.ComponentModel.DataAnnotations;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// One timesheet line for an employee and date.
/// </summary>
public class TimesheetEntry : BaseEntity
{
    public long EmployeeId { get; set; }

    public DateOnly EntryDate { get; set; }

    public long ProjectId { get; set; }

    public long TaskTypeId { get; set; }

    public double Hours { get; set; }

    public TimeSpan? TimeIn { get; set; }

    public TimeSpan? TimeOut { get; set; }

    /// <summary>
    /// Description and SyncError are each capped at 500 characters by MaxLength.
    /// </summary>
    [MaxLength(500)]
    public string? Description { get; set; }

    public bool IsLeave { get; set; }

    /// <summary>
    /// ServerId and SyncedTs are nullable, so an entry can exist with neither set.
    /// </summary>
    public long? ServerId { get; set; }

    public DateTime? SyncedTs { get; set; }

    [MaxLength(500)]
    public string? SyncError { get; set; }
}
