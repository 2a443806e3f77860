/*
 * Shows one employee's Active, Idle and Away sessions for a chosen day, and lets the user submit
 * edits or new manual entries that wait for approval. LoadAsync reads the day's rows into Entries
 * as ActivityLogRow items, and changing SelectedDate triggers it. Where an edit awaits approval, a
 * row shows the pending times. TryApplyEditAsync and TryAddAsync first reject end times in the
 * future and overlaps with rows already in Entries. They then write the record with Pending
 * status, reload and set StatusMessage. Each database call opens its own context from the factory
 * and disposes it in a finally block.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.EntityFrameworkCore;
using SelmeMex.Common.Enums;
using SelmeMex.Data;
using SelmeMex.Data.Extensions;

namespace SelmeMex.ViewModel;

public sealed partial class ActivityLogRow : ObservableObject
{
    /// <summary>
    /// Database key of the activity; CheckOverlap compares it to skip the row being edited.
    /// </summary>
    public long Id { get; set; }
    public DateOnly Date { get; set; }

    [ObservableProperty]
    public partial TimeSpan? StartTime { get; set; }

    [ObservableProperty]
    public partial TimeSpan? EndTime { get; set; }

    [ObservableProperty]
    public partial string? Remarks { get; set; }

    /// <summary>
    /// Display text for the entry's event type; CheckOverlap lowercases it for its overlap message.
    /// </summary>
    public string EventTypeLabel { get; set; } = string.Empty;
    public bool IsManuallyAdded { get; set; }
    /// <summary>
    /// True when an edit of this entry awaits approval; StartTime and EndTime then hold the pending
    /// values.
    /// </summary>
    public bool IsPendingApproval { get; set; }
    public bool IsRejected { get; set; }

    /// <summary>
    /// Hours and minutes from start to end, with an open session measured up to the current time of
    /// day; a missing start or an end before the start gives a dash. Example: 08:15 to 10:05 is a
    /// 1:50 span, shown as 01:50.
    /// </summary>
    public string DurationLabel
    {
        get
        {
            if (StartTime is null) return "—";
            TimeSpan endValue = EndTime ?? DateTime.Now.TimeOfDay;
            TimeSpan span = endValue - StartTime!.Value;
            if (span < TimeSpan.Zero) return "—";
            return $"{(int)span.TotalHours:D2}:{span.Minutes:D2}";
        }
    }
}

public partial class ActivityLogViewModel : ViewModelBase
{
    private readonly IDbContextFactory<DatabaseContext> _dbFactory;
    /// <summary>
    /// Limits every query to this employee and is stamped on each added entry.
    /// </summary>
    private readonly long _employeeId;

    /// <summary>
    /// Starts at today's date; each change reloads Entries through OnSelectedDateChanged.
    /// </summary>
    [ObservableProperty]
    public partial DateTimeOffset SelectedDate { get; set; } = new(DateTime.Today);

    [ObservableProperty]
    public partial string? StatusMessage { get; set; }

    public ObservableCollection<ActivityLogRow> Entries { get; } = new();

    public ActivityLogViewModel(IDbContextFactory<DatabaseContext> dbFactory, long employeeId)
    {
        _dbFactory = dbFactory;
        _employeeId = employeeId;
    }

    /// <summary>
    /// Both public entry points just run LoadAsync; ConfigureAwait(true) here and below resumes on
    /// the captured context, so Entries and StatusMessage are changed on the context that made the
    /// call.
    /// </summary>
    public async Task InitializeAsync() => await LoadAsync().ConfigureAwait(true);

    public async Task RefreshAsync() => await LoadAsync().ConfigureAwait(true);

    private async Task LoadAsync()
    {
        // The date is read once before the query so the later check can tell whether SelectedDate
        // moved while the query was awaited.
        DateOnly date = DateOnly.FromDateTime(SelectedDate.Date);
        DatabaseContext context = await _dbFactory.CreateDbContextAsync().ConfigureAwait(true);
        try
        {
            // Only Idle, Active and Away rows of this employee and day are read, earliest start
            // first, so Entries keeps that order.
            List<SelmeMex.Domain.Entities.UserActivity> rows = await context.UserActivity
                .Where(a => a.EmployeeId == _employeeId
                    && a.ActivityDate == date
                    && (a.EventType == EventType.Idle || a.EventType == EventType.Active || a.EventType == EventType.Away))
                .OrderBy(a => a.StartTs)
                .ToListAsync()
                .ConfigureAwait(true);

            // A load overtaken by a date change leaves Entries to the load for the new date.
            if (date != DateOnly.FromDateTime(SelectedDate.Date)) return;

            // Entries is rebuilt in full rather than merged, so rows removed in the database also
            // disappear from the list.
            Entries.Clear();
            foreach (SelmeMex.Domain.Entities.UserActivity activity in rows)
            {
                // A pending edit shows PendingStartTs and PendingEndTs, each falling back to the
                // stored time when null; other rows show StartTs and EndTs. Remarks fall back to
                // Reason.
                Entries.Add(new ActivityLogRow
                {
                    Id = activity.Id,
                    Date = date,
                    EventTypeLabel = activity.EventType switch
                    {
                        EventType.Active => "Active",
                        EventType.Idle => "Idle",
                        _ => "Away"
                    },
                    IsManuallyAdded = activity.IsManuallyAdded,
                    IsPendingApproval = activity.EditApprovalStatus == ApprovalStatus.Pending,
                    IsRejected = activity.EditApprovalStatus == ApprovalStatus.Rejected,
                    StartTime = (activity.EditApprovalStatus == ApprovalStatus.Pending ? activity.PendingStartTs ?? activity.StartTs : activity.StartTs).TimeOfDay,
                    EndTime = (activity.EditApprovalStatus == ApprovalStatus.Pending ? activity.PendingEndTs ?? activity.EndTs : activity.EndTs)?.TimeOfDay,
                    Remarks = activity.Remarks ?? activity.Reason
                });
            }

            // Clears any earlier message; the save methods set theirs after reloading, so it is
            // not wiped here.
            StatusMessage = null;
        }
        finally
        {
            await context.DisposeAsync().ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Reasons for the dialog's dropdown: Working reasons for an Active entry, Not Working
    /// reasons otherwise; reasons marked Both appear in either list.
    /// </summary>
    public async Task<List<IdLookupItem>> LoadReasonOptionsAsync(bool isActive)
    {
        IdleType idleType = isActive ? IdleType.Working : IdleType.NotWorking;
        DatabaseContext context = await _dbFactory.CreateDbContextAsync().ConfigureAwait(true);
        try
        {
            // Results are sorted by name and projected into IdLookupItem; when no reason matches,
            // the list is empty.
            return await context.Reason
                .Where(r => r.IdleType == idleType || r.IdleType == IdleType.Both)
                .OrderBy(r => r.Name)
                .Select(r => new IdLookupItem(r.Id, r.Name))
                .ToListAsync()
                .ConfigureAwait(true);
        }
        finally
        {
            await context.DisposeAsync().ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Validates an edit and, if ok, saves it through Pending → approval.
    /// Returns null on success; otherwise a message for the dialog.
    /// </summary>
    public async Task<string?> TryApplyEditAsync(ActivityLogRow row, TimeSpan start, TimeSpan end, string remarks)
    {
        // The in-memory checks run before any database work; a non-null message ends the call and
        // is meant for the dialog.
        string? futureError = CheckNotFuture(row.Date, end);
        if (futureError is not null) return futureError;

        // The row's own Id is passed so it is not counted as overlapping itself.
        string? overlapError = CheckOverlap(row.Id, row.Date, start, end);
        if (overlapError is not null) return overlapError;

        DatabaseContext context = await _dbFactory.CreateDbContextAsync().ConfigureAwait(true);
        try
        {
            SelmeMex.Domain.Entities.UserActivity? entity = await context.UserActivity.FindAsync(row.Id).ConfigureAwait(true);
            if (entity is null) return "This entry no longer exists.";
            // A session with no end, or one still marked InProgress, cannot be edited.
            if (entity.EndTs is null || entity.EventStatusType == EventStatusType.InProgress)
            {
                return "This session is still in progress — edit it after it ends.";
            }

            // Only the Pending fields get the new times; StartTs and EndTs stay as they are, and
            // the list shows the pending values while approval is open.
            entity.PendingStartTs = row.Date.ToDateTime(TimeOnly.FromTimeSpan(start));
            entity.PendingEndTs = row.Date.ToDateTime(TimeOnly.FromTimeSpan(end));
            entity.Remarks = remarks;
            entity.Reason = remarks;
            // ReasonId is set to Others, and the remark text is copied into both Remarks and
            // Reason.
            entity.ReasonId = (int)ReasonType.Others;
            entity.EditApprovalStatus = ApprovalStatus.Pending;
            entity.PopulateMetaData("System", StatusType.Edited);
            entity.StatusType = StatusType.Edited;

            await context.SaveChangesAsync().ConfigureAwait(true);
            // Reloading after the save makes Entries show the pending times; StatusMessage is set
            // afterwards because LoadAsync resets it to null.
            await LoadAsync().ConfigureAwait(true);
            StatusMessage = "Edit submitted for approval.";
            return null;
        }
        finally
        {
            await context.DisposeAsync().ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Validates and saves a brand-new (manually added) entry through Pending → approval.
    /// Returns null on success; otherwise a message for the dialog.
    /// </summary>
    public async Task<string?> TryAddAsync(TimeSpan start, TimeSpan end, string remarks, string eventTypeLabel)
    {
        // New entries go on the selected day, which is also the day Entries holds for the overlap
        // check.
        DateOnly date = DateOnly.FromDateTime(SelectedDate.Date);

        string? futureError = CheckNotFuture(date, end);
        if (futureError is not null) return futureError;

        string? overlapError = CheckOverlap(null, date, start, end);
        if (overlapError is not null) return overlapError;

        DateTime startTs = date.ToDateTime(TimeOnly.FromTimeSpan(start));
        DateTime endTs = date.ToDateTime(TimeOnly.FromTimeSpan(end));

        // Any label other than Active or Idle becomes Away.
        EventType eventType = eventTypeLabel switch
        {
            "Active" => EventType.Active,
            "Idle" => EventType.Idle,
            _ => EventType.Away
        };

        DatabaseContext context = await _dbFactory.CreateDbContextAsync().ConfigureAwait(true);
        try
        {
            // Stored and pending times are the same for a new entry, and EventSeconds is their
            // difference: 09:00 to 10:30 gives 5400. RefId takes the current Unix time in
            // milliseconds.
            SelmeMex.Domain.Entities.UserActivity newEntry = new()
            {
                EmployeeId = _employeeId,
                RefId = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                EventType = eventType,
                EventStatusType = EventStatusType.Completed,
                StartTs = startTs,
                EndTs = endTs,
                EventSeconds = (endTs - startTs).TotalSeconds,
                ActivityDate = date,
                Remarks = remarks,
                Reason = remarks,
                ReasonId = (int)ReasonType.Others,
                EditApprovalStatus = ApprovalStatus.Pending,
                PendingStartTs = startTs,
                PendingEndTs = endTs,
                IsManuallyAdded = true
            };
            newEntry.PopulateMetaData("System", StatusType.Edited);
            context.UserActivity.Add(newEntry);

            await context.SaveChangesAsync().ConfigureAwait(true);
            await LoadAsync().ConfigureAwait(true);
            StatusMessage = "New entry submitted for approval.";
            return null;
        }
        finally
        {
            await context.DisposeAsync().ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Joins the day with the end time and compares the result with the local clock; an end exactly
    /// equal to now passes. Example: today at 14:00 with an end of 15:00 returns the error.
    /// </summary>
    private static string? CheckNotFuture(DateOnly date, TimeSpan end)
    {
        DateTime endDateTime = date.ToDateTime(TimeOnly.FromTimeSpan(end));
        if (endDateTime <= DateTime.Now) return null;
        return "End time can't be later than the current time.";
    }

    /// <summary>
    /// Checks the candidate only against the rows in Entries, which hold the selected day. Ranges
    /// are half-open, so touching ends pass: an existing 09:00–10:00 row and a candidate
    /// 10:00–11:00 give 10:00 &lt; 10:00, which is false. A null existingRowId matches no row, so
    /// nothing is skipped when adding.
    /// </summary>
    private string? CheckOverlap(long? existingRowId, DateOnly date, TimeSpan start, TimeSpan end)
    {
        DateTime candidateStart = date.ToDateTime(TimeOnly.FromTimeSpan(start));
        DateTime candidateEnd = date.ToDateTime(TimeOnly.FromTimeSpan(end));

        foreach (ActivityLogRow other in Entries)
        {
            if (other.Id == existingRowId) continue;
            // Rows without a start are skipped; a row without an end is treated as running to
            // DateTime.MaxValue, so any candidate ending after its start overlaps it.
            if (!other.StartTime.HasValue) continue;

            DateTime otherStart = other.Date.ToDateTime(TimeOnly.FromTimeSpan(other.StartTime.Value));
            DateTime otherEnd = other.EndTime.HasValue
                ? other.Date.ToDateTime(TimeOnly.FromTimeSpan(other.EndTime.Value))
                : DateTime.MaxValue;

            if (candidateStart < otherEnd && otherStart < candidateEnd)
            {
                // The first overlapping row in start order names the message, for example
                // "Overlaps with the idle session at 09:00."
                string startText = $"{(int)other.StartTime!.Value.TotalHours:D2}:{other.StartTime.Value.Minutes:D2}";
                return $"Overlaps with the {other.EventTypeLabel.ToLowerInvariant()} session at {startText}.";
            }
        }

        return null;
    }

    /// <summary>
    /// The load task is discarded; if the date changes again before it ends, the check in LoadAsync
    /// keeps the older result out of Entries.
    /// </summary>
    partial void OnSelectedDateChanged(DateTimeOffset value) => _ = LoadAsync();
}
