using Microsoft.EntityFrameworkCore;
using SelmeMex.Common.Enums;
using SelmeMex.Data;
using SelmeMex.Data.Bootstrap;
using SelmeMex.Domain.Entities;

namespace SelmeMex.Tests;

public sealed class DatabaseTests
{
    [Fact]
    public async Task Initialize_AppliesEveryMigration_MatchesTheModel_AndClosesStaleRows()
    {
        using var db = new TestDatabase();
        await using (var context = db.Open())
        {
            Assert.Empty(await context.Database.GetPendingMigrationsAsync());
            Assert.False(context.Database.HasPendingModelChanges());

            var start = DateTime.Today.AddHours(9);
            context.AppUsage.Add(new AppUsage { EmployeeId = 1, AppName = "editor", WindowTitle = "x", StartTs = start });
            context.UserActivity.Add(new UserActivity
            {
                EmployeeId = 1, EventType = EventType.UserActivity, EventStatusType = EventStatusType.InProgress,
                StartTs = start, ActivityDate = DateOnly.FromDateTime(start)
            });
            context.UserActivity.Add(new UserActivity
            {
                EmployeeId = 1, EventType = EventType.Idle, EventStatusType = EventStatusType.InProgress,
                StartTs = start, ActivityDate = DateOnly.FromDateTime(start)
            });
            await context.SaveChangesAsync();
        }

        await using (var context = db.Open())
        {
            await DatabaseInitializer.InitializeAsync(context);
        }

        await using (var context = db.Open())
        {
            var usage = await context.AppUsage.SingleAsync();
            Assert.Equal(usage.StartTs, usage.EndTs);
            var userActivity = await context.UserActivity.SingleAsync(a => a.EventType == EventType.UserActivity);
            Assert.Equal(EventStatusType.Completed, userActivity.EventStatusType);
            Assert.Equal(userActivity.StartTs, userActivity.EndTs);
            // Other event types are left open.
            var idle = await context.UserActivity.SingleAsync(a => a.EventType == EventType.Idle);
            Assert.Equal(EventStatusType.InProgress, idle.EventStatusType);
            Assert.Null(idle.EndTs);
        }
    }

    [Fact]
    public async Task ImportProfile_GivesTheProfileStartupRoutingReads()
    {
        using var db = new TestDatabase();
        await using var context = db.Open();
        Assert.False(await BootstrapService.HasProfileAsync(context));

        await BootstrapService.ImportAsync(context, 33);

        Assert.True(await BootstrapService.HasProfileAsync(context));
        var config = await context.UserConfig.SingleAsync();
        Assert.Equal(33, config.EmployeeId);
        Assert.Equal(33, (await context.UserInfo.SingleAsync()).Id);
    }
}
