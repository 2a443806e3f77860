using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SelmeMex.Common.Enums;
using SelmeMex.Common.Sync;
using SelmeMex.Data;
using SelmeMex.Data.Extensions;
using SelmeMex.Domain.CoreEntities;
using SelmeMex.Domain.Entities;

namespace SelmeMex.Service;

/// <summary>
/// Downloads the master data (projects, task types, reasons, announcements) and the employee's
/// profile into the local database, then syncs timesheets and restores today's activity.
/// Runs on demand (Sync Now, sign-in) and every UserConfig.DataSyncInterval seconds while the host runs.
/// A run never throws, and a run asked for while another is in flight is skipped.
/// </summary>
public sealed class MasterSyncService : BackgroundService
{
    private const int DefaultSyncIntervalSeconds = 300;

    private readonly IDbContextFactory<DatabaseContext> _dbFactory;
    private readonly MasterSyncApiClient _apiClient;
    private readonly TimesheetSyncService _timesheetSync;
    private readonly ActivityRestoreService _activityRestore;
    private readonly CurrentUserContext _currentUser;
    private readonly ILogger<MasterSyncService> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);

    public MasterSyncService(
        IDbContextFactory<DatabaseContext> dbFactory,
        MasterSyncApiClient apiClient,
        TimesheetSyncService timesheetSync,
        ActivityRestoreService activityRestore,
        CurrentUserContext currentUser,
        ILogger<MasterSyncService> logger)
    {
        _dbFactory = dbFactory;
        _apiClient = apiClient;
        _timesheetSync = timesheetSync;
        _activityRestore = activityRestore;
        _currentUser = currentUser;
        _logger = logger;
    }

    /// <summary>Raised after every run that reached the end, so open pages can reload.</summary>
    public event Action? SyncCompleted;

    public async Task SyncNowAsync()
    {
        // A zero timeout returns false at once while another run holds the gate, so a timer run
        // and a Sync Now that overlap are skipped, not queued.
        if (!await _gate.WaitAsync(0))
        {
            return;
        }

        try
        {
            // Not tied to the host's stopping token, so a run that has started goes on to finish
            // or fail even while the host shuts down.
            await SyncAsync(CancellationToken.None);
            // Raised only when SyncAsync returns without throwing, which includes the early return
            // when no employee is signed in.
            SyncCompleted?.Invoke();
        }
        catch (Exception ex)
        {
            // Every failure is swallowed here so the timer loop in ExecuteAsync keeps going; the
            // next attempt is the next cycle.
            _logger.LogWarning(ex, "Master sync failed - will retry next cycle");
        }
        finally
        {
            _gate.Release();
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            // The wait comes first, so the first timed run is one interval after start. The
            // interval is read again every cycle, so a changed DataSyncInterval takes effect at
            // the next wait. Cancelling stoppingToken ends the delay with
            // OperationCanceledException.
            await Task.Delay(TimeSpan.FromSeconds(await GetIntervalSecondsAsync(stoppingToken)), stoppingToken);
            await SyncNowAsync();
        }
    }

    private async Task<int> GetIntervalSecondsAsync(CancellationToken ct)
    {
        await using var context = await _dbFactory.CreateDbContextAsync(ct);
        var interval = await context.UserConfig.Select(c => c.DataSyncInterval).FirstOrDefaultAsync(ct);
        // No config row gives 0 from FirstOrDefault; that and any negative value fall back to 300
        // seconds.
        return interval > 0 ? interval : DefaultSyncIntervalSeconds;
    }

    private async Task SyncAsync(CancellationToken ct)
    {
        var employeeId = _currentUser.EmployeeId;
        // With no signed-in employee there is nothing to fetch.
        if (employeeId <= 0)
        {
            return;
        }

        // All five downloads finish before the database is opened, so a failed call leaves this
        // run's local data untouched.
        var projects = await _apiClient.GetProjectsAsync(employeeId, ct);
        var taskTypes = await _apiClient.GetTaskTypesAsync(ct);
        var reasons = await _apiClient.GetReasonsAsync(ct);
        var announcements = await _apiClient.GetAnnouncementsAsync(ct);
        var profile = await _apiClient.GetProfileAsync(employeeId, ct);

        // One context and one SaveChangesAsync, so the four master tables and the profile are
        // saved together.
        await using (var context = await _dbFactory.CreateDbContextAsync(ct))
        {
            await UpsertAsync(context.Project, projects, p => p.Id, (e, p) =>
            {
                e.Code = p.Code;
                e.Name = p.Name;
                e.IsActive = p.IsActive;
            }, ct);
            await UpsertAsync(context.TaskTypeMaster, taskTypes, t => t.Id, (e, t) =>
            {
                e.Name = t.Name;
                e.IsActive = t.IsActive;
                e.IsLeave = t.IsLeave;
            }, ct);
            await UpsertAsync(context.Reason, reasons, r => r.Id, (e, r) =>
            {
                e.Name = r.Name;
                e.Description = r.Description;
                // The server's number is cast straight to the local enum, so both sides must use
                // the same values.
                e.IdleType = (IdleType)r.IdleType;
            }, ct);
            await UpsertAsync(context.Announcement, announcements, a => a.Id, (e, a) =>
            {
                e.AnnouncementTs = a.AnnouncementTs;
                e.Title = a.Title;
                e.ShortDescription = a.ShortDescription;
                e.LongDescription = a.LongDescription;
            }, ct);

            var user = await context.UserInfo.FirstOrDefaultAsync(u => u.EmployeeId == employeeId, ct);
            if (user is not null)
            {
                // Without a profile the stored name and email stay, but LastSync still moves
                // forward.
                if (profile is not null)
                {
                    user.EmployeeCode = profile.EmployeeCode;
                    user.FirstName = profile.FirstName;
                    user.LastName = profile.LastName;
                    user.Email = profile.Email;
                }

                user.LastSync = DateTime.Now;
                user.PopulateMetaData("System");
            }

            await context.SaveChangesAsync(ct);
        }

        // These run only after the masters are saved, and any failure in them is caught and logged
        // by SyncNowAsync like the rest.
        await _timesheetSync.SyncAsync(employeeId, ct);
        await _activityRestore.RestoreTodayAsync(employeeId, ct);
    }

    /// <summary>Inserts or updates each server row under its server id; rows the server no longer sends stay.</summary>
    private static async Task UpsertAsync<TEntity, TDto>(
        DbSet<TEntity> set,
        IEnumerable<TDto> rows,
        Func<TDto, long> idOf,
        Action<TEntity, TDto> copy,
        CancellationToken ct)
        where TEntity : BaseEntity, new()
    {
        // The whole table is read once into a dictionary keyed by local Id, which is the server
        // id, so there is one query per table whatever the row count.
        var existing = await set.ToDictionaryAsync(e => e.Id, ct);
        foreach (var row in rows)
        {
            if (!existing.TryGetValue(idOf(row), out var entity))
            {
                entity = new TEntity { Id = idOf(row) };
                // New rows get creation metadata and existing rows get update metadata; the copy
                // below runs in both cases.
                entity.PopulateCreationMetaData("System");
                set.Add(entity);
            }
            else
            {
                entity.PopulateMetaData("System");
            }

            // Runs after Add, so the values copied onto a new tracked entity are still saved.
            copy(entity, row);
        }
    }
}
