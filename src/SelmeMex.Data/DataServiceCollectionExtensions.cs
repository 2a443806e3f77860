/*
 * Registers a pooled factory for DatabaseContext that opens the SQLite database at the connection
 * string DatabasePathProvider resolves.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace SelmeMex.Data;

public static class DataServiceCollectionExtensions
{
    public static IServiceCollection AddTimeTrackerData(this IServiceCollection services)
    {
        services.AddPooledDbContextFactory<DatabaseContext>(options =>
            options.UseSqlite(DatabasePathProvider.GetDefaultConnectionString()));

        return services;
    }

}
