using System.Text.Json;
using Velopack;
using Velopack.Locators;

namespace SelmeMex.Updates;

/// <summary>
/// Tracks whether the most recently applied Velopack update actually started
/// up — and rolls back to the previous version, fully offline, once it's
/// found to have failed.
///
/// Velopack has no native "did the last update's startup succeed?" signal —
/// see <see cref="AppUpdater.RevertFailedUpdateAsync"/>. A marker file in the
/// host's data directory fills that gap:
/// * A pending-update marker is written before applying an update —
///   <see cref="RecordPendingUpdate"/>.
/// * It stays unconfirmed until the app reports that it stayed healthy
///   (<see cref="ConfirmHealthy"/>).
/// * Each launch of the pending version while still unconfirmed counts as a
///   boot attempt. Once <see cref="MaxBootAttempts"/> is reached, or a
///   confirmed version crashes <see cref="MaxCrashesAfterUpdate"/> times within
///   <see cref="CrashWatchPeriod"/>, the previous version is restored from the
///   package saved when the update was applied (see <see cref="PrepareRevert"/>).
/// * A version that was rolled back is remembered (<see cref="BlockVersion"/>)
///   and skipped by later update checks instead of being re-downloaded and
///   re-applied on every poll.
/// </summary>
public static class UpdateGuard
{
    private sealed class Marker
    {
        public string PendingVersion { get; set; } = "";
        public string PreviousVersion { get; set; } = "";
        public int BootAttempts { get; set; }
        /// <summary>How many times this exact update has been downloaded and
        /// applied without being confirmed. Distinct from <see cref="BootAttempts"/>,
        /// which counts launches of an already-applied version.</summary>
        public int ApplyAttempts { get; set; }
        /// <summary>When the most recent <see cref="RecordPendingUpdate"/> for
        /// this exact version happened — the throttle window between
        /// apply attempts runs from here.</summary>
        public DateTime LastApplyUtc { get; set; }
        public bool Confirmed { get; set; }
        public DateTime ConfirmedUtc { get; set; }
        /// <summary>Counts crashes that happen <i>after</i> <see cref="Confirmed"/>
        /// is set, within <see cref="CrashWatchPeriod"/> of confirmation
        /// (see <see cref="RecordCrash"/>).</summary>
        public int Crashes { get; set; }
    }

    /// <summary>How many launches of a not-yet-confirmed (<see cref="Marker.Confirmed"/>
    /// <c>false</c>) pending version are allowed before
    /// <see cref="AppUpdater.RevertFailedUpdateAsync"/> gives up on it and
    /// restores the previous version.</summary>
    private const int MaxBootAttempts = 2;

    /// <summary>How many times a confirmed (<see cref="Marker.Confirmed"/>
    /// <c>true</c>) version is allowed to crash before being rolled back too —
    /// independent of <see cref="Marker.BootAttempts"/>.</summary>
    private const int MaxCrashesAfterUpdate = 3;
    private static readonly TimeSpan CrashWatchPeriod = TimeSpan.FromHours(24);

    private static UpdateSettings Settings => AppUpdater.Settings;

    private static string MarkerPath => Path.Combine(Settings.DataDirectory, Settings.StatePrefix + "update-guard.json");

    /// <summary>
    /// Kept in the host's own data directory (not Velopack's package cache)
    /// so it isn't removed by <see cref="DeleteDownloadedPackages"/>.
    /// </summary>
    private static string RollbackDir => Path.Combine(Settings.DataDirectory, Settings.StatePrefix + "rollback");

    /// <summary>The list of versions that were rolled back on this device,
    /// stored in the host's data directory.</summary>
    private static string BlockedVersionsPath => Path.Combine(Settings.DataDirectory, Settings.StatePrefix + "update-blocked.json");

    // ---- called by AppUpdater.CheckAndApplyAsync ------------------------------

    public static void RecordPendingUpdate(string previousVersion, string newVersion)
    {
        // Another attempt at the same unconfirmed update counts up;
        // anything else starts a fresh marker.
        var marker = Load();
        // The count carries over only for the same unconfirmed from→to pair; a different target or
        // source version resets it to 1.
        var attempts = marker is { PendingVersion: var pv } &&
                       pv == newVersion &&
                       marker.PreviousVersion == previousVersion &&
                       !marker.Confirmed
            ? marker.ApplyAttempts + 1
            : 1;

        // A fresh marker resets BootAttempts, Confirmed and Crashes, so any crash history of the
        // version being left behind is dropped.
        Save(new Marker
        {
            PendingVersion = newVersion,
            PreviousVersion = previousVersion,
            ApplyAttempts = attempts,
            LastApplyUtc = DateTime.UtcNow,
        });
    }

    /// <summary>
    /// How many times <paramref name="targetVersion"/> has been applied, and
    /// when the most recent attempt was, when there's an unconfirmed update
    /// from <paramref name="currentVersion"/> to exactly that
    /// <paramref name="targetVersion"/> — zero otherwise (no marker, already
    /// confirmed, or a different update).
    /// </summary>
    public static int FailedApplyAttempts(string currentVersion, string targetVersion, out DateTime lastAttemptUtc)
    {
        var marker = Load();
        // The attempt budget applies to one exact from→to pair; for example after 1.2 is applied
        // over 1.1 and confirmed, a pending 1.3 reports zero attempts.
        if (marker is null || marker.Confirmed || marker.PreviousVersion != currentVersion || marker.PendingVersion != targetVersion)
        {
            lastAttemptUtc = default;
            return 0;
        }
        lastAttemptUtc = marker.LastApplyUtc;
        return marker.ApplyAttempts;
    }

    /// <summary>
    /// Records that the previous process running <paramref name="currentlyInstalledVersion"/>
    /// ended abnormally. Before confirmation this counts as at least one boot
    /// attempt; after confirmation it counts as a crash if it happened within
    /// <see cref="CrashWatchPeriod"/> of confirmation.
    /// </summary>
    public static void RecordCrash(string currentlyInstalledVersion)
    {
        var marker = Load();
        if (marker is null || marker.PendingVersion != currentlyInstalledVersion)
            return; // no update was in flight — nothing this applies to

        if (!marker.Confirmed)
        {
            // At least one, not an increment: TryGetRevertTarget adds another attempt on the next
            // launch anyway, so with MaxBootAttempts 2 a single crash is enough to trigger a
            // revert.
            marker.BootAttempts = Math.Max(marker.BootAttempts, 1);
        }
        else if (DateTime.UtcNow - marker.ConfirmedUtc <= CrashWatchPeriod)
            marker.Crashes++;

        Save(marker);
    }

    public static bool TryGetRevertTarget(string currentlyInstalledVersion, out string previousVersion)
    {
        previousVersion = "";
        var marker = Load();
        if (marker is null || marker.PendingVersion != currentlyInstalledVersion)
            return false; // no in-progress update for *this* version (normal case)

        if (marker.Confirmed)
        {
            // Already known-good at least once — can still go bad later
            // (see RecordCrash). Too many confirmed crashes → roll back too.
            // Once the watch period is over the marker is no longer needed.
            if (marker.Crashes >= MaxCrashesAfterUpdate)
            {
                previousVersion = marker.PreviousVersion;
                // Cleared before the revert is attempted, so a failed revert is never retried from
                // this marker.
                Clear();
                return true;
            }
            if (DateTime.UtcNow - marker.ConfirmedUtc > CrashWatchPeriod)
                Clear();
            return false;
        }

        // Each unconfirmed launch spends one attempt.
        marker.BootAttempts++;

        if (marker.BootAttempts < MaxBootAttempts)
        {
            Save(marker); // keep the marker, just the count
            return false;
        }

        previousVersion = marker.PreviousVersion;
        Clear();
        return true;
    }

    public static void ConfirmHealthy(string currentlyInstalledVersion)
    {
        var marker = Load();
        // Confirms only once, so ConfirmedUtc stays at the first healthy report and the crash
        // window is not pushed back.
        if (marker is null || marker.PendingVersion != currentlyInstalledVersion || marker.Confirmed) return;

        marker.Confirmed = true;
        marker.ConfirmedUtc = DateTime.UtcNow;
        Save(marker);
    }

    // ---- offline rollback (no network/feed involved) --------------------------

    /// <summary>
    /// Removes every downloaded package of <paramref name="version"/> from
    /// Velopack's package cache, so a retry starts from a clean download.
    /// </summary>
    public static void DeleteDownloadedPackages(IVelopackLocator locator, string version)
    {
        try
        {
            if (locator.PackagesDir is null || !Directory.Exists(locator.PackagesDir)) return;

            // Filenames are matched on "-version-", so "1.2" does not match "1.2.1" packages; both
            // full and delta files for the version are removed.
            foreach (var pkg in Directory.GetFiles(locator.PackagesDir)
                                         .Where(f => Path.GetFileName(f).Contains("-" + version + "-", StringComparison.OrdinalIgnoreCase)))
            {
                try { File.Delete(pkg); } catch { }
            }
        }
        catch { }
    }

    public static void Clear()
    {
        // File.Delete does not throw when the file is missing, so clearing twice does no harm.
        try { File.Delete(MarkerPath); } catch { }
    }

    /// <summary>
    /// Copies the full package of the version about to be replaced (the one
    /// actually running right now) into the rollback cache — called while it's
    /// still known-good, since by the time an update has crashed it could be
    /// too late to find it.
    /// Afterwards deletes any other file in the rollback cache, so this
    /// directory never accumulates more than one package.
    /// Returns whether a copy is now in place.
    /// </summary>
    public static bool SaveRollbackPackage(IVelopackLocator locator, string currentVersion)
    {
        try
        {
            // Requires a full package; when only a delta of the running version is cached, nothing
            // is kept and false is returned.
            if (FindFullPackage(locator, currentVersion) is not { } pkg || locator.PackagesDir is null)
                return false;

            var source = Path.Combine(locator.PackagesDir, pkg.FileName);
            if (!File.Exists(source)) return false;

            Directory.CreateDirectory(RollbackDir);

            var target = Path.Combine(RollbackDir, pkg.FileName);
            // An existing target is reused, so repeated checks on the same version do not copy it
            // again.
            if (!File.Exists(target))
            {
                // Written to a temp name and renamed into place so a copy
                // cut off partway through never looks like a complete
                // rollback package.
                File.Copy(source, target + ".tmp", overwrite: true);
                File.Move(target + ".tmp", target, overwrite: true);
            }

            // Runs after the new copy is in place, so a failed copy never leaves the cache empty
            // of the older package.
            foreach (var old in Directory.GetFiles(RollbackDir).Where(f =>
                         !string.Equals(f, target, StringComparison.OrdinalIgnoreCase)))
            {
                try { File.Delete(old); } catch { }
            }

            return true;
        }
        catch { return false; }
    }

    /// <summary>
    /// Makes sure the package cache has a full package of
    /// <paramref name="previousVersion"/> (copied from the rollback cache if
    /// it's gone) and removes any local package of
    /// <paramref name="failedVersion"/>, so the restart lands on the
    /// previous version. Returns that full package, or <c>null</c> if none
    /// is available.
    /// </summary>
    public static VelopackAsset? PrepareRevert(IVelopackLocator locator, string previousVersion, string failedVersion)
    {
        try
        {
            if (locator.PackagesDir is null) return null;

            // The package in Velopack's cache is preferred; the rollback copy is used only when
            // that one has been pruned.
            if (FindFullPackage(locator, previousVersion) is null && Directory.Exists(RollbackDir))
            {
                var backup = Directory.GetFiles(RollbackDir, "*.nupkg").FirstOrDefault(f =>
                    Path.GetFileName(f).Contains("-" + previousVersion + "-", StringComparison.OrdinalIgnoreCase));
                if (backup is null) return null;
                File.Copy(backup, Path.Combine(locator.PackagesDir, Path.GetFileName(backup)), overwrite: true);
            }

            // The failed version's packages are removed so the restart does not pick the newer
            // package again.
            foreach (var old in locator.GetLocalPackages().Where(p => p.Version.ToString() == failedVersion))
            {
                try { File.Delete(Path.Combine(locator.PackagesDir, old.FileName)); } catch { }
            }

            return FindFullPackage(locator, previousVersion);
        }
        catch { return null; }
    }

    // ---- failed-version blocklist (survives the marker itself being cleared) --

    /// <summary>
    /// Remembers <paramref name="version"/> as one to never download/apply
    /// again. Best-effort: a failure to record it just means a later check
    /// could try it once more.
    /// </summary>
    public static void BlockVersion(string version)
    {
        try
        {
            var set = LoadBlockedVersions();
            // The file is written only when a version is new to the set; an unreadable file is
            // treated as empty and replaced by a set holding this version only.
            if (set.Add(version))
                File.WriteAllText(BlockedVersionsPath, JsonSerializer.Serialize(set));
        }
        catch { }
    }

    public static bool IsBlockedVersion(string version)
        => LoadBlockedVersions().Contains(version);

    private static HashSet<string> LoadBlockedVersions()
    {
        try
        {
            return !File.Exists(BlockedVersionsPath)
                ? []
                : JsonSerializer.Deserialize<HashSet<string>>(File.ReadAllText(BlockedVersionsPath)) ?? [];
        }
        catch { return []; }
    }

    // ---- shared ---------------------------------------------------------------

    private static VelopackAsset? FindFullPackage(IVelopackLocator locator, string version)
        => locator.GetLocalPackages().FirstOrDefault(p =>
               p.Type == VelopackAssetType.Full &&
               p.Version.ToString() == version);

    private static Marker? Load()
    {
        try
        {
            // A corrupt or unreadable marker reads as null, which every caller treats as "no
            // update in flight".
            return File.Exists(MarkerPath)
                ? JsonSerializer.Deserialize<Marker>(File.ReadAllText(MarkerPath))
                : null;
        }
        catch { return null; }
    }

    private static void Save(Marker marker)
    {
        try
        {
            // Failures are ignored, so a marker that can't be written means no revert protection
            // for that update.
            File.WriteAllText(MarkerPath, JsonSerializer.Serialize(marker));
        }
        catch { }
    }
}
