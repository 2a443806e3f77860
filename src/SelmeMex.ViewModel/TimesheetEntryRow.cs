/*
 * One row of the timesheet list, holding an entry's ids, date, hours and description, plus display
 * text and sync state derived from them.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelmeMex.ViewModel;

public sealed class TimesheetEntryRow : ObservableObject
{
    public long Id { get; set; }
    public DateOnly EntryDate { get; set; }
    public long ProjectId { get; set; }
    public long TaskTypeId { get; set; }
    public double Hours { get; set; }
    public string Description { get; set; }
    public bool IsLeave { get; set; }
    /// <summary>
    /// Shows a dash when no project name is set.
    /// </summary>
    public string ProjectDisplay => string.IsNullOrEmpty(ProjectName) ? "-" : ProjectName;
    public string HoursDisplay
    {
        get
        {
            var h = (int)Hours;
            // Converts decimal hours to hh:mm, so 1.5 gives 01:30. For 1.999 the minutes round to
            // 60, and the next check carries that into 02:00.
            var m = (int)Math.Round((Hours - h) * 60.0);
            if (m == 60) { h++; m = 0; }
            return $"{h:00}:{m:00}";
        }
    }
    public bool IsSynced { get; set; }
    public string? SyncError { get; set; }
    public bool HasSyncError => !string.IsNullOrEmpty(SyncError);
    /// <summary>
    /// A row with Id 0 is never pending. Otherwise it is pending until it is synced or gets an
    /// error.
    /// </summary>
    public bool IsPendingSync => Id != 0 && !IsSynced && !HasSyncError;
    public bool IsEdited { get; set; }
    public string ProjectName { get; set; } = string.Empty;
    public string TaskTypeName { get; set; } = string.Empty;
}
