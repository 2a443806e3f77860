/*
 * Seeds a TestDatabase with a profile, activity rows from several days and employees, and
 * announcements, then checks what MainWindowViewModel derives for employee 33 today. After each
 * later database change the test calls RefreshAsync, which shows how sync health and approved
 * manual entries feed the same figures.
 */
using Microsoft.EntityFrameworkCore;
using SelmeMex.Common.Enums;
using SelmeMex.Domain.Entities;
using SelmeMex.ViewModel;

namespace SelmeMex.Tests;

/// <summary>The dashboard's figures as MainWindowViewModel computes them from the local database.</summary>
public sealed class DashboardTests
{
    [Fact]
    public async Task Dashboard_ShowsTodaysTimes_ShareAndAnnouncements_AndTheSyncState()
    {
        using var db = new TestDatabase();
        var today = DateTime.Today;
        await using (var context = db.Open())
        {
            context.UserInfo.Add(new UserInfo { Id = 33, EmployeeId = 33, EmployeeCode = "0011", FirstName = "Priya", LastName = "Raman", LastSync = DateTime.Now });
            // A sync interval of 300 seconds sets the health threshold checked below.
            context.UserConfig.Add(new UserConfig { EmployeeId = 33, DataSyncInterval = 300, RefJson = "{}" });
            // Today's counted rows are one active hour from 09:00, thirty idle minutes and fifteen
            // away minutes.
            context.UserActivity.AddRange(
                Activity(EventType.Idle, today.AddHours(10), 30 * 60),
                Activity(EventType.Active, today.AddHours(9), 60 * 60),
                Activity(EventType.Away, today.AddHours(10.5), 15 * 60),
                // Yesterday's row and another employee's row are left out.
                Activity(EventType.Active, today.AddHours(-3), 60 * 60),
                Activity(EventType.Active, today.AddHours(8), 60 * 60, employeeId: 42));
            // Announcements from today onward are shown in time order; the one from yesterday is
            // left out.
            context.Announcement.AddRange(
                new Announcement { Id = 1, AnnouncementTs = today.AddDays(1).AddHours(9), Title = "Tomorrow" },
                new Announcement { Id = 2, AnnouncementTs = today.AddMinutes(1), Title = "Today" },
                new Announcement { Id = 3, AnnouncementTs = today.AddDays(-1).AddHours(9), Title = "Yesterday" });
            await context.SaveChangesAsync();
        }

        var vm = new MainWindowViewModel(db.Factory, 33, "1.2.3");
        await vm.InitializeAsync();

        Assert.Equal("Priya Raman", vm.EmployeeName);
        // The start time comes from the earliest of today's rows, 09:00, even though the idle row
        // was added first.
        Assert.Equal(today.AddHours(9).ToString("hh:mm tt"), vm.FormattedStartTime);
        Assert.Equal(("01:00", "00:30", "00:15"), (vm.ActiveTime, vm.IdleTime, vm.AwayTime));
        // Each share is of the 105-minute total: 60/105 is 57.1%, 30/105 is 28.6% and 15/105 is
        // 14.3%, which round to 57, 29 and 14, and 105 minutes prints as 1h 45m.
        Assert.Equal(("57%", "29%", "14%", "1h 45m"), (vm.ActivePercentLabel, vm.IdlePercentLabel, vm.AwayPercentLabel, vm.TotalTimeLabel));
        // The unrounded percentages still add up to 100, to six decimal places.
        Assert.Equal(100.0, vm.ActivePercent + vm.IdlePercent + vm.AwayPercent, 6);
        Assert.Equal(["Today", "Tomorrow"], vm.Announcements.Select(a => a.Title));
        Assert.True(vm.IsSyncHealthy);

        // A last sync older than two sync intervals counts as unhealthy.
        await using (var context = db.Open())
        {
            (await context.UserInfo.SingleAsync()).LastSync = DateTime.Now.AddSeconds(-2 * 300 - 60);
            await context.SaveChangesAsync();
        }

        // The last sync is now 660 seconds old, which is 60 past the 600-second limit of two
        // intervals; RefreshAsync reads the database again.
        await vm.RefreshAsync();
        Assert.False(vm.IsSyncHealthy);

        // A manually added entry counts once it is approved, not while it waits for approval.
        await using (var context = db.Open())
        {
            context.UserActivity.AddRange(
                Activity(EventType.Active, today.AddHours(11), 60 * 60, approval: ApprovalStatus.Approved),
                Activity(EventType.Away, today.AddHours(12), 60 * 60, approval: ApprovalStatus.Pending));
            await context.SaveChangesAsync();
        }

        await vm.RefreshAsync();
        // Active time grows by the approved hour from 01:00 to 02:00, while away time stays at
        // 00:15 because the pending hour is not counted.
        Assert.Equal(("02:00", "00:15"), (vm.ActiveTime, vm.AwayTime));
    }

    /// <summary>
    /// Rows given an approval status are marked as manually added; rows without one get
    /// ApprovalStatus.None, like tracked rows.
    /// </summary>
    private static UserActivity Activity(EventType type, DateTime start, int seconds, long employeeId = 33, ApprovalStatus? approval = null) => new()
    {
        EmployeeId = employeeId, EventType = type, EventStatusType = EventStatusType.Completed, StartTs = start,
        EndTs = start.AddSeconds(seconds), EventSeconds = seconds, ActivityDate = DateOnly.FromDateTime(start),
        IsManuallyAdded = approval != null, EditApprovalStatus = approval ?? ApprovalStatus.None,
    };
}
