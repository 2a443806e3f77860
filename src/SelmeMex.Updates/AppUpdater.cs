using System.Runtime.InteropServices;
using NLog;
using Velopack;
using Velopack.Locators;

namespace SelmeMex.Updates;

/// <summary>
/// Self-update against a Velopack feed. Hosts call
/// <see cref="CheckAtLaunchAsync"/> once at startup and
/// <see cref="StartDailyChecks"/> to keep it going (<see cref="CheckInterval"/>).
///
/// Channels: by default the feed's default channel is used. An Intel build
/// running under Rosetta translation on an Apple-silicon Mac switches to the
/// dedicated <c>osx-arm64</c> channel instead (see <see cref="IsIntelBuildOnAppleSilicon"/>).
///
/// A per-host callback (<see cref="UpdateSettings.BeforeRestart"/>) runs right
/// before <c>ApplyUpdatesAndRestart</c> so tracking can stop cleanly.
/// </summary>
public static class AppUpdater
{
    /// <summary>
    /// Starts with an empty feed URL, so until Configure runs every check returns early as "nothing
    /// to check", and state files land in the base directory with no prefix.
    /// </summary>
    internal static UpdateSettings Settings { get; private set; } =
        new("", AppContext.BaseDirectory, "", null);

    private static readonly TimeSpan CheckInterval = TimeSpan.FromHours(24);

    // If a check could not reach the feed, don't wait a full day
    // for the next one — see StartDailyChecks.
    private static readonly TimeSpan RetryAfterFailure = TimeSpan.FromMinutes(5);
    /// <summary>
    /// How often the daily loop wakes to compare against its next due time; a failed check can
    /// therefore be retried up to one poll later than RetryAfterFailure alone suggests.
    /// </summary>
    private static readonly TimeSpan PollInterval = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Read by StartDailyChecks to choose its first delay; it stays false if CheckAtLaunchAsync was
    /// never awaited, so the first daily check then comes after a few minutes.
    /// </summary>
    private static bool _launchCheckSucceeded;

    /// <summary>Lets only one update check or revert run at a time.</summary>
    private static readonly SemaphoreSlim Gate = new(1, 1);

    /// <summary>How many times a given update version may fail to apply before
    /// the updater stops retrying it until a full <see cref="CheckInterval"/>
    /// has passed since the last attempt.</summary>
    private const int MaxApplyAttempts = 3;

    /// <summary>The Apple-silicon Mac update channel.</summary>
    private const string MacArm64Channel = "osx-arm64";

    /// <summary>Wire into the app startup:
    /// <c>AppUpdater.Configure(settings with { BeforeRestart = … })</c>.</summary>
    public static void Configure(UpdateSettings settings) => Settings = settings;

    /// <summary>
    /// Marks the running version as healthy once <paramref name="delay"/> has passed
    /// (see <see cref="UpdateGuard.ConfirmHealthy"/>). Runs in the background.
    /// </summary>
    public static void ConfirmHealthyAfterDelay(TimeSpan delay)
        => _ = Task.Run(async () =>
        {
            // A crash or restart before this delay ends leaves the marker unconfirmed, so the next
            // launch counts as a boot attempt.
            await Task.Delay(delay);
            UpdateGuard.ConfirmHealthy(AppVersion.Current);
        });

    /// <summary>
    /// If the previous launch applied an update that never confirmed health or
    /// kept crashing (see <see cref="UpdateGuard"/>), this restarts into the
    /// prior version from a locally kept package — no user action required.
    /// Runs under the update gate, so it can't race a concurrent normal update.
    /// </summary>
    public static async Task RevertFailedUpdateAsync(NLog.Logger logger)
    {
        // Zero timeout: if a check holds the gate, this launch's revert is skipped rather than
        // queued.
        if (!await Gate.WaitAsync(0)) return; // another check already running
        try
        {
            IVelopackLocator? locator = VelopackLocator.IsCurrentSet ? VelopackLocator.Current : null;
            if (locator?.PackagesDir is null) return;

            // With no feed configured the local packages directory serves as the source, since the
            // revert only needs locally kept packages.
            var mgr = new UpdateManager(string.IsNullOrWhiteSpace(Settings.FeedUrl)
                ? locator.PackagesDir
                : Settings.FeedUrl);

            if (!mgr.IsInstalled || mgr.CurrentVersion is null) return;
            var current = mgr.CurrentVersion.ToString();

            // Side effect: for an unconfirmed pending version this spends one boot attempt and
            // saves the marker even when it returns false.
            if (!UpdateGuard.TryGetRevertTarget(current, out var target)) return;

            // Remember the failing update before doing anything else, so a
            // later check can't immediately re-apply it as though
            // it were a normal new release.
            UpdateGuard.BlockVersion(current);

            // Reached only after the marker was cleared, so with no package found here the version
            // stays blocked and a later launch will not try this revert again.
            var lastGood = UpdateGuard.PrepareRevert(locator, target, current);
            if (lastGood is null)
            {
                logger.Error("Update to {Bad} failed (never started up properly, or kept crashing), but no package of {Good} is kept - cannot auto-revert",
                    current, target);
                return;
            }

            logger.Warn("Update to {Bad} failed (never started up properly, or kept crashing) - reverting to last known-good {Good}",
                current, target);
            // No stopHost here because this runs before the host is up.
            await RestartIntoAsync(mgr, lastGood, stopHost: null);
        }
        catch (Exception ex) { logger.Warn(ex, "Checking for a failed update skipped"); }
        finally { Gate.Release(); }
    }

    /// <summary>
    /// Run once when the host starts, before anything else is set up. If an
    /// update is installed this restarts the host into it.
    /// </summary>
    public static async Task CheckAtLaunchAsync(NLog.Logger logger)
        => _launchCheckSucceeded = await CheckAndApplyAsync(logger, stopHost: null);

    /// <summary>
    /// Starts the in-app daily check in the background.
    /// </summary>
    public static void StartDailyChecks(NLog.Logger logger, Func<Task> stopApp)
        => _ = Task.Run(async () =>
        {
            // If the startup check did reach the feed, the next one is a day away —
            // otherwise a feed that is down right now is retried in minutes, not tomorrow.
            var nextCheckUtc = DateTime.UtcNow + (_launchCheckSucceeded ? CheckInterval : RetryAfterFailure);

            using var timer = new PeriodicTimer(PollInterval);
            while (await timer.WaitForNextTickAsync())
            {
                if (DateTime.UtcNow < nextCheckUtc) continue;

                var succeeded = await CheckAndApplyAsync(logger,
                    stopHost: stopApp is not null ? () => StopSafelyAsync(stopApp) : null);
                nextCheckUtc = DateTime.UtcNow + (succeeded ? CheckInterval : RetryAfterFailure);
            }
        });

    /// <param name="stopHost">What to do to stop the host cleanly before handing over
    /// to the installer, or <c>null</c> when the app is not running yet.</param>
    private static async Task<bool> CheckAndApplyAsync(NLog.Logger logger, Func<Task>? stopHost)
    {
        // Returning true means the next check is a full interval away; only exceptions count as
        // failures that trigger the short retry.
        if (string.IsNullOrWhiteSpace(Settings.FeedUrl)) return true; // nothing to check — not a failure
        // Also true, so an overlapping check does not cause a retry in minutes.
        if (!await Gate.WaitAsync(0)) return true; // another check already running
        try
        {
            // An Intel build running on Apple silicon reads the arm64 channel instead.
            bool migrateToArm64 = IsIntelBuildOnAppleSilicon();
            var mgr = new UpdateManager(Settings.FeedUrl, CreateOptions(migrateToArm64, fullPackageOnly: false));
            var locator = VelopackLocator.Current;
            // Not running from a Velopack install (for example a development build), so there is
            // nothing to update.
            if (!mgr.IsInstalled || locator is null)
            {
                logger.Info("Not running from an installed package - no update applied");
                return true;
            }
            var currentVersion = mgr.CurrentVersion.ToString();
            var update = await mgr.CheckForUpdatesAsync();
            if (update is null) return true; // no release available

            // The full release's version is what the blocklist, the marker and the attempt budget
            // key on.
            var newVersion = update.TargetFullRelease.Version.ToString();

            // Downgrades are allowed on the arm64 channel, but an Apple-silicon
            // release older than the running Intel build must not replace it.
            if (migrateToArm64 && update.TargetFullRelease.Version < mgr.CurrentVersion)
            {
                logger.Warn("Apple silicon build {Version} is older than this Intel build {Current} - staying on Intel until it catches up",
                    newVersion, currentVersion);
                return true;
            }

            // A release that already failed on this device and was rolled back
            // (see RevertFailedUpdateAsync). Don't re-download/re-apply it —
            // wait for the next published version instead.
            if (UpdateGuard.IsBlockedVersion(newVersion))
            {
                logger.Warn("Update {Version} is available but was rolled back on this device after it failed to start - skipping it until a newer release",
                    newVersion);
                return true;
            }

            // A previous attempt to apply this exact version never completed.
            // Once the attempt budget is spent, wait a full check interval
            // since the last attempt instead of retrying on every poll.
            var failedAttempts = UpdateGuard.FailedApplyAttempts(currentVersion, newVersion, out var lastApplyUtc);
            if (failedAttempts > 0)
            {
                // Example: three failed applies, with the last at 09:00 UTC, means every poll is
                // skipped until 09:00 UTC the next day; after that one more attempt is allowed and
                // the count goes on to four.
                if (failedAttempts >= MaxApplyAttempts && DateTime.UtcNow - lastApplyUtc < CheckInterval)
                {
                    logger.Warn("Update {Version} failed to apply {Attempts} times - next try after {Next:u}",
                        newVersion, failedAttempts, lastApplyUtc + CheckInterval);
                    return true;
                }

                logger.Warn("Update {Version} didn't apply last time (attempt {Attempts}) - retrying with the full package",
                    newVersion, failedAttempts);
                // Start the retry from a clean package cache for this version.
                UpdateGuard.DeleteDownloadedPackages(locator, newVersion);
                // Re-check with full packages only, so the retry doesn't
                // download and apply the same delta again.
                mgr = new UpdateManager(Settings.FeedUrl, CreateOptions(migrateToArm64, fullPackageOnly: true));
                // The full-only check may return null when no full package is offered, which ends
                // this attempt quietly.
                update = await mgr.CheckForUpdatesAsync();
                if (update is null) return true;
            }

            // Save a full-package copy of what's about to be replaced, in case
            // the update turns out to crash — PrepareRevert needs this to
            // reinstall it offline.
            if (!UpdateGuard.SaveRollbackPackage(locator, currentVersion))
            {
                logger.Warn("No local package of the running version {Version} to keep - a failed update to {New} couldn't be reverted automatically",
                    currentVersion, newVersion);
            }

            logger.Info("Update {Version} available - downloading", newVersion);
            // The download finishes before the marker is written, so a failed download leaves the
            // apply count unchanged.
            await mgr.DownloadUpdatesAsync(update);

            // Record before restarting into it — Velopack has no native
            // "did the previous launch succeed?" signal, so this marker is how
            // RevertFailedUpdateAsync tells an unconfirmed update from a
            // confirmed one.
            if (newVersion != currentVersion)
                UpdateGuard.RecordPendingUpdate(currentVersion, newVersion);

            // When a host is running, the process normally ends here, so the return below is
            // reached only after an apply failure with no host, which the catch turns into false.
            await RestartIntoAsync(mgr, update.TargetFullRelease, stopHost);
        }
        catch (Exception ex) { logger.Warn(ex, "Update check skipped — server unreachable or request failed"); return false; }
        finally { Gate.Release(); }
        // Reached when ApplyUpdatesAndRestart returned without ending the process.
        return true;
    }

    /// <summary>Builds the Velopack options for one update check.</summary>
    private static UpdateOptions CreateOptions(bool migrateToArm64, bool fullPackageOnly)
    {
        var options = migrateToArm64
            ? new UpdateOptions { ExplicitChannel = MacArm64Channel, AllowVersionDowngrade = true }
            : new UpdateOptions();
        if (fullPackageOnly)
            options.MaximumDeltasBeforeFallback = -1;
        return options;
    }

    /// <summary>True for an Intel-architecture process translated by Rosetta on
    /// Apple silicon. Such a build moves to the <c>osx-arm64</c> channel.</summary>
    private static bool IsIntelBuildOnAppleSilicon()
    {
        if (!OperatingSystem.IsMacOS() || RuntimeInformation.ProcessArchitecture != Architecture.X64)
            return false;

        // sysctl.proc_translated is 1 only for a process Rosetta 2 translated.
        try
        {
            int translated = 0;
            nint size = sizeof(int);
            // A non-zero return (for example the key is unknown on older macOS) is treated as
            // native execution.
            return sysctlbyname("sysctl.proc_translated", ref translated, ref size, 0, 0) == 0
                   && translated == 1;
        }
        catch { return false; }
    }

    [DllImport("/usr/lib/libSystem.dylib")]
    private static extern int sysctlbyname(string name, ref int oldp, ref nint oldlenp, nint newp, nint newlen);

    /// <summary>
    /// Stops the host before an update, but gives up after 15 seconds so a
    /// wedged host can't block the update.
    /// </summary>
    private static async Task StopSafelyAsync(Func<Task> stopApp)
    {
        // After 15 seconds the stop task is abandoned, not cancelled, so the host may still be
        // shutting down while the installer starts.
        try { await stopApp().WaitAsync(TimeSpan.FromSeconds(15)); }
        catch { } // the update must not be derailed by it
    }

    /// <param name="stopHost">Runs right before handing over to the installer, after
    /// the new files are on disk. Null when the app is not running yet.</param>
    private static async Task RestartIntoAsync(UpdateManager mgr, VelopackAsset asset, Func<Task>? stopHost)
    {
        // Awaited before BeforeRestart and the log flush, so the host's own shutdown logging is
        // flushed too.
        if (stopHost is not null) await stopHost();

        try { Settings.BeforeRestart?.Invoke(); } catch { /* a host must never block the update */ }

        // ApplyUpdatesAndRestart ends the process, so flush anything still
        // buffered in the log targets first.
        LogManager.Flush(TimeSpan.FromSeconds(5));

        try { mgr.ApplyUpdatesAndRestart(asset); }
        catch (Exception ex) when (stopHost is not null)
        {
            // Tracking is already stopped — exit with a non-zero code so the
            // agent is restarted and picks up again.
            LogManager.GetCurrentClassLogger()
                .Error(ex, "Applying update {Version} failed after tracking was stopped - exiting so the agent is restarted", asset.Version);
            // Shutdown flushes the error above before Exit, which would otherwise drop buffered
            // log entries.
            LogManager.Shutdown();
            Environment.Exit(1);
        }
    }
}
