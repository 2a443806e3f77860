/*
 * Builds the unstarted generic host that the desktop app runs on. It fixes the content root and
 * environment, swaps logging over to NLog, and registers data access, the platform service, the
 * API and notification clients, the window manager and the background services. The clients read
 * their endpoint URLs from configuration only when they are first resolved.
 */
using System;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog;
using NLog.Extensions.Logging;
using Velopack;
using Velopack.Locators;
using SelmeMex.Common.Auth;
using SelmeMex.Common.DeviceProvisioning;
using SelmeMex.Common.Notify;
using SelmeMex.Common.Sync;
using SelmeMex.App;
using SelmeMex.Data;
using SelmeMex.Helper;
using SelmeMex.Helper.Platform;
using SelmeMex.Service;
using SelmeMex.ViewModel;

namespace SelmeMex.App;

public static class AppHost
{
    // Used when the DOTNET_ENVIRONMENT environment variable is unset or empty.
    private const string DefaultEnvironmentName = "Production";

    public static IHost Build()
    {
        // With the content root at the executable's folder, appsettings.json and
        // appsettings.{environment}.json load from there whatever the working directory is.
        // DOTNET_ENVIRONMENT=Development selects appsettings.Development.json, while an unset or
        // empty variable gives Production.
        HostApplicationBuilder builder = Host.CreateApplicationBuilder(
            new HostApplicationBuilderSettings
            {
                ContentRootPath = AppContext.BaseDirectory,

                EnvironmentName = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT")
                    is { Length: > 0 } envFromVariable
                        ? envFromVariable
                        : DefaultEnvironmentName
            });

        // Removing the default providers first leaves NLog as the only logging sink.
        builder.Logging.ClearProviders();
        builder.Logging.AddNLog();

        builder.Services.AddTimeTrackerData();
        builder.Services.AddSingleton<IPlatformService>(_ => PlatformServiceFactory.Create());
        // The factory runs on first resolution, so a missing Api:BaseUrl surfaces then as an
        // InvalidOperationException, not during Build.
        builder.Services.AddSingleton(_ => new AuthApiClient(
            builder.Configuration["Api:BaseUrl"] ?? throw new InvalidOperationException(
                $"Missing required configuration value 'Api:BaseUrl' (see appsettings.json / appsettings.{builder.Environment.EnvironmentName}.json).")));
        builder.Services.AddSingleton(_ => new MasterSyncApiClient(
            builder.Configuration["Api:BaseUrl"] ?? throw new InvalidOperationException(
                $"Missing required configuration value 'Api:BaseUrl' (see appsettings.json / appsettings.{builder.Environment.EnvironmentName}.json).")));
        builder.Services.AddSingleton(_ => new TimesheetApiClient(
            builder.Configuration["Api:BaseUrl"] ?? throw new InvalidOperationException(
                $"Missing required configuration value 'Api:BaseUrl' (see appsettings.json / appsettings.{builder.Environment.EnvironmentName}.json).")));
        builder.Services.AddSingleton(_ => new DeviceProvisioningApiClient(
            builder.Configuration["Api:BaseUrl"] ?? throw new InvalidOperationException(
                $"Missing required configuration value 'Api:BaseUrl' (see appsettings.json / appsettings.{builder.Environment.EnvironmentName}.json).")));
        builder.Services.AddSingleton(_ => new ScreenshotApiClient(
            builder.Configuration["Api:BaseUrl"] ?? throw new InvalidOperationException(
                $"Missing required configuration value 'Api:BaseUrl' (see appsettings.json / appsettings.{builder.Environment.EnvironmentName}.json).")));

        // The notification hub uses its own setting, Api:SchedulerUrl, with the same resolve-time
        // check.
        builder.Services.AddSingleton(_ => new NotifyHubClient(
            builder.Configuration["Api:SchedulerUrl"] ?? throw new InvalidOperationException(
                $"Missing required configuration value 'Api:SchedulerUrl' (see appsettings.json / appsettings.{builder.Environment.EnvironmentName}.json).")));

        builder.Services.AddSingleton<WindowManager>();
        // These forwarding registrations hand out the one WindowManager instance for all three
        // interfaces. Mapping each interface to WindowManager directly would create separate
        // instances.
        builder.Services.AddSingleton<IIdlePromptService>(sp => sp.GetRequiredService<WindowManager>());
        builder.Services.AddSingleton<IPopupTestService>(sp => sp.GetRequiredService<WindowManager>());
        builder.Services.AddSingleton<ILocalReminderService>(sp => sp.GetRequiredService<WindowManager>());
        builder.Services.AddTimeTrackerBackgroundServices();

        // Build only assembles the host and its container; nothing is started here.
        return builder.Build();
    }
}
