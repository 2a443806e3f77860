using SelmeMex.Common.Enums;
using SelmeMex.Domain.CoreEntities;

namespace SelmeMex.Domain.Entities;

/// <summary>
/// A tracked activity span (active, idle, away …) with its input counts and edit approval state.
/// </summary>
public class UserActivity : BaseEntity
{
    public long EmployeeId { get; set; }

    public DateOnly ActivityDate { get; set; }

    public EventType EventType { get; set; }

    public EventStatusType EventStatusType { get; set; }

    public DateTime StartTs { get; set; }

    /// <summary>
    /// EndTs is nullable, so a span can be stored without an end time.
    /// </summary>
    public DateTime? EndTs { get; set; }

    public double EventSeconds { get; set; }

    public int KeyCount { get; set; }

    public int ClickCount { get; set; }

    public int MoveCount { get; set; }

    public int ScrollCount { get; set; }

    public int ReasonId { get; set; }

    public string? Reason { get; set; }

    public string? Remarks { get; set; }

    public long RefId { get; set; }

    public bool IsApproval { get; set; }

    public bool IsSuspiciousActivity { get; set; }

    public SuspiciousType SuspiciousReason { get; set; }

    public bool IsManuallyAdded { get; set; }

    public ApprovalStatus EditApprovalStatus { get; set; }

    /// <summary>
    /// The pending start and end times are separate from StartTs and EndTs, so those keep their
    /// values until overwritten.
    /// </summary>
    public DateTime? PendingStartTs { get; set; }

    public DateTime? PendingEndTs { get; set; }
}
