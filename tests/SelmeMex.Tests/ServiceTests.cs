/*
 * Integration tests that register the background sync services through the same extension the app
 * uses and point them at StandInServer's address, or at a port with no listener. Each test builds
 * its own TestDatabase and service provider, while the server process is shared across the class
 * through the fixture. The timesheet tests cover three save outcomes: synced, rejected by the
 * server, and kept offline and then sent by a later SyncAsync. Further tests cover a full master
 * sync, restoring today's activity sessions without overlap, hub pushes raising NotifyHubClient's
 * events, and the battery reminder firing only once.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using SelmeMex.Common.Enums;
using SelmeMex.Common.Models;
using SelmeMex.Common.Notify;
using SelmeMex.Common.Sync;
using SelmeMex.Contracts;
using SelmeMex.Data.Bootstrap;
using SelmeMex.Domain.Entities;
using SelmeMex.Helper.Platform;
using SelmeMex.Service;

namespace SelmeMex.Tests;

/// <summary>The sync services as AddTimeTrackerBackgroundServices joins them, against the stand-in.</summary>
public sealed class ServiceTests(StandInServer server) : IClassFixture<StandInServer>
{
    /// <summary>
    /// Used for every save, sync and lookup in this class; the provisioning tests show the server
    /// resolving code 0011 to this same id.
    /// </summary>
    private const long EmployeeId = 33;
    /// <summary>
    /// Read from the local clock once, when the type is initialized; entries are saved and looked
    /// up under this date.
    /// </summary>
    private static readonly DateOnly Today = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>The services the way AppHost registers them, on a test database; optionally another timesheet client.</summary>
    private static ServiceProvider Services(TestDatabase db, string apiUrl, ITimesheetClient? timesheetClient = null)
    {
        // The database factory and both API clients are registered as concrete singletons before
        // the extension adds the sync services, so those services reach the URL passed in.
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton(db.Factory);
        services.AddSingleton(new TimesheetApiClient(apiUrl));
        services.AddSingleton(new MasterSyncApiClient(apiUrl));
        services.AddTimeTrackerBackgroundServices();
        // Added after the extension, so if the extension also registers ITimesheetClient, this
        // later registration is the one a single-instance resolve returns.
        if (timesheetClient is not null) services.AddSingleton(timesheetClient);
        // Callers dispose the provider with await using, which disposes the singletons it created.
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// Builds a change for today with the given project, hours and description; the other
    /// positional values stay fixed for every test.
    /// </summary>
    private static TimesheetChange NewEntry(long projectId, double hours, string description) =>
        new(0, Today, projectId, 1, hours, description, false);

    [Fact]
    public async Task Save_ReachesTheServer_AndKeepsTheServerIdOnTheLocalRow()
    {
        using var db = new TestDatabase();
        await using var services = Services(db, server.BaseUrl);

        // One SaveAsync call takes the employee and a list of changes and reports a single status
        // for the batch.
        var result = await services.GetRequiredService<TimesheetSyncService>()
            .SaveAsync(EmployeeId, [NewEntry(2, 1.5, "Saved online")]);

        Assert.Equal(TimesheetSaveStatus.Synced, result.Status);
        // Read back through a separate client, so the check sees what the server stored rather
        // than anything the service kept.
        var onServer = Assert.Single(await new TimesheetApiClient(server.BaseUrl).GetByDateAsync(EmployeeId, Today),
            s => s.Description == "Saved online");
        // The 1.5 passed to NewEntry comes back from the server as 90, which is 1.5 × 60.
        Assert.Equal(90, onServer.Hours);
        await using var context = db.Open();
        var local = await context.TimesheetEntry.SingleAsync(t => t.Description == "Saved online");
        // The local row must carry the id the server assigned; a set SyncedTs with no SyncError
        // marks it as sent.
        Assert.Equal(onServer.Id, local.ServerId);
        Assert.NotNull(local.SyncedTs);
        Assert.Null(local.SyncError);
    }

    [Fact]
    public async Task RejectedSave_KeepsTheServersReason_AndIsNotSentAgain()
    {
        using var db = new TestDatabase();
        // Wraps the real client so the test can count how many SaveAsync calls reach the server.
        var client = new CountingTimesheetClient(new TimesheetApiClient(server.BaseUrl));
        await using var services = Services(db, server.BaseUrl, client);
        var sync = services.GetRequiredService<TimesheetSyncService>();

        // Project 999 is refused by the server, and the server's reply text is expected to appear
        // in the result's message.
        var result = await sync.SaveAsync(EmployeeId, [NewEntry(999, 2, "Unknown project")]);

        Assert.Equal(TimesheetSaveStatus.Rejected, result.Status);
        Assert.Contains("unknown project 999", result.Message);
        // A sync after the rejection must not send the row again, so the count stays at the one
        // call made by SaveAsync.
        await sync.SyncAsync(EmployeeId);
        Assert.Equal(1, client.Saves);
        await using var context = db.Open();
        var local = await context.TimesheetEntry.SingleAsync(t => t.Description == "Unknown project");
        // The rejected row stays local with the server's reason in SyncError, and neither ServerId
        // nor SyncedTs is set.
        Assert.Contains("unknown project 999", local.SyncError);
        Assert.Null(local.ServerId);
        Assert.Null(local.SyncedTs);
    }

    [Fact]
    public async Task SaveWhileTheServerIsUnreachable_IsKeptOffline_AndTheNextSyncSendsIt()
    {
        using var db = new TestDatabase();
        // ClosedPort returns a port with no listener, so the save's request fails to connect and
        // the provider is disposed before going online.
        await using (var offline = Services(db, $"http://127.0.0.1:{ClosedPort()}/"))
        {
            var result = await offline.GetRequiredService<TimesheetSyncService>()
                .SaveAsync(EmployeeId, [NewEntry(3, 1, "Saved offline")]);
            // The save still succeeds locally and reports SavedOffline instead of throwing.
            Assert.Equal(TimesheetSaveStatus.SavedOffline, result.Status);
        }

        await using (var context = db.Open())
        {
            // Unlike the rejected row, this pending row has no SyncError, and the later sync is
            // expected to send it.
            var pending = await context.TimesheetEntry.SingleAsync();
            Assert.Null(pending.SyncedTs);
            Assert.Null(pending.SyncError);
        }

        // A new provider on the same database file but with the live server URL; its SyncAsync
        // finds the pending row.
        await using var online = Services(db, server.BaseUrl);
        await online.GetRequiredService<TimesheetSyncService>().SyncAsync(EmployeeId);

        var onServer = Assert.Single(await new TimesheetApiClient(server.BaseUrl).GetByDateAsync(EmployeeId, Today),
            s => s.Description == "Saved offline");
        await using var after = db.Open();
        Assert.Equal(onServer.Id, (await after.TimesheetEntry.SingleAsync(t => t.Description == "Saved offline")).ServerId);
    }

    [Fact]
    public async Task SyncNow_FillsMasterDataAndProfile_StampsLastSync_AndRaisesSyncCompleted()
    {
        using var db = new TestDatabase();
        // A profile is imported for the employee first, so the master sync has a user row to fill.
        await using (var context = db.Open()) await BootstrapService.ImportAsync(context, EmployeeId);
        // Captured before the sync so the test can check that LastSync was stamped during this
        // run.
        var before = DateTime.Now;
        await using var services = Services(db, server.BaseUrl);
        // The employee reaches MasterSyncService through CurrentUserContext rather than as an
        // argument, so it is set before SyncNowAsync.
        services.GetRequiredService<CurrentUserContext>().EmployeeId = EmployeeId;
        var masterSync = services.GetRequiredService<MasterSyncService>();
        var completed = 0;
        // Counts raises of the event so the test can check it fires exactly once.
        masterSync.SyncCompleted += () => completed++;

        await masterSync.SyncNowAsync();

        // One SyncNowAsync call raises SyncCompleted once.
        Assert.Equal(1, completed);
        await using var after = db.Open();
        // These counts and ids are the ones the server's seeded data yields after a single sync.
        Assert.Equal(4, await after.Project.CountAsync());
        Assert.Equal(9, await after.TaskTypeMaster.CountAsync());
        Assert.Equal(new long[] { 16, 21, 22 }, await after.TaskTypeMaster.Where(t => t.IsLeave).Select(t => t.Id).OrderBy(i => i).ToListAsync());
        Assert.Equal(9, await after.Reason.CountAsync());
        Assert.Equal(3, await after.Announcement.CountAsync());
        var user = await after.UserInfo.SingleAsync();
        // The profile fields come from the server's answer for this employee.
        Assert.Equal(("0011", "Priya", "Raman"), (user.EmployeeCode, user.FirstName, user.LastName));
        Assert.True(user.LastSync >= before);
        // The timesheet sync ran too: the server's recent days are local now.
        Assert.True(await after.TimesheetEntry.AnyAsync(t => t.EmployeeId == EmployeeId && t.ServerId != null));
    }

    [Fact]
    public async Task RestoreToday_AddsTheServersSessions_WithoutOverlappingALocalRow()
    {
        using var db = new TestDatabase();
        await using var services = Services(db, server.BaseUrl);
        // Today's sessions from the server, narrowed with IsTracked, the same filter applied to
        // the local rows afterwards.
        var sessions = (await services.GetRequiredService<MasterSyncApiClient>().GetActivityAsync(EmployeeId, Today))
            .Where(s => IsTracked((EventType)s.EventType)).ToList();
        // A local row over the end of the latest server session.
        var latest = sessions.MaxBy(s => s.EndTs);
        // Before the server has any session for today, there is nothing to place a row over, so
        // the test is skipped rather than failed.
        Assert.SkipWhen(latest is null, "The stand-in's activity for today starts at 08:30.");
        // A two-minute local row that straddles the end of the latest session; for example, a
        // session ending at 10:00 gives a row from 09:59 to 10:01, which is 120 seconds.
        var local = new UserActivity
        {
            EmployeeId = EmployeeId, EventType = EventType.Active, EventStatusType = EventStatusType.Completed,
            StartTs = latest.EndTs!.Value.AddMinutes(-1), EndTs = latest.EndTs.Value.AddMinutes(1), EventSeconds = 120,
            ActivityDate = Today,
        };
        // Sessions that don't touch the local row; these are the candidates the restore should
        // add.
        var free = sessions.Where(s => !Overlaps(s.StartTs, s.EndTs!.Value, local.StartTs, local.EndTs!.Value)).ToList();
        // If every session overlaps the local row, nothing can be checked, so the test is skipped.
        Assert.SkipWhen(free.Count == 0, "Every server session so far overlaps the local row.");
        await using (var context = db.Open())
        {
            // The local row is saved before the restore runs, so the restore has to work around
            // it.
            context.UserActivity.Add(local);
            await context.SaveChangesAsync();
        }

        // Restores today's sessions from the server into the same database.
        await services.GetRequiredService<ActivityRestoreService>().RestoreTodayAsync(EmployeeId);

        await using var after = db.Open();
        var rows = await after.UserActivity.Where(u => u.EmployeeId == EmployeeId).ToListAsync();
        var tracked = rows.Where(r => IsTracked(r.EventType)).ToList();
        // The local row must survive untouched, with the same id and the same times.
        Assert.Contains(rows, r => r.Id == local.Id && r.StartTs == local.StartTs && r.EndTs == local.EndTs);
        // Every session clear of the local row is restored unless an earlier restored one covers part of it.
        foreach (var s in free)
        {
            // Each free session is either present exactly, with matching RefId, type and times, or
            // left out because a restored row other than the local one already overlaps it.
            Assert.True(rows.Any(r => r.RefId == s.RefId && (int)r.EventType == s.EventType && r.StartTs == s.StartTs && r.EndTs == s.EndTs)
                        || tracked.Any(r => r.Id != local.Id && Overlaps(r.StartTs, r.EndTs!.Value, s.StartTs, s.EndTs!.Value)),
                $"Session {s.EventType} {s.StartTs:t}-{s.EndTs:t} was not restored.");
        }

        // And no two rows overlap, the local row included.
        foreach (var a in tracked)
        {
            // The check b != a compares references, so each row is excluded only against itself.
            Assert.DoesNotContain(tracked, b => b != a && Overlaps(a.StartTs, a.EndTs!.Value, b.StartTs, b.EndTs!.Value));
        }
    }

    [Fact]
    public async Task HubPushes_ReachTheNotifyHubClientsEvents()
    {
        // Disposed asynchronously at the end of the test, which closes the hub connection.
        await using var hub = new NotifyHubClient(server.HubUrl);
        // RunContinuationsAsynchronously keeps the awaiting test code from running inline inside
        // the client's event handler.
        var reminder = new TaskCompletionSource<(string Message, byte[]? Image)>(TaskCreationOptions.RunContinuationsAsynchronously);
        var timesheet = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var openUrl = new TaskCompletionSource<OpenUrlPushDto>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The loop below can post several reminders; TrySetResult keeps the first one and ignores
        // the rest.
        hub.ReminderReceived += (message, image) => reminder.TrySetResult((message, image));
        hub.TimeSheetRequested += () => timesheet.TrySetResult();
        hub.OpenUrlRequested += push => openUrl.TrySetResult(push);
        using var http = server.Http();
        // Arbitrary bytes, sent as base64 and expected back unchanged.
        byte[] image = [0x89, 0x50, 0x4E, 0x47, 1, 2, 3];

        // The client connects in the background: push until it has heard one.
        var deadline = DateTime.UtcNow.AddSeconds(15);
        // Pushes sent before the connection is up are not heard, so the test posts every 500 ms
        // until one arrives or 15 seconds pass.
        while (!reminder.Task.IsCompleted && DateTime.UtcNow < deadline)
        {
            (await http.PostAsJsonAsync("api/stub/push/reminder", new { message = "Stand up", imageBase64 = Convert.ToBase64String(image) }))
                .EnsureSuccessStatusCode();
            await Task.WhenAny(reminder.Task, Task.Delay(500));
        }

        // A short wait: if the loop stopped at the deadline, this throws a timeout instead of
        // asserting on nothing.
        var (message, received) = await reminder.Task.WaitAsync(TimeSpan.FromSeconds(1));
        Assert.Equal("Stand up", message);
        Assert.Equal(image, received);
        (await http.PostAsync("api/stub/push/timesheet", null)).EnsureSuccessStatusCode();
        await timesheet.Task.WaitAsync(TimeSpan.FromSeconds(10));
        (await http.PostAsJsonAsync("api/stub/push/openurl", new { url = "https://pelmedor.example/a", sizePercent = 60 }))
            .EnsureSuccessStatusCode();
        var push = await openUrl.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // The URL and size percent come through as they were posted.
        Assert.Equal(("https://pelmedor.example/a", 60), (push.Url, push.SizePercent));
    }

    [Fact]
    public async Task BatteryFullAndPluggedIn_RemindsAtTheFirstCheck_AndNotAgainAtTheNext()
    {
        // The service checks once a minute (not injectable): two checks take about two minutes.
        var platform = new FullBattery();
        var reminders = new RecordingReminders();
        // Built directly with a fake platform and a reminder recorder, without going through DI.
        using var service = new BatteryReminderService(platform, reminders, NullLogger<BatteryReminderService>.Instance);
        await service.StartAsync(CancellationToken.None);

        // The first check should show a reminder within 75 seconds, carrying the 100 percent that
        // the fake reports.
        await WaitUntil(() => !reminders.Shown.IsEmpty, TimeSpan.FromSeconds(75));
        Assert.Equal(new[] { 100 }, reminders.Shown.ToArray());
        // Wait for a second check, then a little longer, so that any reminder from it would
        // already be queued.
        await WaitUntil(() => platform.Checks >= 2, TimeSpan.FromSeconds(75));
        await Task.Delay(500);
        // Still one reminder: a battery that stays full and plugged in is not announced again at
        // the next check.
        Assert.Single(reminders.Shown);

        // Stops the service's loop before the test ends.
        await service.StopAsync(CancellationToken.None);
    }

    /// <summary>
    /// Only these event types are compared for overlap; rows of any other type are ignored.
    /// </summary>
    private static bool IsTracked(EventType type) => type is EventType.Active or EventType.Idle or EventType.Application;

    /// <summary>
    /// Half-open comparison: ranges that only touch don't overlap, so 09:00–10:00 and 10:00–11:00
    /// give false.
    /// </summary>
    private static bool Overlaps(DateTime aStart, DateTime aEnd, DateTime bStart, DateTime bEnd) => aStart < bEnd && bStart < aEnd;

    /// <summary>
    /// Asks the OS for a free loopback port and releases it at once, leaving nothing listening
    /// there.
    /// </summary>
    private static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static async Task WaitUntil(Func<bool> condition, TimeSpan timeout)
    {
        // Polls every 100 ms; the final assert checks once more, so a condition met right at the
        // deadline still passes.
        var deadline = DateTime.UtcNow + timeout;
        while (!condition() && DateTime.UtcNow < deadline) await Task.Delay(100);
        Assert.True(condition(), "Timed out.");
    }

    /// <summary>The stand-in's timesheet client, counting the saves sent.</summary>
    private sealed class CountingTimesheetClient(ITimesheetClient inner) : ITimesheetClient
    {
        /// <summary>
        /// A public field so that Interlocked can increment it by reference.
        /// </summary>
        public int Saves;

        /// <summary>
        /// Reads pass straight through to the wrapped client and are not counted.
        /// </summary>
        public Task<List<TimesheetServerDto>> GetByDateAsync(long employeeId, DateOnly date, CancellationToken cancellationToken = default) =>
            inner.GetByDateAsync(employeeId, date, cancellationToken);

        public Task<TimesheetPendingDto> GetPendingAsync(long employeeId, CancellationToken cancellationToken = default) =>
            inner.GetPendingAsync(employeeId, cancellationToken);

        public Task<long> GetDefaultProjectIdAsync(long employeeId, CancellationToken cancellationToken = default) =>
            inner.GetDefaultProjectIdAsync(employeeId, cancellationToken);

        public Task<TimesheetPendingDto?> SaveAsync(List<TimesheetUploadDto> timesheets, CancellationToken cancellationToken = default)
        {
            // Counted before forwarding, so a save the server refuses is still counted.
            Interlocked.Increment(ref Saves);
            return inner.SaveAsync(timesheets, cancellationToken);
        }
    }

    /// <summary>
    /// Always reports a 100 percent, plugged-in battery and counts each query.
    /// </summary>
    private sealed class FullBattery : IPlatformService
    {
        private int _checks;

        /// <summary>
        /// Read with Volatile because the test thread reads the count while the service's loop
        /// increments it.
        /// </summary>
        public int Checks => Volatile.Read(ref _checks);

        public BatteryState? GetBatteryState()
        {
            Interlocked.Increment(ref _checks);
            return new BatteryState(100, true);
        }

        /// <summary>
        /// Returns the seed unchanged; this test needs no telemetry.
        /// </summary>
        public SystemTelemetry GetTelemetry(SystemTelemetry seed) => seed;
    }

    /// <summary>
    /// Records each battery reminder's percent; a ConcurrentQueue because the service enqueues
    /// while the test reads.
    /// </summary>
    private sealed class RecordingReminders : ILocalReminderService
    {
        public ConcurrentQueue<int> Shown { get; } = new();

        public void ShowBatteryFullReminder(int percent) => Shown.Enqueue(percent);

        /// <summary>
        /// Clock reminders are ignored here.
        /// </summary>
        public void ShowClockWrongReminder(DateTime deviceTime, DateTime actualTime) { }
    }
}
