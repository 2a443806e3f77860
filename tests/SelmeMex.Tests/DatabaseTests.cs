/*
 * Checks the local SQLite database layer in five areas. A fresh TestDatabase is fully migrated and
 * matches the model. DatabaseInitializer closes rows left open by an earlier run. Later migrations
 * rewrite ids in an older database. DatabasePathProvider moves a legacy database into the data
 * folder only when every file copies. A bootstrap import creates the profile read at startup. Each
 * test uses its own database or temporary folder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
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
            // A new TestDatabase is already migrated to the latest migration, and its schema
            // matches the current model.
            Assert.Empty(await context.Database.GetPendingMigrationsAsync());
            Assert.False(context.Database.HasPendingModelChanges());

            var start = DateTime.Today.AddHours(9);
            // An app usage row with no EndTs is one still open when the program stopped.
            context.AppUsage.Add(new AppUsage { EmployeeId = 1, AppName = "editor", WindowTitle = "x", StartTs = start });
            // Two in-progress rows of different event types show which kinds initialization
            // closes.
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
            // Initialization runs on its own context, so the checks below read what it saved.
            await DatabaseInitializer.InitializeAsync(context);
        }

        await using (var context = db.Open())
        {
            var usage = await context.AppUsage.SingleAsync();
            // The open usage row is closed with a zero-length span, its end set equal to its
            // start.
            Assert.Equal(usage.StartTs, usage.EndTs);
            var userActivity = await context.UserActivity.SingleAsync(a => a.EventType == EventType.UserActivity);
            Assert.Equal(EventStatusType.Completed, userActivity.EventStatusType);
            // The UserActivity row is completed the same way, with no time added.
            Assert.Equal(userActivity.StartTs, userActivity.EndTs);
            // Other event types are left open.
            var idle = await context.UserActivity.SingleAsync(a => a.EventType == EventType.Idle);
            Assert.Equal(EventStatusType.InProgress, idle.EventStatusType);
            Assert.Null(idle.EndTs);
        }
    }

    [Fact]
    public async Task Upgrade_GivesUsersAndMastersTheirServerIds_WithoutReusingAnotherRowsId()
    {
        // Uses a file database in a new temporary folder, which the finally block deletes.
        var dir = Directory.CreateTempSubdirectory("selmemex-upgrade-").FullName;
        try
        {
            await using var context = new DatabaseContext(new DbContextOptionsBuilder<DatabaseContext>()
                .UseSqlite($"Data Source={Path.Combine(dir, "old.db")};Pooling=False").Options);
            var migrator = context.GetService<IMigrator>();

            // Each row gets 0 in every required column except those given.
            async Task Insert(string table, string columns, string values)
            {
                // Lists the table's NOT NULL columns that are not among the given ones, passing
                // the given names as a JSON array to json_each; for userinfo with 'id,employeeid'
                // it returns every other required column.
                var required = await context.Database.SqlQueryRaw<string>(
                    "SELECT name AS Value FROM pragma_table_info({0}) WHERE \"notnull\" = 1 AND name NOT IN (SELECT value FROM json_each({1}))",
                    table, System.Text.Json.JsonSerializer.Serialize(columns.Split(','))).ToListAsync();
                // Builds one INSERT that sets those columns to 0, followed by the given columns
                // and values.
                await context.Database.ExecuteSqlRawAsync(
                    $"INSERT INTO {table} ({string.Join(",", required.Append(columns))}) VALUES ({string.Join(",", required.Select(_ => "0").Append(values))})");
            }

            // Two users whose employee numbers are distinct, one equal to the other's current id.
            await migrator.MigrateAsync("AddLocalPasswordCache");
            // These rows are written in the schema as of AddLocalPasswordCache: user 1 has
            // employee number 2, which is user 2's current id.
            await Insert("userinfo", "id,employeeid", "1,2");
            await Insert("userinfo", "id,employeeid", "2,7");

            // Reason, project and task type 1 have no server id; masters 2 have server id 1, and an
            // activity and a timesheet entry still point at the masters 1.
            await migrator.MigrateAsync("CleanupBootstrapSampleMasters");
            foreach (var table in new[] { "reason", "project", "tasktypemaster" })
            {
                // In each table, row 1 has no server id and row 2 has server id 1.
                await Insert(table, "id,serverid", "1,NULL");
                await Insert(table, "id,serverid", "2,1");
            }
            await Insert("useractivity", "id,reasonid", "1,1");
            await Insert("timesheetentry", "id,projectid,tasktypeid", "1,1,1");

            // Applies every remaining migration to the rows above.
            await migrator.MigrateAsync();

            // Each user's id becomes its employee number, 2 and 7, even though id 2 was first held
            // by the other user.
            Assert.Equal([2L, 7L], await context.UserInfo.OrderBy(u => u.Id).Select(u => u.Id).ToListAsync());
            // The masters with server id 1 now hold id 1; the references to the removed rows no
            // longer point at them.
            Assert.Equal(1, await context.Reason.Select(r => r.Id).SingleAsync());
            Assert.Equal(0, await context.UserActivity.Select(a => a.ReasonId).SingleAsync());
            // The timesheet entry's project and task type references are both reset to 0.
            Assert.Equal((0L, 0L), await context.TimesheetEntry.Select(e => ValueTuple.Create(e.ProjectId, e.TaskTypeId)).SingleAsync());
        }
        finally
        {
            // Removing the folder also removes the database file.
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task LegacyDatabase_IsCopiedWhole_OrRetriedAtTheNextStart()
    {
        // The program's folder is a legacy location; the data folder is a fresh one.
        var legacy = Path.Combine(AppContext.BaseDirectory, DatabasePathProvider.DatabaseFileName);
        var dataHome = Directory.CreateTempSubdirectory("selmemex-legacy-").FullName;
        var previousHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // XDG_DATA_HOME is redirected so the data folder resolves under the temporary directory;
        // the old value is restored in finally.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        try
        {
            // A database file plus its write-ahead log: both must arrive for the copy to count.
            await File.WriteAllTextAsync(legacy, "database");
            await File.WriteAllTextAsync(legacy + "-wal", "committed changes");
            var target = Path.Combine(dataHome, "SelmeMex", DatabasePathProvider.DatabaseFileName);
            // The log cannot be copied (a folder stands in its place), so nothing counts as copied.
            Directory.CreateDirectory(target + "-wal");

            // The data-folder path is returned even though the copy failed.
            Assert.Equal(target, DatabasePathProvider.GetDefaultDatabasePath());
            // The main file is not left behind on its own either.
            Assert.False(File.Exists(target));

            Directory.Delete(target + "-wal");
            // The next call retries, now that the blocking folder is gone.
            DatabasePathProvider.GetDefaultDatabasePath();
            Assert.Equal("committed changes", await File.ReadAllTextAsync(target + "-wal"));
            // Both files arrive with their contents intact.
            Assert.Equal("database", await File.ReadAllTextAsync(target));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousHome);
            // The legacy files sit in the shared program folder, so they are deleted one by one.
            File.Delete(legacy);
            File.Delete(legacy + "-wal");
            Directory.Delete(dataHome, true);
        }
    }

    [Fact]
    public async Task ImportProfile_GivesTheProfileStartupRoutingReads()
    {
        using var db = new TestDatabase();
        await using var context = db.Open();
        // An empty database has no profile.
        Assert.False(await BootstrapService.HasProfileAsync(context));

        // Importing for employee 33 creates a single config and a single user, both keyed to 33.
        await BootstrapService.ImportAsync(context, 33);

        Assert.True(await BootstrapService.HasProfileAsync(context));
        var config = await context.UserConfig.SingleAsync();
        Assert.Equal(33, config.EmployeeId);
        Assert.Equal(33, (await context.UserInfo.SingleAsync()).Id);
    }
}
