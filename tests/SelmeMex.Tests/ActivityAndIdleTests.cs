/*
 * Checks the activity log, edit dialog and idle-reason form view models against a TestDatabase,
 * and drives the idle popup end to end through the shared headless app. The first three tests
 * build view models directly over db.Factory for employee 33. The idle-reason test first imports a
 * bootstrap profile and syncs master data from the StandInServer fixture, so the form has reasons
 * to offer. The last test signs in through EmployeeJobsSupport, lets a triggered idle popup
 * escalate to the reason form, and reads the saved idle span back from the app's own database.
 */
using Avalonia.Headless.XUnit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using SelmeMex.App.Views;
using SelmeMex.Common.Enums;
using SelmeMex.Data;
using SelmeMex.Data.Bootstrap;
using SelmeMex.Domain.Entities;
using SelmeMex.Service;
using SelmeMex.ViewModel;
using static SelmeMex.Tests.EmployeeJobsSupport;

namespace SelmeMex.Tests;

/// <summary>
/// The StandInServer fixture is created once and shared by the tests in this class; only the
/// idle-reason test reads its BaseUrl.
/// </summary>
public sealed class ActivityAndIdleTests(StandInServer server) : IClassFixture<StandInServer>
{
    /// <summary>
    /// Builds a completed session for employee 33 whose EventSeconds is the span length (09:00 to
    /// 10:30 gives 5400) and whose ActivityDate is the date of the start.
    /// </summary>
    private static UserActivity Session(EventType type, DateTime start, DateTime end) => new()
    {
        EmployeeId = 33, EventType = type, EventStatusType = EventStatusType.Completed,
        StartTs = start, EndTs = end, EventSeconds = (end - start).TotalSeconds, ActivityDate = DateOnly.FromDateTime(start),
    };

    [Fact]
    public async Task Job8_ActivityLog_ListsTheDay_AndSubmitsAddsAndEditsForApproval_RefusingOverlapsAndFutureTimes()
    {
        using var db = new TestDatabase();
        var yesterday = DateTime.Today.AddDays(-1);
        await using (var context = db.Open())
        {
            // Seeds one active session today, from midnight to now, and two sessions yesterday: an
            // active hour from 09:00 to 10:00, then an idle half hour from 10:00 to 10:30.
            context.UserActivity.AddRange(
                Session(EventType.Active, DateTime.Today, DateTime.Now),
                Session(EventType.Active, yesterday.AddHours(9), yesterday.AddHours(10)),
                Session(EventType.Idle, yesterday.AddHours(10), yesterday.AddHours(10.5)));
            await context.SaveChangesAsync();
        }

        var vm = new ActivityLogViewModel(db.Factory, 33);
        await vm.InitializeAsync();
        // At first only today's row is listed, because the log opens on the current date.
        var todayRow = Assert.Single(vm.Entries);
        Assert.Equal("Active", todayRow.EventTypeLabel);
        // An edit ending at 23:59:59 today is refused because that end lies after now; the refusal
        // comes back as the returned message, not as an exception.
        Assert.Equal("End time can't be later than the current time.",
            await vm.TryApplyEditAsync(todayRow, TimeSpan.Zero, new TimeSpan(23, 59, 59), "Meeting: all day"));

        vm.SelectedDate = new DateTimeOffset(yesterday);
        // Changing SelectedDate reloads the entries without an awaited call, so the test polls
        // until both of yesterday's rows are shown.
        Assert.True(await WaitUntil(() => vm.Entries.Count == 2 && vm.Entries.All(e => e.Date == DateOnly.FromDateTime(yesterday))));
        // The first row is taken to be the 09:00 active session, and the later lookup by Id
        // depends on this.
        var active = vm.Entries[0];

        // A null result means the edit was accepted: shortening the session to 09:00–09:45 is
        // queued for approval rather than applied.
        Assert.Null(await vm.TryApplyEditAsync(active, TimeSpan.FromHours(9), TimeSpan.FromHours(9.75), "Meeting: sprint review"));
        // 09:30–11:00 is refused because it overlaps the 09:00 active session, while 11:00–11:30
        // starts after the idle span ends at 10:30 and is accepted.
        Assert.Equal("Overlaps with the active session at 09:00.",
            await vm.TryAddAsync(TimeSpan.FromHours(9.5), TimeSpan.FromHours(11), "Lunch: canteen", "Away"));
        Assert.Null(await vm.TryAddAsync(TimeSpan.FromHours(11), TimeSpan.FromHours(11.5), "Lunch: canteen", "Away"));

        await using (var context = db.Open())
        {
            var edited = await context.UserActivity.SingleAsync(a => a.Id == active.Id);
            // The edit waits in PendingStartTs and PendingEndTs with Pending status, while EndTs
            // keeps its original 10:00 and Remarks takes the text passed in.
            Assert.Equal((ApprovalStatus.Pending, yesterday.AddHours(9), yesterday.AddHours(9.75), yesterday.AddHours(10), "Meeting: sprint review"),
                (edited.EditApprovalStatus, edited.PendingStartTs, edited.PendingEndTs, edited.EndTs, edited.Remarks));
            // The added entry is the only manually added row; it also waits as Pending, with its
            // span in the pending columns.
            var added = await context.UserActivity.SingleAsync(a => a.IsManuallyAdded);
            Assert.Equal((EventType.Away, ApprovalStatus.Pending, yesterday.AddHours(11), yesterday.AddHours(11.5), "Lunch: canteen"),
                (added.EventType, added.EditApprovalStatus, added.PendingStartTs, added.PendingEndTs, added.Remarks));
            // The three seeded rows plus the one accepted addition make four, so the refused add
            // wrote nothing.
            Assert.Equal(4, await context.UserActivity.CountAsync());
        }

        // The list holds yesterday's two sessions plus the added one, and the edited row shows its
        // pending end of 09:45.
        Assert.Equal(3, vm.Entries.Count);
        Assert.True(vm.Entries[0].IsPendingApproval);
        Assert.Equal(TimeSpan.FromHours(9.75), vm.Entries[0].EndTime);
    }

    [Fact]
    public void ActivityEditDialog_ConfirmsOnlyAValidSpanWithAReasonAndRemarks()
    {
        // The end is set before the start, so the first confirm fails on the span alone.
        var dialog = new ActivityEditDialogViewModel { StartTime = TimeSpan.FromHours(10), EndTime = TimeSpan.FromHours(9) };
        var confirmed = 0;
        // Counts Confirmed events; the count must stay at zero until every check passes.
        dialog.Confirmed += () => confirmed++;

        dialog.ConfirmCommand.Execute(null);
        Assert.Equal("End time must be after start time.", dialog.ValidationError);
        dialog.EndTime = TimeSpan.FromHours(11);
        dialog.Remarks = "sprint review";
        dialog.ConfirmCommand.Execute(null);
        // With a valid span and remarks in place, the missing reason is reported next.
        Assert.Equal("Reason is required.", dialog.ReasonError);
        dialog.SelectedReason = new IdLookupItem(1, "Meeting");
        // Remarks made only of whitespace count as missing.
        dialog.Remarks = " ";
        dialog.ConfirmCommand.Execute(null);
        Assert.Equal("Remarks are required.", dialog.RemarksError);
        Assert.Equal(0, confirmed);

        dialog.Remarks = "sprint review";
        dialog.ConfirmCommand.Execute(null);
        Assert.Equal(1, confirmed);
        // A successful confirm also clears the earlier reason error.
        Assert.Null(dialog.ReasonError);
    }

    [Fact]
    public async Task IdleReason_RefusesAnIncompleteForm_AndFiltersReasonsByTheAnswer()
    {
        using var db = new TestDatabase();
        await using (var context = db.Open())
        {
            // Imports a bootstrap profile for employee 33 and then syncs master data, so the form
            // has a user name and reasons to load.
            await BootstrapService.ImportAsync(context, 33);
        }

        await using (var services = SyncServices(db, server.BaseUrl, 33))
        {
            await services.GetRequiredService<MasterSyncService>().SyncNowAsync();
        }

        await using var counter = db.Open();
        // Activity rows are counted once setup is done, so the end of the test can show that the
        // refused submits saved nothing.
        var activityCount = await counter.UserActivity.CountAsync();

        // The idle span is given as having begun five minutes ago; the last argument is a version
        // string.
        var vm = new IdleReasonViewModel(db.Factory, NullLogger<IdleReasonViewModel>.Instance, 33, DateTime.Now.AddMinutes(-5), "1.2.3");
        var submitted = 0;
        vm.Submitted += () => submitted++;
        await vm.InitializeAsync();
        Assert.Equal("Priya Raman", vm.UserName);
        // Until Yes or No is chosen, all nine synced reasons are offered.
        Assert.Equal(9, vm.Reasons.Count);

        await vm.SubmitCommand.ExecuteAsync(null);
        // Submitting the untouched form sets the general, reason and description errors together.
        Assert.All(new[] { vm.ErrorMessage, vm.ReasonError, vm.DescriptionError }, Assert.NotNull);

        vm.SelectYesCommand.Execute(null);
        // Choosing Yes narrows the list to five reasons, in alphabetical order.
        Assert.Equal(["Discussion", "Meeting", "Organization Meetings", "Others", "Taking Interviews"], vm.Reasons.Select(r => r.Name));
        vm.SelectedReason = vm.Reasons[0];
        // Switching to No clears the chosen reason and replaces the list, so Meeting no longer
        // appears.
        vm.SelectNoCommand.Execute(null);
        Assert.Null(vm.SelectedReason);
        Assert.DoesNotContain(vm.Reasons, r => r.Name == "Meeting");
        vm.SelectedReason = vm.Reasons[0];
        await vm.SubmitCommand.ExecuteAsync(null);
        // Once a reason is chosen, the missing description is the only thing that blocks the
        // submit.
        Assert.Equal("Description is required", vm.DescriptionError);

        Assert.Equal(0, submitted);
        // The refused submits raised no Submitted event and added no activity row.
        Assert.Equal(activityCount, await counter.UserActivity.CountAsync());
    }

    [AvaloniaFact]
    public async Task Job9_IdlePopup_CountsDownToTheReasonForm_WhoseSubmitSavesTheIdleSpan()
    {
        // This test uses the shared app's services, so the database checked below is the app's
        // own, reached through its context factory.
        var windowManager = await SignInEmployeeAsync();
        var dbFactory = SelmeMex.App.App.Services.GetRequiredService<IDbContextFactory<DatabaseContext>>();
        // The time is taken before the trigger so that the saved span can be bounded from both
        // sides.
        var triggeredAt = DateTime.Now;

        ((IPopupTestService)windowManager).TriggerIdlePopup();
        // The popup opens through the UI dispatcher, which WaitUntil pumps while it polls.
        Assert.True(await WaitUntil(() => Open<IdlePopup>().Count == 1));
        // The test idle began five minutes ago, past the 30 s lead, so the first tick escalates.
        Assert.True(await WaitUntil(() => Open<IdleReason>().Count == 1 && Open<IdlePopup>().Count == 0, 5));

        var form = (IdleReasonViewModel)Open<IdleReason>()[0].DataContext!;
        // The form loads its reasons after it opens, so the test waits for the list to fill.
        Assert.True(await WaitUntil(() => form.Reasons.Count > 0));
        // Choosing No makes Lunch available, which is the reason used below.
        form.SelectNoCommand.Execute(null);
        form.SelectedReason = form.Reasons.First(r => r.Name == "Lunch");
        form.Description = "canteen";
        await form.SubmitCommand.ExecuteAsync(null);

        // A successful submit closes the form.
        Assert.True(await WaitUntil(() => Open<IdleReason>().Count == 0));
        await using var context = await dbFactory.CreateDbContextAsync();
        // The saved remarks join the reason and the description as 'Lunch: canteen'; the newest
        // matching row is the one checked.
        var idle = await context.UserActivity.Where(a => a.Remarks == "Lunch: canteen").OrderBy(a => a.Id).LastAsync();
        Assert.Equal((EventType.Idle, 33L, "Lunch"), (idle.EventType, idle.EmployeeId, idle.Reason));
        // The span starts where the popup put the start of idling, five minutes before the
        // trigger, allowing two seconds either way.
        Assert.InRange(idle.StartTs, triggeredAt.AddMinutes(-5).AddSeconds(-2), triggeredAt.AddMinutes(-5).AddSeconds(2));
        // The span ends at submit time, which falls between the trigger and now.
        Assert.InRange(idle.EndTs!.Value, triggeredAt, DateTime.Now);
    }
}
