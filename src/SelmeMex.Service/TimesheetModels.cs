/*
 * Immutable records and a three-value status enum that carry timesheet save outcomes and entry
 * changes as data only, with no behavior.
 */
using System.ComponentModel.DataAnnotations;

namespace SelmeMex.Service;

public enum TimesheetSaveStatus
{
    Synced,
    SavedOffline,
    Rejected
}

public sealed record TimesheetPending(DateOnly? NextUnfilledDate, bool IsCloseEnable);

/// <summary>
/// Message and Pending default to null, so a result can be built from just a status.
/// </summary>
public sealed record TimesheetSaveResult(
    TimesheetSaveStatus Status,
    string? Message = null,
    TimesheetPending? Pending = null);

public sealed record TimesheetChange(
    long LocalId,
    DateOnly EntryDate,
    long ProjectId,
    long TaskTypeId,
    double Hours,
    string Description,
    bool IsLeave);
