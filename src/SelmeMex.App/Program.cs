using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NLog;
using NLog.Extensions.Logging;
using Velopack;
using Velopack.Locators;
using SelmeMex.Common.Constants;
using SelmeMex.Data;
using SelmeMex.Helper;

namespace SelmeMex.App;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Runs first so that Velopack's install and update hooks are handled before any app code.
        // Auto-apply on startup is off because AppUpdater decides when to apply.
        VelopackApp.Build()
            .SetAutoApplyOnStartup(false)
            .Run();

        Run(args);
    }

    // A second launch by the macOS login agent stands by under launchd instead of
    // exiting. The process only leaves this loop once the running instance is gone,
    // then exits with failure so launchd relaunches the app fresh.
    private static readonly TimeSpan StandByPollInterval = TimeSpan.FromMinutes(1);
    /// <summary>
    /// Sleep after the lock frees up, before exiting for relaunch.
    /// </summary>
    private static readonly TimeSpan StandByHandOffGrace = TimeSpan.FromSeconds(15);

    private static void StandByForRunningInstance(Logger logger)
    {
        logger.Info("Another instance holds the single-instance lock - standing by under launchd to relaunch it if it exits");
        while (true)
        {
            System.Threading.Thread.Sleep(StandByPollInterval);
            using SingleInstanceGuard guard = new("SelmeMex");
            if (guard.IsNewInstance)
            {
                break;
            }
        }

        // Give the departing instance time to finish its exit work before relaunching.
        System.Threading.Thread.Sleep(StandByHandOffGrace);

        logger.Warn("Running instance exited - exiting so launchd relaunches the app");
        LogManager.Shutdown();
        Environment.Exit(1);
    }

    private static void Run(string[] args)
    {
        Logger crashLogger = LogManager.GetCurrentClassLogger();

        // Registered before anything else, so failures during startup are logged and flushed
        // before the process exits.
        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            crashLogger.Fatal(e.ExceptionObject as Exception, "Unhandled exception (IsTerminating={0})", e.IsTerminating);
            SelmeMex.Updates.UpdateGuard.RecordCrash(SelmeMex.Updates.AppVersion.Current);
            LogManager.Shutdown();
            Environment.Exit(1);
        };

        TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            crashLogger.Error(e.Exception, "Unobserved task exception");
            // Marked observed, so an unobserved task fault is only logged.
            e.SetObserved();
        };

        using SingleInstanceGuard instanceGuard = new("SelmeMex");
        // The using declaration holds the lock until Run returns, which covers the whole UI
        // lifetime.
        if (!instanceGuard.IsNewInstance)
        {
            if (AutostartHelper.IsStartedByMacLaunchAgent("SelmeMex"))
            {
                // Login-launch overlapping a still-running instance: stand by instead of
                // exiting so the app stays relaunchable by the login agent.
                StandByForRunningInstance(crashLogger);
            }

            // Only reached by a second launch that did not come from the launch agent, because
            // StandByForRunningInstance exits the process.
            crashLogger.Warn("Startup aborted: another instance already holds the single-instance lock.");
            return;
        }

        // Configured once, before any update call. The update guard keeps its state in the data
        // folder that survives updates.
        SelmeMex.Updates.AppUpdater.Configure(new SelmeMex.Updates.UpdateSettings(
            ApplicationConstant.UpdateFeedUrl,
            DatabasePathProvider.GetUpdateSurvivingAppDataDirectory(),
            ""));

        // A previous update that never started up properly is rolled back first.
        SelmeMex.Updates.AppUpdater.RevertFailedUpdateAsync(crashLogger)
            .GetAwaiter().GetResult();

        // Before the host is built: an available update is applied here and the app
        // restarts into it, while nothing else holds the old files.
        SelmeMex.Updates.AppUpdater.CheckAtLaunchAsync(crashLogger)
            .GetAwaiter().GetResult();

        // The base directory is used when the process path is unavailable.
        string executablePath = Environment.ProcessPath ?? AppContext.BaseDirectory;
        AutostartHelper.EnsureRegistered("SelmeMex", executablePath);
        LinuxTrayHostHelper.EnsureTrayHost();

        // Built only after the launch update check. A restart there happens while no host exists,
        // which is why no stopHost is passed.
        IHost host = AppHost.Build();

        // Initialize the database before the host starts.
        using (IServiceScope migrationScope = host.Services.CreateScope())
        using (DatabaseContext migrationDb = migrationScope.ServiceProvider
                   .GetRequiredService<IDbContextFactory<DatabaseContext>>().CreateDbContext())
        {
            // Blocks synchronously because Main is not async.
            DatabaseInitializer.InitializeAsync(migrationDb).GetAwaiter().GetResult();
        }

        App.Host = host;

        try
        {
            BuildAvaloniaApp()
                .StartWithClassicDesktopLifetime(args);
        }
        finally
        {
            // Stop timers/workers before Dispose; only if the host was started.
            if (App.IsHostStarted)
            {
                // Stops without a timeout. Dispose follows either way.
                host.StopAsync().GetAwaiter().GetResult();
            }

            host.Dispose();
        }
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
