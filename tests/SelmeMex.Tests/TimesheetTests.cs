using System.Net.Http.Json;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using SelmeMex.App.Views;
using SelmeMex.App.Views.Pages;
using SelmeMex.Service;
using SelmeMex.ViewModel;
using static SelmeMex.Tests.EmployeeJobsSupport;

namespace SelmeMex.Tests;

public sealed class TimesheetTests(StandInServer server) : IClassFixture<StandInServer>
{
    /// <summary>
    /// Shape of a saved row as the server's timesheet endpoint returns it; the save test shows
    /// Hours there in minutes, not hours.
    /// </summary>
    private sealed record ServerRow(long Id, double Hours, string? Description, long ProjectId, long TaskTypeId, bool IsLeave);

    /// <summary>
    /// Reply of the pending endpoint; the tests read only NextUnfilledDate, to compare with the
    /// date the view model shows.
    /// </summary>
    private sealed record ServerPending(DateTime? NextUnfilledDate, bool IsCloseEnable);

    /// <summary>The timesheet page's view model after a master sync, as the page opens it.</summary>
    private static async Task<TimesheetsViewModel> OpenTimesheetAsync(ServiceProvider services, TestDatabase db, long employeeId)
    {
        // The sync runs before the view model is built, matching the page's order, so the project
        // and task type lists the tests pick from are loaded when InitializeAsync runs.
        await services.GetRequiredService<MasterSyncService>().SyncNowAsync();
        var vm = new TimesheetsViewModel(db.Factory, services.GetRequiredService<TimesheetSyncService>(), employeeId);
        await vm.InitializeAsync();
        return vm;
    }

    /// <summary>
    /// Fills the work form and adds one row with task type 1; Single throws if the project id is
    /// missing from the list, so a wrong id fails here rather than at save.
    /// </summary>
    private static void AddWork(TimesheetsViewModel vm, long projectId, string hh, string mm, string description)
    {
        vm.SelectedProject = vm.ProjectList.Single(p => p.Id == projectId);
        vm.SelectedTaskType = vm.TaskTypeList.Single(t => t.Id == 1);
        vm.HoursHH = hh;
        vm.HoursMM = mm;
        vm.TaskDescription = description;
        vm.AddTimesheetCommand.Execute(null);
    }

    [Fact]
    public async Task Job6_AddEditAndLeave_SaveSendsRowsToTheServer_AndMovesToTheNextUnfilledDate()
    {
        // Employee 42 has only two filled days, so a second unfilled date is always there to move to.
        using var db = new TestDatabase();
        await using var services = SyncServices(db, server.BaseUrl, 42);
        using var http = server.Http();
        var vm = await OpenTimesheetAsync(services, db, 42);
        var pending = await http.GetFromJsonAsync<ServerPending>("api/sync/timesheet/pending/42");
        var date = vm.SelectedDate!.Value;
        // The page must open on exactly the date the server reports as next unfilled.
        Assert.Equal(pending!.NextUnfilledDate, date);
        // These task types are kept out of the work list; 21 still appears later as the task type
        // of the saved leave row.
        Assert.DoesNotContain(vm.TaskTypeList, t => t.Id is 16 or 21 or 22);

        AddWork(vm, 2, "07", "45", "Agent sync work");
        var row = Assert.Single(vm.TimesheetList);
        // "07" and "45" give 7 + 45/60 = 7.75 hours, and project 2 is shown by its name.
        Assert.Equal((7.75, "SelmeMex Desktop Agent"), (row.Hours, row.ProjectName));
        Assert.True(vm.IsSaveButtonEnabled);
        // After an add, the form resets: hours go back to "00" and the task type is cleared.
        Assert.Equal("00", vm.HoursHH);
        Assert.Null(vm.SelectedTaskType);

        // Edit fills the form; Cancel puts the row back unchanged; Update replaces it.
        vm.EditTimesheetCommand.Execute(row);
        // Editing takes the row out of the list while it sits in the form.
        Assert.Empty(vm.TimesheetList);
        Assert.Equal((2L, 1L, "07", "45", "Agent sync work", "Update"),
            (vm.SelectedProject!.Id, vm.SelectedTaskType!.Id, vm.HoursHH, vm.HoursMM, vm.TaskDescription, vm.FormActionLabel));
        vm.CancelEditCommand.Execute(null);
        // Cancel restores the same instance, not a copy.
        Assert.Same(row, Assert.Single(vm.TimesheetList));
        vm.EditTimesheetCommand.Execute(row);
        vm.HoursHH = "06";
        vm.HoursMM = "30";
        vm.TaskDescription = "Agent sync fixes";
        // In edit mode the Add command acts as Update and replaces the row: 6 h 30 min is 6.5.
        vm.AddTimesheetCommand.Execute(null);
        Assert.Equal((6.5, "Agent sync fixes"), (vm.TimesheetList.Single().Hours, vm.TimesheetList.Single().Description));

        // A first-half leave row needs only a type and a description; the server stores it as 240
        // minutes on project 1 with task type 21.
        vm.IsLeaveMode = true;
        vm.SelectedLeaveType = "First Half";
        vm.TaskDescription = "Doctor visit";
        vm.AddTimesheetCommand.Execute(null);
        vm.IsLeaveMode = false;
        Assert.Equal(2, vm.TimesheetList.Count);

        await vm.SaveTimesheetsCommand.ExecuteAsync(null);

        Assert.True(vm.LastSaveResult);
        Assert.Null(vm.ErrorMessage);
        var saved = await http.GetFromJsonAsync<List<ServerRow>>($"api/sync/timesheet/42/{date:yyyy-MM-dd}");
        // Rows are ordered by IsLeave so the work row (false) comes first; 6.5 h is 390 minutes
        // and the half-day leave is 4 h, or 240.
        Assert.Equal(
            new[] { (390.0, 2L, 1L, false, "Agent sync fixes"), (240.0, 1L, 21L, true, "Doctor visit") },
            saved!.Select(r => (r.Hours, r.ProjectId, r.TaskTypeId, r.IsLeave, r.Description)).OrderBy(r => r.IsLeave));
        pending = await http.GetFromJsonAsync<ServerPending>("api/sync/timesheet/pending/42");
        // A successful save moves the page to the server's new next unfilled date and clears the
        // list for it.
        Assert.NotEqual(date, vm.SelectedDate);
        Assert.Equal(pending!.NextUnfilledDate, vm.SelectedDate);
        Assert.Contains("is not filled yet", vm.SyncStatusMessage);
        Assert.Empty(vm.TimesheetList);
    }

    [Fact]
    public async Task Save_ShowsTheServersRejection_AndSavesOnTheDeviceWhenTheServerIsUnreachable()
    {
        using var db = new TestDatabase();
        await using var services = SyncServices(db, server.BaseUrl, 33);
        var vm = await OpenTimesheetAsync(services, db, 33);
        // Two rows totalling 13 + 12 = 25 hours on one date, which the server rejects as over 24
        // h.
        AddWork(vm, 2, "13", "00", "Release");
        AddWork(vm, 1, "12", "00", "Support");

        await vm.SaveTimesheetsCommand.ExecuteAsync(null);

        Assert.False(vm.LastSaveResult);
        Assert.Contains("over 24 h", vm.ErrorMessage);
        // Both rows are flagged with the same error text the page shows.
        Assert.Equal(2, vm.TimesheetList.Count(r => r.HasSyncError && r.SyncError == vm.ErrorMessage));

        // Same database, but services pointed at a loopback port where nothing is expected to
        // listen, so every request fails.
        await using var offline = SyncServices(db, "http://127.0.0.1:1/", 33);
        var offlineVm = new TimesheetsViewModel(db.Factory, offline.GetRequiredService<TimesheetSyncService>(), 33);
        await offlineVm.InitializeAsync();
        Assert.StartsWith("Offline", offlineVm.SyncStatusMessage);
        AddWork(offlineVm, 2, "02", "00", "Offline work");

        await offlineVm.SaveTimesheetsCommand.ExecuteAsync(null);

        Assert.True(offlineVm.LastSaveResult);
        Assert.StartsWith("Saved on this device", offlineVm.SyncStatusMessage);
        // The row stays on the device, marked as waiting to sync.
        Assert.Contains(offlineVm.TimesheetList, r => r.Description == "Offline work" && r.IsPendingSync);
    }

    [Fact]
    public async Task Form_RequiresItsFields_SetsLeaveHoursPerType_AndKeepsTheDateUpToToday()
    {
        using var db = new TestDatabase();
        await using var services = SyncServices(db, server.BaseUrl, 33);
        var vm = await OpenTimesheetAsync(services, db, 33);

        // With the project cleared, an add of the empty form adds nothing and sets all four field
        // errors.
        vm.SelectedProject = null;
        vm.AddTimesheetCommand.Execute(null);
        Assert.Empty(vm.TimesheetList);
        Assert.All(new[] { vm.ProjectError, vm.TaskTypeError, vm.HoursError, vm.DescriptionError }, Assert.NotNull);

        vm.IsLeaveMode = true;
        // Leave mode fixes the hours at a full day of 8 and locks the hours field; a half-day type
        // gives 4.
        Assert.Equal(("08", 8.0, false), (vm.HoursHH, vm.Hours, vm.IsHoursEnabled));
        vm.SelectedLeaveType = "Second Half";
        Assert.Equal(4.0, vm.Hours);
        vm.AddTimesheetCommand.Execute(null);
        Assert.Null(vm.ProjectError);
        // Leave rows need no project, so only the description error remains.
        Assert.Equal("Leave description is required", vm.DescriptionError);
        vm.IsLeaveMode = false;
        // Leaving leave mode resets hours to 0 and unlocks the field.
        Assert.Equal((0.0, true), (vm.Hours, vm.IsHoursEnabled));

        // A future date is clamped to today, which is also the latest date the picker allows.
        vm.SelectedDate = DateTime.Today.AddDays(3);
        Assert.Equal(DateTime.Today, vm.SelectedDate);
        Assert.Equal(DateTime.Today, vm.MaxSelectableDate);
    }

    [AvaloniaFact]
    public async Task Job7_TimesheetLock_CoversTheScreen_OpensOnAHubPush_AndClosesOnceTheServerAllows()
    {
        var windowManager = await SignInEmployeeAsync();
        // The window manager also implements the popup test hooks used to trigger the page
        // directly.
        IPopupTestService popups = windowManager;

        popups.TriggerTimesheetPage();
        Assert.True(await WaitUntil(() => Open<TimesheetLockWindow>().Count > 0));
        // A second trigger while the lock is open must not open another window, which Single
        // checks.
        popups.TriggerTimesheetPage();
        Dispatcher.UIThread.RunJobs();
        var lockWindow = Assert.Single(Open<TimesheetLockWindow>());
        var screen = lockWindow.Screens.Primary!;
        // The lock window fills the primary screen in device-independent units: pixel bounds
        // divided by scaling, e.g. 1920 at scale 1.5 is 1280 wide.
        Assert.Equal((screen.Bounds.Width / screen.Scaling, screen.Bounds.Height / screen.Scaling), (lockWindow.Width, lockWindow.Height));
        Assert.Equal(WindowState.FullScreen, lockWindow.WindowState);
        Assert.IsType<TimesheetPage>(lockWindow.FindControl<ContentControl>("PageHost")!.Content);
        // A plain Close is refused while the lock holds, so the window stays visible; only the
        // test button closes it.
        lockWindow.Close();
        Dispatcher.UIThread.RunJobs();
        Assert.True(lockWindow.IsVisible);
        lockWindow.FindControl<Button>("TestCloseButton")!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.True(await WaitUntil(() => Open<TimesheetLockWindow>().Count == 0));

        await PushAsync("api/stub/push/timesheet", new { });
        Assert.True(await WaitUntil(() => Open<TimesheetLockWindow>().Count > 0, 15));
        // Each save fills the date shown; the lock stays while the server reports another unfilled date.
        for (var saves = 0; saves < 4 && Open<TimesheetLockWindow>().Count > 0; saves++)
        {
            // The view model is taken from the page's DataContext inside the window's PageHost.
            var vm = (TimesheetsViewModel)((Control)Open<TimesheetLockWindow>()[0].FindControl<ContentControl>("PageHost")!.Content!).DataContext!;
            await WaitUntil(() => vm.SelectedDate is not null || Open<TimesheetLockWindow>().Count == 0);
            // The server may already report every date filled, or the lock may have closed on its
            // own; then the test only waits for it to close.
            if (vm.IsAllFilled || Open<TimesheetLockWindow>().Count == 0)
            {
                Assert.True(await WaitUntil(() => Open<TimesheetLockWindow>().Count == 0));
                break;
            }

            AddWork(vm, 2, "08", "00", "Lock fill");
            await vm.SaveTimesheetsCommand.ExecuteAsync(null);
            // ErrorMessage is passed as the failure text so a rejected save explains itself.
            Assert.True(vm.LastSaveResult, vm.ErrorMessage);
            // A short, unchecked wait: the lock may stay open for a further unfilled date, which
            // the next pass fills.
            await WaitUntil(() => Open<TimesheetLockWindow>().Count == 0, 1);
        }

        Assert.Empty(Open<TimesheetLockWindow>());
    }
}
