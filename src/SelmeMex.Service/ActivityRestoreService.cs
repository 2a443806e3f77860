namespace SelmeMex.Service;

using SelmeMex.Common.Enums;
using SelmeMex.Common.Sync;
using SelmeMex.Contracts;
using SelmeMex.Data;
using SelmeMex.Data.Extensions;
using SelmeMex.Domain.Entities;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

/// <summary>
/// Restores today's time-tracking and app-usage segments from the server when
/// the local database is missing them — a reinstalled package, a wiped app-data
/// folder or a new machine starts with a hole for the whole day until the
/// activity syncs back down. Runs once per day; sessions already present
/// locally, or overlapping a local row, are skipped.
/// </summary>
public sealed class ActivityRestoreService(
    IDbContextFactory<DatabaseContext> dbFactory,
    ISyncUploadClient apiClient,
    ILogger<ActivityRestoreService> logger)
{
    private readonly IDbContextFactory<DatabaseContext> _dbFactory = dbFactory;
    private readonly ISyncUploadClient _apiClient = apiClient;
    private readonly ILogger<ActivityRestoreService> _logger = logger;

    /// <summary>The local calendar day the last successful restore ran for, so a working day triggers one API call, not one per cycle.</summary>
    private DateOnly? _restoredFor;

    /// <summary>Restores today's activity once for this employee — a no-op when already run today or when the employee id is not set.</summary>
    public async Task RestoreTodayAsync(long employeeId, CancellationToken ct = default)
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        // A non-positive id means no employee is known yet; returning before the marker is set
        // keeps the day eligible once an id arrives.
        if (_restoredFor == today || employeeId <= 0)
        {
            return;
        }

        try
        {
            var sessions = await _apiClient.GetActivityAsync(employeeId, today, ct);
            var restored = await MergeAsync(employeeId, today, sessions, ct);

            // Set only after the merge saved, so a failed download or save leaves today open for
            // the next cycle.
            _restoredFor = today; // only a completed day is skipped hereafter
            if (restored > 0)
            {
                _logger.LogInformation("Restored {Count} activity row(s) for {Date} from the server", restored, today);
            }
        }
        catch (Exception ex)
        {
            // Transport/auth failures leave the marker unset so the next cycle retries.
            _logger.LogWarning(ex, "Restoring today's activity from the server skipped — will retry next sync");
        }
    }

    /// <summary>
    /// Merges downloaded sessions into the local table without duplicating: a
    /// session is added only when no local row has the same ref id and event
    /// type, and none of them overlaps its range. After the restored rows an
    /// idle gap may be added. Returns the number of rows added.
    /// </summary>
    private async Task<int> MergeAsync(
        long employeeId,
        DateOnly today,
        List<UserActivityDownloadDto> sessions,
        CancellationToken ct)
    {
        await using var context = await _dbFactory.CreateDbContextAsync(ct);

        // Today's bounds use local time, the same clock as DateTime.Today, so the candidate set
        // matches the calendar day being restored.
        var dayStart = today.ToDateTime(TimeOnly.MinValue);
        var dayEnd = dayStart.AddDays(1);

        // Today's tracked rows are the duplicate and overlap candidates.
        var local = await context.UserActivity
            .Where(u => u.EmployeeId == employeeId
                        && u.StartTs >= dayStart
                        && u.StartTs < dayEnd
                        && (u.EventType == EventType.Active
                            || u.EventType == EventType.Application
                            || u.EventType == EventType.Idle))
            .ToListAsync(ct);

        var restored = new List<UserActivity>();
        foreach (var session in sessions)
        {
            var eventType = (EventType)session.EventType;

            // Only completed sessions with a positive length of the three tracked kinds are
            // restored; open or zero-length sessions would overlap everything after them.
            if (eventType is not (EventType.Active or EventType.Application or EventType.Idle)
                || session.EndTs is null
                || session.EndTs <= session.StartTs)
            {
                continue;
            }

            // Matching by ref id and type catches a session already restored; the overlap test
            // also rejects one whose local copy has a different id.
            if (local.Any(u => u.RefId == session.RefId && u.EventType == eventType)
                || local.Any(u => Overlaps(u, session.StartTs, session.EndTs.Value)))
            {
                continue;
            }

            var row = NewRow(employeeId, today, eventType, session.StartTs, session.EndTs.Value, session.RefId);
            // A non-positive server duration falls back to the span length computed in NewRow.
            row.EventSeconds = session.EventSeconds > 0 ? session.EventSeconds : row.EventSeconds;
            row.ReasonId = session.ReasonType.GetValueOrDefault();
            row.Reason = session.Reason;

            context.UserActivity.Add(row);
            // Adding each accepted row to the candidates keeps later sessions from overlapping
            // ones restored earlier in this same batch.
            local.Add(row);
            restored.Add(row);
        }

        var added = restored.Count;
        if (added > 0 && await AddGapAfterLastRestoredAsync(context, employeeId, today, local, restored, ct))
        {
            added++;
        }

        // All restored rows and any gap row are saved in one call, so a failure adds none of them.
        await context.SaveChangesAsync(ct);

        return added;
    }

    /// <summary>
    /// When the gap between the last restored row and the next local row is
    /// longer than the configured idle timeout (300 seconds when none is set)
    /// and no row overlaps it, an idle row is added to fill it.
    /// </summary>
    private static async Task<bool> AddGapAfterLastRestoredAsync(
        DatabaseContext context,
        long employeeId,
        DateOnly today,
        List<UserActivity> allRows,
        List<UserActivity> restored,
        CancellationToken ct)
    {
        // Restored is never empty here because the caller checks the count first.
        var last = restored.OrderByDescending(r => r.EndTs).First();
        var gapStart = (DateTime)last.EndTs!;
        // Only a local row after the last restored one bounds the gap; with none, the gap would
        // run into untracked time and is not filled.
        var next = allRows
            .Where(r => r.StartTs >= gapStart && !restored.Contains(r))
            .OrderBy(r => r.StartTs)
            .FirstOrDefault();
        if (next is null)
        {
            return false; // nothing follows the last restored row
        }

        var seconds = await context.UserConfig
            .Where(c => c.EmployeeId == employeeId)
            .Select(c => c.IdleTimeoutInterval)
            .FirstOrDefaultAsync(ct);
        // E.g. a configured 0 or a missing config row gives 300 s, so only a gap longer than five
        // minutes becomes idle.
        var idleTimeout = TimeSpan.FromSeconds(seconds > 0 ? seconds : 300);

        var gapEnd = next.StartTs;
        if (gapEnd - gapStart <= idleTimeout || allRows.Any(r => Overlaps(r, gapStart, gapEnd)))
        {
            return false;
        }

        // The ref id is the gap start in Unix milliseconds, derived the same way each time for
        // that start.
        var gap = NewRow(employeeId, today, EventType.Idle, gapStart, gapEnd, new DateTimeOffset(gapStart).ToUnixTimeMilliseconds());
        // Marked Pushed, unlike restored rows left as Synced by NewRow.
        gap.StatusType = StatusType.Pushed;
        context.UserActivity.Add(gap);

        return true;
    }

    private static UserActivity NewRow(
        long employeeId,
        DateOnly today,
        EventType eventType,
        DateTime start,
        DateTime end,
        long refId)
    {
        var row = new UserActivity
        {
            EmployeeId = employeeId,
            RefId = refId,
            EventType = eventType,
            EventStatusType = EventStatusType.Completed,
            StartTs = start,
            EndTs = end,
            EventSeconds = (end - start).TotalSeconds,
            ActivityDate = today,
        };
        row.PopulateMetaData("System", StatusType.Synced);
        return row;
    }

    private static bool Overlaps(UserActivity row, DateTime start, DateTime end)
    {
        // A row without an end is treated as still running until now, so it overlaps anything that
        // starts before the current time.
        var rowEnd = row.EndTs ?? DateTime.Now;

        // Strict comparisons let ranges that only touch at an endpoint sit side by side.
        return row.StartTs < end && start < rowEnd;
    }
}
