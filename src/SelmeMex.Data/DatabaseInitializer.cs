/*
 * Brings the SQLite database up to date at startup and closes rows that an earlier run left open.
 * InitializeAsync applies pending migrations, switches the journal to WAL and sets a 5000 ms busy
 * timeout. It then ends open AppUsage rows and in-progress activity or app-switch rows, and saves
 * only if any were found.
 */
using Microsoft.EntityFrameworkCore;

namespace SelmeMex.Data;

public static class DatabaseInitializer
{
    public static async Task InitializeAsync(
        DatabaseContext context,
        CancellationToken cancellationToken = default)
    {
        await context.Database.MigrateAsync(cancellationToken);
        await context.Database.ExecuteSqlRawAsync("PRAGMA journal_mode=WAL;", cancellationToken);
        // The busy timeout applies only to the connection that runs it, while WAL mode is stored
        // in the database file itself.
        await context.Database.ExecuteSqlRawAsync("PRAGMA busy_timeout=5000;", cancellationToken);
        await CleanupStaleRowsAsync(context, cancellationToken);
    }

    private static async Task CleanupStaleRowsAsync(DatabaseContext context, CancellationToken cancellationToken)
    {
        var staleUsages = await context.AppUsage
            .Where(a => a.EndTs == null)
            .ToListAsync(cancellationToken);

        // The real end of an interrupted usage is unknown, so it is recorded as zero length: for
        // example, a start of 09:00 gives an end of 09:00.
        foreach (var usage in staleUsages)
            usage.EndTs = usage.StartTs;

        var inProgressActivities = await context.UserActivity
            .Where(a => a.EventStatusType == Common.Enums.EventStatusType.InProgress
                && (a.EventType == Common.Enums.EventType.UserActivity
                    || a.EventType == Common.Enums.EventType.AppSwitch))
            .ToListAsync(cancellationToken);

        foreach (var activity in inProgressActivities)
        {
            activity.EventStatusType = Common.Enums.EventStatusType.Completed;
            // An activity that already has an end time keeps it, and only its status is changed to
            // Completed.
            if (activity.EndTs == null)
                activity.EndTs = activity.StartTs;
        }

        if (staleUsages.Count > 0 || inProgressActivities.Count > 0)
            await context.SaveChangesAsync(cancellationToken);
    }
}
