using Microsoft.Extensions.DependencyInjection;
using SelmeMex.Common.Sync;
using SelmeMex.Contracts;

namespace SelmeMex.Service;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the sync services and the background workers that run while the host runs.
    /// The API clients themselves are registered by the caller with their URLs.
    /// </summary>
    public static IServiceCollection AddTimeTrackerBackgroundServices(this IServiceCollection services)
    {
        services.AddSingleton<CurrentUserContext>();
        services.AddSingleton<ITimesheetClient>(sp => sp.GetRequiredService<TimesheetApiClient>());
        services.AddSingleton<ISyncUploadClient>(sp => sp.GetRequiredService<MasterSyncApiClient>());
        services.AddSingleton<TimesheetSyncService>();
        services.AddSingleton<ActivityRestoreService>();
        services.AddSingleton<MasterSyncService>();
        services.AddHostedService(sp => sp.GetRequiredService<MasterSyncService>());
        services.AddHostedService<BatteryReminderService>();

        return services;
    }
}
