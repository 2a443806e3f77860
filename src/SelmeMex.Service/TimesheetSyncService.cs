using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using SelmeMex.Common.Enums;
using SelmeMex.Common.Sync;
using SelmeMex.Contracts;
using SelmeMex.Data;
using SelmeMex.Data.Extensions;
using SelmeMex.Domain.CoreEntities;
using SelmeMex.Domain.Entities;

namespace SelmeMex.Service;

/// <summary>
/// Pushes locally-saved timesheet entries to the server and pulls the server's days back.
///
/// <para>The local database stays the working copy: entries are stamped <c>SyncedTs</c> when a push or
/// pull succeeds; <c>null</c> means pending. A push the server rejects stamps <c>SyncError</c> instead, so
/// the row is not retried. Anything that carries neither a <c>SyncedTs</c> nor a <c>SyncError</c> is
/// pushed on the next sync.</para>
///
/// <para>Server is authoritative on pull: for each date, local rows that carry a <c>SyncedTs</c> but that
/// the server no longer returns are removed locally, and the rest are updated in place.</para>
///
/// <para>Description is canonical trimmed-or-null (empty and a lone "-" both map to null);
/// <c>SameContent</c> compares descriptions with the same normalisation as Reconcile.</para>
/// </summary>
public sealed class TimesheetSyncService
{
    private const int PullWindowDays = 7;

    private readonly IDbContextFactory<DatabaseContext> _dbFactory;
    private readonly ITimesheetClient _apiClient;
    private readonly ILogger<TimesheetSyncService> _logger;

    /// <summary>
    /// Default project cache for GetDefaultProjectIdAsync.
    /// </summary>
    private long? _defaultProjectId;

    // SaveAsync, PullDateAsync and SyncAsync can be in flight at the same time (sync tick + page save).
    // Holding this gate serialises them; each creates its own DatabaseContext inside the gate, so every
    // operation works against the result of the previous one.
    private readonly SemaphoreSlim _gate = new(1, 1);

    public TimesheetSyncService(
        IDbContextFactory<DatabaseContext> dbFactory,
        ITimesheetClient apiClient,
        ILogger<TimesheetSyncService> logger)
    {
        _dbFactory = dbFactory;
        _apiClient = apiClient;
        _logger = logger;
    }

    /// <summary>
    /// Apply the changes to the local database, then push every touched date to the server.
    /// A change with <c>LocalId == 0</c> inserts a fresh entry; any other change updates the local row
    /// with that id (and is skipped when that row no longer exists).
    ///
    /// The result carries the worst status seen across the pushed dates; while every date is Synced it
    /// carries the pending info the server last reported.
    /// </summary>
    public async Task<TimesheetSaveResult> SaveAsync(
        long employeeId,
        IReadOnlyList<TimesheetChange> changes,
        CancellationToken ct = default)
    {
        // An empty batch returns Synced without taking the gate or contacting the server.
        if (changes.Count is 0)
            return new TimesheetSaveResult(TimesheetSaveStatus.Synced);

        await _gate.WaitAsync(ct);
        try
        {
            // Each call makes its own context inside the gate, so it sees everything the previous
            // operation saved.
            await using var context = await _dbFactory.CreateDbContextAsync(ct);

            var pushed = new List<TimesheetEntry>();

            foreach (var change in changes)
            {
                TimesheetEntry? local;

                if (change.LocalId == 0)
                {
                    local = new TimesheetEntry
                    {
                        EmployeeId = employeeId,
                        EntryDate = change.EntryDate,
                    };

                    context.TimesheetEntry.Add(local);
                }
                else
                {
                    local = await context.TimesheetEntry.FindAsync([change.LocalId], ct);
                }

                // FindAsync returns null when the row no longer exists, for example after a pull
                // removed it; that change is dropped.
                if (local is null)
                    continue;

                local.ProjectId = change.ProjectId;
                local.TaskTypeId = change.TaskTypeId;
                local.Hours = change.Hours;
                local.Description = change.Description;
                local.IsLeave = change.IsLeave;
                // Clear the cooldown marker so the next sync tick (and the push below) sees this
                // edit as pending instead of skipping it as recently failed.
                local.SyncedTs = null;
                local.SyncError = null;
                local.PopulateMetaData("System", StatusType.Active);

                pushed.Add(local);
            }

            // Saved before pushing so new entries get local ids and the edits survive even when
            // the push fails.
            await context.SaveChangesAsync(ct);

            var result = new TimesheetSaveResult(TimesheetSaveStatus.Synced);

            foreach (var group in pushed.GroupBy(e => e.EntryDate))
            {
                var dateResult = await PushAsync(context, employeeId, group.Key, group.ToList(), ct);

                // Relies on the declaration order of TimesheetSaveStatus: a status that compares
                // greater than the current one replaces the whole result, including its message,
                // so the worst date's outcome wins.
                if (dateResult.Status > result.Status)
                    result = dateResult;
                else if (result.Status == TimesheetSaveStatus.Synced && dateResult.Pending is not null)
                    result = result with { Pending = dateResult.Pending };
            }

            return result;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>Pull a single date's rows from the server into the database and remove rows the server no longer returns.</summary>
    public async Task<bool> PullDateAsync(long employeeId, DateOnly date, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            await using var context = await _dbFactory.CreateDbContextAsync(ct);
            return await PullAndReconcileAsync(context, employeeId, date, ct);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// The next date that still has hours to do, as reported by the server, plus whether the
    /// timesheet can be closed; null when the server can't be reached within 5 seconds.
    /// </summary>
    public async Task<TimesheetPending?> GetPendingAsync(long employeeId, CancellationToken ct = default)
    {
        try
        {
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeout.CancelAfter(TimeSpan.FromSeconds(5));

            var pending = await _apiClient.GetPendingAsync(employeeId, timeout.Token);
            // The server's date-time is reduced to its date; any time part is dropped.
            DateOnly? date = pending.NextUnfilledDate is { } d ? DateOnly.FromDateTime(d) : null;

            return new TimesheetPending(date, pending.IsCloseEnable);
        }
        catch (Exception ex) when (!ct.IsCancellationRequested)
        {
            _logger.LogInformation(ex, "Couldn't get the next unfilled timesheet date from the server");
            return null;
        }
    }

    /// <summary>
    /// Sync pass:
    /// PUSH only rows the server hasn't acknowledged (<c>SyncedTs == null &amp;&amp; SyncError == null</c>),
    /// grouped by date, then PULL the recent window. Stops as soon as the server is unreachable.
    /// </summary>
    public async Task SyncAsync(long employeeId, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            await using var context = await _dbFactory.CreateDbContextAsync(ct);

            var pendingRows = await context.TimesheetEntry
                .Where(t => t.EmployeeId == employeeId && t.SyncedTs == null && t.SyncError == null)
                .ToListAsync(ct);

            // Always pull today and the days before it, so entries added elsewhere land locally.
            var datesToPull = new HashSet<DateOnly>();
            var today = DateOnly.FromDateTime(DateTime.Today);

            // i runs 0 to 6: today and the six days before it.
            for (var i = 0; i < PullWindowDays; i++)
                datesToPull.Add(today.AddDays(-i));

            foreach (var group in pendingRows.GroupBy(e => e.EntryDate))
            {
                var dateResult = await PushAsync(context, employeeId, group.Key, group.ToList(), ct);

                // Only SavedOffline stops the pass. A Rejected date has its rows marked with
                // SyncError, so moving on to the next date is harmless.
                if (dateResult.Status == TimesheetSaveStatus.SavedOffline)
                    return;

                // A date reached here was pushed and not SavedOffline. On Synced it was already pulled
                // back inside PushAsync; on Rejected it is not pulled in this pass.
                datesToPull.Remove(group.Key);
            }

            foreach (var date in datesToPull)
            {
                var ok = await PullAndReconcileAsync(context, employeeId, date, ct);

                // A failed pull ends the pass; the remaining dates are tried on the next sync.
                if (!ok)
                    return;
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Timesheet sync skipped");
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<TimesheetSaveResult> PushAsync(
        DatabaseContext context,
        long employeeId,
        DateOnly date,
        List<TimesheetEntry> rows,
        CancellationToken ct)
    {
        TimesheetPending? pending = null;

        try
        {
            // Leave rows and rows with ProjectId 0 both need the default project, fetched only
            // when at least one such row is in the batch.
            var hasMissingProject = rows.Any(r => r.IsLeave || r.ProjectId == 0);
            // 0 when no row needs it; in that case every row's own ProjectId is above 0 and the
            // default is never used.
            var defaultProjectId = hasMissingProject ? await GetDefaultProjectIdAsync(employeeId, ct) : 0;

            var dtos = rows.Select(r => new TimesheetUploadDto
            {
                // A row the server has already seen keeps its real Id so the server updates it in place
                // instead of inserting a duplicate; 0 marks an entry created locally until it syncs.
                Id = r.ServerId ?? 0,

                EntryDate = r.EntryDate.ToDateTime(TimeOnly.MinValue),
                // The server round-trips hours as whole minutes.
                Hours = Math.Round(r.Hours * 60),
                Description = r.Description ?? string.Empty,
                ProjectId = r.ProjectId > 0 ? r.ProjectId : defaultProjectId,
                TaskTypeId = r.TaskTypeId,
                EmployeeId = employeeId,
                IsLeave = r.IsLeave,
            }).ToList();

            var save = await _apiClient.SaveAsync(dtos, ct);

            if (save is not null)
            {
                DateOnly? nextDate = save.NextUnfilledDate is { } d ? DateOnly.FromDateTime(d) : null;
                pending = new TimesheetPending(nextDate, save.IsCloseEnable);
            }
        }
        catch (TimesheetRejectedException ex)
        {
            // The server looked at the request and said no — mark the rows as failed so the next
            // sync attempt doesn't immediately retry and log the same doomed 400 again.
            foreach (var row in rows)
                row.SyncError = Truncate(ex.Message, 500);

            // Persist the SyncError marker now; the method returns before the later save.
            await context.SaveChangesAsync(ct);

            _logger.LogWarning("Server rejected {Count} timesheet row(s) for {Date}: {Reason}",
                rows.Count, date, ex.Message);

            return new TimesheetSaveResult(TimesheetSaveStatus.Rejected, ex.Message);
        }
        catch (Exception ex)
        {
            // Unreachable / timeout / transport: leave rows pending so the next sync tick retries.
            _logger.LogWarning(ex, "Timesheet push for {Date} deferred — server unreachable or request failed", date);

            return new TimesheetSaveResult(TimesheetSaveStatus.SavedOffline);
        }

        // Stamped before the pull-back so Reconcile treats these rows as synced and updates them
        // from the server instead of skipping them as pending edits.
        var pushTs = DateTime.Now;

        foreach (var row in rows)
            row.SyncedTs = pushTs;

        // Pull the day back once, after the push, so we capture server-assigned row ids.
        // A pull failure leaves those rows with ServerId = null.
        List<TimesheetServerDto>? serverRows = null;

        try
        {
            serverRows = await _apiClient.GetByDateAsync(employeeId, date, ct);
        }
        catch (Exception ex)
        {
            // A failed pull-back still counts as a successful push: rows keep their SyncedTs and
            // the result is Synced.
            _logger.LogWarning(ex, "Timesheet pull-back for {Date} failed after a successful push", date);
        }

        if (serverRows is not null)
        {
            // Read from the database. SaveAsync has already saved its rows, and rows passed in by
            // SyncAsync come from an earlier query, so the ids are current.
            var knownServerIds = await context.TimesheetEntry
                .Where(t => t.EmployeeId == employeeId && t.EntryDate == date && t.ServerId != null)
                .Select(t => t.ServerId!.Value)
                .ToListAsync(ct);
            // Must run before Reconcile. Reconcile removes synced rows whose ServerId is null, so
            // a freshly pushed row that gets no match here is removed and replaced by the server's
            // copy.
            MatchInsertedRows(rows, serverRows, knownServerIds);

            await Reconcile(context, employeeId, date, serverRows, ct);
        }

        await context.SaveChangesAsync(ct);


        _logger.LogInformation("Synced {Count} timesheet row(s) for {Date}", rows.Count, date);

        return new TimesheetSaveResult(TimesheetSaveStatus.Synced, null, pending);
    }

    // Stamp server ids onto pushed rows that the server just inserted, matching by content. Server ids
    // already held by local rows for that date are never claimed, and each server row is claimed once.
    private static void MatchInsertedRows(List<TimesheetEntry> pushed, List<TimesheetServerDto> serverRows, List<long> knownServerIds)
    {
        // Seeded with ids already held locally, so two entries with identical content can't both
        // claim the same server row, and an existing row's server id is never given to a new one.
        var claimed = new HashSet<long>(knownServerIds);

        // Rows that already hold a ServerId were updates and need no matching.
        foreach (var row in pushed.Where(r => r.ServerId is null))
        {
            var match = serverRows.FirstOrDefault(s =>
                !claimed.Contains(s.Id) && SameContent(row, s));

            if (match is not null)
            {
                row.ServerId = match.Id;
                claimed.Add(match.Id);
            }
        }
    }

    private async Task<bool> PullAndReconcileAsync(
        DatabaseContext context,
        long employeeId,
        DateOnly date,
        CancellationToken ct)
    {
        List<TimesheetServerDto> serverRows;

        try
        {
            serverRows = await _apiClient.GetByDateAsync(employeeId, date, ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Timesheet pull for {Date} skipped — server unreachable or request failed", date);
            return false;
        }

        await Reconcile(context, employeeId, date, serverRows, ct);

        await context.SaveChangesAsync(ct);
        return true;
    }

    /// <summary>
    /// Bring one date's local rows into agreement with the server's list for that date: synced local
    /// rows the server no longer returns are removed, synced local rows matching a server id are
    /// updated in place, and server rows with no local match are inserted.
    /// </summary>
    private static async Task Reconcile(DatabaseContext context, long employeeId, DateOnly date, List<TimesheetServerDto> serverRows, CancellationToken ct)
    {
        // Unsynced rows are loaded too, so they can be skipped below rather than overwritten.
        var local = await context.TimesheetEntry
            .Where(t => t.EmployeeId == employeeId && t.EntryDate == date)
            .ToListAsync(ct);

        var serverIds = serverRows.Select(s => s.Id).ToHashSet();

        // Rows the server no longer returns were removed on the server (or merged away) — typically after
        // being cleared in a browser or on the desktop. Locally-added rows that were never synced
        // (SyncedTs == null) stay put so a pull can't discard offline edits before they're pushed.
        foreach (var stale in local.Where(l => l.SyncedTs is not null && (l.ServerId is null || !serverIds.Contains(l.ServerId.Value))))
            context.TimesheetEntry.Remove(stale);

        // One timestamp for every row touched by this pull.
        var pullTs = DateTime.Now;

        foreach (var server in serverRows)
        {
            // Local rows are matched to server rows only by ServerId; a server row with no local
            // match is inserted as new.
            var localRow = local.FirstOrDefault(l => l.ServerId == server.Id);

            if (localRow is null)
            {
                localRow = new TimesheetEntry
                {
                    EmployeeId = employeeId,
                    EntryDate = date,
                    ServerId = server.Id,
                };

                context.TimesheetEntry.Add(localRow);
            }
            else if (localRow.SyncedTs is null)
            {
                // Edited locally but not yet synced — don't let a pull revert the pending edit.
                continue;
            }

            // Leave rows are held locally with ProjectId 0; PushAsync swaps in the default project
            // when they go back up.
            localRow.ProjectId = server.IsLeave ? 0 : server.ProjectId;
            localRow.TaskTypeId = server.TaskTypeId;
            // Server minutes to hours at two decimals: 90 becomes 1.5, 100 becomes 1.67.
            // SameContent compares in whole minutes, so the rounding doesn't break matching (1.67
            // × 60 rounds to 100).
            localRow.Hours = Math.Round(server.Hours / 60.0, 2);
            localRow.Description = NormalizeDescription(server.Description);
            localRow.IsLeave = server.IsLeave;
            localRow.SyncedTs = pullTs;
            localRow.SyncError = null;
            localRow.PopulateMetaData("System", StatusType.Active);
        }
    }

    // Compare hours as whole minutes (the server holds minutes), so a local row matches its server copy
    // regardless of the fractional-hours value it held. Descriptions are compared in canonical form.
    private static bool SameContent(TimesheetEntry local, TimesheetServerDto server) =>
        local.TaskTypeId == server.TaskTypeId
        && local.IsLeave == server.IsLeave
        && (local.IsLeave || local.ProjectId == server.ProjectId)
        && Math.Abs(Math.Round(local.Hours * 60.0) - Math.Round(server.Hours)) < 1.0
        && NormalizeDescription(local.Description) == NormalizeDescription(server.Description);

    /// <summary>Canonical form for the "no real note" marker: null for null / empty / whitespace-only / a
    /// lone "-", trimmed otherwise. Reconcile's UPDATE and INSERT branches both go through this.</summary>
    private static string? NormalizeDescription(string? description)
    {
        var trimmed = description?.Trim();
        return string.IsNullOrEmpty(trimmed) || trimmed == "-" ? null : trimmed;
    }

    private async Task<long> GetDefaultProjectIdAsync(long employeeId, CancellationToken ct)
    {
        // Fetched from the server once per service instance and reused on every later push.
        if (_defaultProjectId is { } cached)
            return cached;

        var id = await _apiClient.GetDefaultProjectIdAsync(employeeId, ct);
        _defaultProjectId = id;

        return id;
    }

    /// <summary>
    /// Plain substring cut at maxLength characters; shorter strings are returned unchanged.
    /// </summary>
    private static string Truncate(string value, int maxLength) =>
        value.Length > maxLength ? value[..maxLength] : value;
}
