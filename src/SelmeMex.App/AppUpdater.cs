using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using NLog;
using Velopack;
using Velopack.Locators;
using SelmeMex.Common.Auth;
using SelmeMex.Common.Constants;
using SelmeMex.Data;

namespace SelmeMex.App;

// Checks for a newer Velopack release of this app and, when there is one, downloads it and
// restarts into it — quietly, no UI.
//   • CheckAtLaunchAsync runs at startup, once the single-instance lock is held and before
//     the host is built.
//   • StartDailyChecks runs once the app is up: every 24h it checks and — when a release
//     is ready — applies it by restarting the whole app (host shut down, then
//     ApplyUpdatesAndRestart).
internal static class AppUpdater
{
    /// <summary>
    /// PeriodicTimer's first tick comes one interval after it starts, so the first daily check runs
    /// 24h after StartDailyChecks, not right away.
    /// </summary>
    private static readonly TimeSpan DailyInterval = TimeSpan.FromHours(24);
    private const string MacArm64Channel = "osx-arm64";

    // One update check/apply at a time, launch or daily.
    private static readonly SemaphoreSlim Gate = new(1, 1);

    /// <summary>
    /// Call at startup before the host is built. When a release is available it is
    /// downloaded and applied, and the app restarts into it.
    /// </summary>
    public static Task CheckAtLaunchAsync(Logger logger) => CheckAndApplyAsync(logger, null);

    /// <summary>
    /// Daily background checks while the app runs. The host is shut down before
    /// Velopack applies the update and relaunches the app.
    /// </summary>
    public static void StartDailyChecks(Logger logger, Func<IHost> getHost)
    {
        // Fire-and-forget loop that never ends on its own. CheckAndApplyAsync catches its own
        // failures, so one bad check does not stop later ticks.
        _ = Task.Run(async () =>
        {
            using PeriodicTimer timer = new(DailyInterval);
            while (await timer.WaitForNextTickAsync())
            {
                // getHost is called only when an update is actually applied, so it sees the host
                // as it is at that moment.
                await CheckAndApplyAsync(logger, () => StopHostAsync(getHost()));
            }
        });
    }

    private static async Task CheckAndApplyAsync(Logger logger, Func<Task>? stopHost)
    {
        // With no feed URL, both updating and the boot-time rollback are turned off.
        if (string.IsNullOrWhiteSpace(ApplicationConstant.UpdateFeedUrl))
        {
            return;
        }

        // A zero timeout never waits. An overlapping pass is dropped, not queued.
        if (!await Gate.WaitAsync(0))
        {
            return; // another pass (launch- or daily-triggered) is already checking/applying
        }

        try
        {
            // macOS only: an Intel build running on Apple silicon moves to the arm64 channel.
            bool migrateToArm64 = IsIntelBuildOnAppleSilicon();
            // The arm64 channel may carry a lower version than the running Intel build. Downgrade
            // is allowed here, and the version check further down limits when it is used.
            UpdateManager mgr = migrateToArm64
                ? new UpdateManager(ApplicationConstant.UpdateFeedUrl,
                    new UpdateOptions { ExplicitChannel = MacArm64Channel, AllowVersionDowngrade = true })
                : new UpdateManager(ApplicationConstant.UpdateFeedUrl);
            IVelopackLocator? locator = VelopackLocator.Current;
            // Returning here still reaches the finally, which releases the gate.
            if (!mgr.IsInstalled || locator is null)
            {
                // Not installed (e.g. a development run) — nothing to update.
                return;
            }

            // Versions are compared as strings from here on, both in the marker and in the block
            // list.
            string currentVersion = mgr.CurrentVersion!.ToString();

            // A marker left armed by the previous boot means the current version never
            // started up successfully.
            if (UpdateGuard.TryGetRevertTarget(currentVersion, out string? revertTo))
            {
                // Set the bad version aside so the updater does not apply it again.
                UpdateGuard.BlockVersion(currentVersion);
                // The rollback runs before any update check, so a broken version is left even when
                // the feed has nothing newer. If no package can be found, the version stays
                // blocked and the normal check continues.
                VelopackAsset? revert = UpdateGuard.PrepareRevert(locator, revertTo, currentVersion);
                if (revert is not null)
                {
                    logger.Warn("Update to {Bad} never started successfully - reverting to last known-good {Good}", currentVersion, revertTo);
                    await RestartIntoAsync(mgr, revert, stopHost);
                    return;
                }

                logger.Error("Update to {Bad} never started successfully, but no package of {Good} is kept - cannot auto-revert", currentVersion, revertTo);
            }

            UpdateInfo? update = await mgr.CheckForUpdatesAsync();
            if (update is null)
            {
                return; // already on the newest release
            }

            string newVersion = update.TargetFullRelease.Version!.ToString();

            // An Intel build stays on Intel until the arm64 release catches up.
            if (migrateToArm64 && update.TargetFullRelease.Version < mgr.CurrentVersion)
            {
                logger.Warn("Apple silicon build {Version} is older than this Intel build {Current} - staying on Intel until it catches up", newVersion, currentVersion);
                return;
            }

            // Never apply a version that already failed to start on this device.
            if (UpdateGuard.IsBlockedVersion(newVersion))
            {
                logger.Warn("Update {Version} is available but was rolled back on this device after it failed to start - skipping it until a newer release", newVersion);
                return;
            }

            // Keep the running version's full package so a failed update can be reverted.
            if (!UpdateGuard.SaveRollbackPackage(locator, currentVersion))
            {
                logger.Warn("No local package of the running version {Version} to keep - a failed update to {New} couldn't be reverted automatically", currentVersion, newVersion);
            }

            logger.Info("Update {Version} available - downloading", newVersion);
            await mgr.DownloadUpdatesAsync(update);
            // When the target version equals the running one, which can happen on a channel
            // switch, no marker is recorded. Recording one would make the rollback target the same
            // version.
            if (newVersion != currentVersion)
            {
                UpdateGuard.RecordPendingUpdate(currentVersion, newVersion);
            }

            await RestartIntoAsync(mgr, update.TargetFullRelease, stopHost);
        }
        catch (Exception ex)
        {
            // Server unreachable, request timed out, or transient download failure — stay on
            // the current version and retry on the next check.
            logger.Warn(ex, "Update check skipped — server unreachable or request failed");
        }
        finally
        {
            // Runs on every path after the gate was taken, including the early returns.
            Gate.Release();
        }
    }

    /// <summary>
    /// Absolute macOS library path. It is only called after the IsMacOS check below.
    /// </summary>
    [DllImport("/usr/lib/libSystem.dylib")]
    private static extern int sysctlbyname(string name, ref int oldp, ref nint oldlenp, nint newp, nint newlen);

    /// <summary>
    /// macOS only: true when the running Intel build is translated on Apple silicon
    /// (sysctl.proc_translated is 1 under Rosetta). Always false off macOS and on
    /// non-x64 processes.
    /// </summary>
    private static bool IsIntelBuildOnAppleSilicon()
    {
        if (!OperatingSystem.IsMacOS() || RuntimeInformation.ProcessArchitecture != Architecture.X64)
        {
            return false;
        }

        try
        {
            int translated = 0;
            // In/out byte count for the output buffer.
            nint size = sizeof(int);
            // Any non-zero return, for example when the name is unknown, is treated as not
            // translated.
            return sysctlbyname("sysctl.proc_translated", ref translated, ref size, 0, 0) == 0
                   && translated == 1;
        }
        catch
        {
            // A failed native call, such as the library failing to load, counts as not translated.
            return false;
        }
    }

    /// <summary>
    /// The host is stopped, then logs are flushed, then the update is applied. Logging after
    /// LogManager.Shutdown would be lost.
    /// </summary>
    private static async Task RestartIntoAsync(UpdateManager mgr, VelopackAsset asset, Func<Task>? stopHost)
    {
        if (stopHost is not null)
        {
            await stopHost(); // host down first → files unlocked for the apply
        }

        LogManager.Shutdown(); // flush logs before the process goes away
        mgr.ApplyUpdatesAndRestart(asset); // applies + restarts into the new version
    }

    /// <summary>
    /// host is null when getHost runs before App.Host is set. Stopping is limited to 15s and any
    /// failure, including the timeout, is swallowed so a hung service cannot block the update.
    /// </summary>
    private static async Task StopHostAsync(IHost? host)
    {
        if (host is null)
        {
            return;
        }

        try
        {
            using CancellationTokenSource timeout = new(TimeSpan.FromSeconds(15));
            await host.StopAsync(timeout.Token);
        }
        catch
        {
            // Proceed with the restart regardless.
        }
    }
}
