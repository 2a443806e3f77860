/*
 * Defines the EF Core model for the time-tracking entities and gives three ways to obtain options
 * for it. Callers such as the pooled factory registration pass options in, EF design-time tooling
 * uses DatabaseContextFactory, and the parameterless constructor relies on the fallback in
 * OnConfiguring. All three read the connection string from DatabasePathProvider, so runtime code,
 * tooling and the fallback open the same file.
 */
using System.Reflection;
using SelmeMex.Data.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using SelmeMex.Domain.Entities;

namespace SelmeMex.Data;

/// <summary>
/// EF Core database context for the time-tracking domain. The default schema is <c>public</c>,
/// column names are lowercased and the entity configurations are applied from this assembly.
/// </summary>
public class DatabaseContext : DbContext
{
    public DatabaseContext()
    {
    }
    public DatabaseContext(DbContextOptions<DatabaseContext> options) : base(options)
    {
    }

    /// <summary>
    /// EF calls this for each new context. IsConfigured is true once the supplied options name a
    /// provider, so the SQLite fallback applies only to a context built without options.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        if (!optionsBuilder.IsConfigured)
        {
            optionsBuilder.UseSqlite(DatabasePathProvider.GetDefaultConnectionString());
        }
    }

    public virtual DbSet<AppUsage> AppUsage { get; set; }
    public virtual DbSet<Reason> Reason { get; set; }
    public virtual DbSet<UserInfo> UserInfo { get; set; }
    public virtual DbSet<UserConfig> UserConfig { get; set; }
    public virtual DbSet<UserActivity> UserActivity { get; set; }
    public virtual DbSet<Config> Config { get; set; }
    public virtual DbSet<DeviceHistory> DeviceHistory { get; set; }
    public virtual DbSet<Project> Project { get; set; }
    public virtual DbSet<TaskTypeMaster> TaskTypeMaster { get; set; }
    public virtual DbSet<Announcement> Announcement { get; set; }
    public virtual DbSet<TimesheetEntry> TimesheetEntry { get; set; }
    public virtual DbSet<DeviceProvisioning> DeviceProvisioning { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.HasDefaultSchema("public");
        modelBuilder.UseLowercaseColumnNames();

        // Picks up every IEntityTypeConfiguration class in this data assembly, so a new
        // configuration class needs no change here.
        modelBuilder.ApplyConfigurationsFromAssembly(Assembly.GetExecutingAssembly());
    }
}

public sealed class DatabaseContextFactory : IDesignTimeDbContextFactory<DatabaseContext>
{
    /// <summary>
    /// The tooling command-line args are not read, so migrations always target the default database
    /// path.
    /// </summary>
    public DatabaseContext CreateDbContext(string[] args)
    {
        var optionsBuilder = new DbContextOptionsBuilder<DatabaseContext>();
        optionsBuilder.UseSqlite(DatabasePathProvider.GetDefaultConnectionString());
        return new DatabaseContext(optionsBuilder.Options);
    }
}
