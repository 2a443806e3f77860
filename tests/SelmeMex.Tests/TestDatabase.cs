/*
 * Creates a SQLite file in a new temp folder and initializes it with DatabaseInitializer. It then
 * hands out contexts from a pooled factory, and Dispose deletes the folder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using SelmeMex.Data;

namespace SelmeMex.Tests;

/// <summary>A fresh SQLite database file, migrated the way Program does it.</summary>
public sealed class TestDatabase : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("selmemex-db-").FullName;

    public TestDatabase()
    {
        var options = new DbContextOptionsBuilder<DatabaseContext>()
            .UseSqlite($"Data Source={Path.Combine(_dir, "test.db")};Pooling=False")
            .Options;
        Factory = new PooledDbContextFactory<DatabaseContext>(options);
        using var context = Factory.CreateDbContext();
        DatabaseInitializer.InitializeAsync(context).GetAwaiter().GetResult();
    }

    public IDbContextFactory<DatabaseContext> Factory { get; }

    public DatabaseContext Open() => Factory.CreateDbContext();

    public void Dispose()
    {
        // An IOException during deletion is swallowed, so a folder still in use doesn't fail the
        // test.
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }
}
