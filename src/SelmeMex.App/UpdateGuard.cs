using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Velopack;
using Velopack.Locators;
using SelmeMex.Common.Auth;
using SelmeMex.Common.Constants;
using SelmeMex.Data;

namespace SelmeMex.App;

// Boot-time update rollback. The update is recorded while the old version is still running
// (so it survives the restart); if the new version reports healthy, the marker is cleared;
// if the new version never gets that far, the next boot finds the marker left behind and
// rolls back to the previous version.

/// <summary>
/// Machine-local marker driving the boot-time rollback described above. Stored in an
/// app-data directory that survives updates, so it is still readable after an update
/// has been applied.
/// </summary>
internal static class UpdateGuard
{
    /// <summary>
    /// Serialized as JSON to update-guard.json. At most one pending update is tracked at a time,
    /// and each record overwrites the previous one.
    /// </summary>
    private sealed class Marker
    {
        public string PendingVersion { get; set; } = "";
        public string PreviousVersion { get; set; } = "";
        /// <summary>Boots on a marker for PendingVersion that have not confirmed healthy yet.</summary>
        public int BootAttempts { get; set; }
    }

    /// <summary>
    /// How many boots a marker is tolerated for before it is treated as a boot-time
    /// failure — the first boot on the new version is expected to see the marker; a
    /// second means the previous boot died before it could confirm healthy.
    /// </summary>
    private const int MaxBootAttempts = 2;

    /// <summary>
    /// Re-evaluated on every access, as are the paths derived from it.
    /// </summary>
    private static string AppDataDir => DatabasePathProvider.GetUpdateSurvivingAppDataDirectory();
    private static string MarkerPath => Path.Combine(AppDataDir, "update-guard.json");
    private static string BlockedVersionsPath => Path.Combine(AppDataDir, "update-blocked.json");

    // Copy of the last known-good full package, kept for a boot-time revert.
    private static string RollbackDir => Path.Combine(AppDataDir, "rollback");

    /// <summary>
    /// Records that a boot check should roll back if the new version never confirms healthy.
    /// 'previousVersion' is the running version (the rollback target); 'newVersion' the
    /// downloaded one.
    /// </summary>
    public static void RecordPendingUpdate(string previousVersion, string newVersion)
        => Save(new Marker { PendingVersion = newVersion, PreviousVersion = previousVersion, BootAttempts = 0 });

    /// <summary>
    /// Bumps the boot counter on a pending marker for 'currentlyInstalledVersion'. Returns
    /// true once that marker has been seen on MaxBootAttempts boots, and hands back the
    /// version to roll back to.
    /// </summary>
    public static bool TryGetRevertTarget(string currentlyInstalledVersion, out string previousVersion)
    {
        previousVersion = "";
        Marker? marker = Load();
        // A marker written for another version is left in place and not counted.
        if (marker is null || marker.PendingVersion != currentlyInstalledVersion)
        {
            return false; // no marker, or it was left for a different version — not ours
        }

        // Worked example: RecordPendingUpdate sets 0. The first boot on the new version makes it 1
        // (< 2), which is saved. If that boot never reaches ConfirmHealthy, the next boot makes it
        // 2 and the method returns the previous version.
        marker.BootAttempts++;
        if (marker.BootAttempts < MaxBootAttempts)
        {
            Save(marker); // first boot on the new version — give it a chance to confirm
            return false;
        }

        previousVersion = marker.PreviousVersion;
        // Cleared before the revert is attempted, so a revert that fails does not trigger again on
        // the next boot.
        Clear();
        return true;
    }

    /// <summary>
    /// Called once the new version has started successfully. Clears the marker.
    /// </summary>
    public static void ConfirmHealthy(string currentlyInstalledVersion)
    {
        Marker? marker = Load();
        // A marker for a different version is left untouched.
        if (marker is not null && marker.PendingVersion == currentlyInstalledVersion)
        {
            Clear();
        }
    }

    public static void Clear()
    {
        // File.Delete does not throw for a missing file. Other failures are ignored.
        try { File.Delete(MarkerPath); } catch { /* best-effort */ }
    }

    /// <summary>
    /// Copies the running version's full package into the rollback directory and removes
    /// any other files there. Returns false when the package could not be secured.
    /// </summary>
    public static bool SaveRollbackPackage(IVelopackLocator locator, string currentVersion)
    {
        try
        {
            // Only a full package can be restored on its own. Delta packages are ignored.
            VelopackAsset? running = FindFullPackage(locator, currentVersion);
            if (running is null || locator.PackagesDir is null)
            {
                return false;
            }

            string source = Path.Combine(locator.PackagesDir, running.FileName);
            if (!File.Exists(source))
            {
                return false;
            }

            Directory.CreateDirectory(RollbackDir);
            string target = Path.Combine(RollbackDir, running.FileName);
            // An existing copy is reused. Copying to .tmp and then moving means a partial copy
            // never carries the final name.
            if (!File.Exists(target))
            {
                File.Copy(source, target + ".tmp", true);
                File.Move(target + ".tmp", target, true);
            }

            // Only the current package stays. Older copies and leftover .tmp files are removed.
            foreach (string stale in Directory.GetFiles(RollbackDir).Where(f => !string.Equals(f, target, StringComparison.OrdinalIgnoreCase)))
            {
                try { File.Delete(stale); } catch { /* best-effort */ }
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Boot-time revert: puts a full package of the known-good version into the local
    /// packages dir (from the rollback copy when it is not there already), removes the
    /// failed version's packages and returns the known-good asset.
    /// </summary>
    public static VelopackAsset? PrepareRevert(IVelopackLocator locator, string previousVersion, string failedVersion)
    {
        try
        {
            if (locator.PackagesDir is null)
            {
                return null;
            }

            VelopackAsset? cached = FindFullPackage(locator, previousVersion);
            if (cached is null && Directory.Exists(RollbackDir))
            {
                // Matched by '-version-' in the file name, for example '-1.2.0-'. Only *.nupkg
                // files are considered, so .tmp leftovers are skipped.
                string? copy = Directory.GetFiles(RollbackDir, "*.nupkg")
                    .FirstOrDefault(f => Path.GetFileName(f).Contains("-" + previousVersion + "-", StringComparison.OrdinalIgnoreCase));
                if (copy is null)
                {
                    return null; // no copy on this machine
                }

                // Overwrites any file of the same name in the packages dir.
                File.Copy(copy, Path.Combine(locator.PackagesDir, Path.GetFileName(copy)), true);
            }

            // Remove the failed version's packages from the packages dir.
            foreach (VelopackAsset asset in locator.GetLocalPackages().Where(p => p.Version.ToString() == failedVersion))
            {
                // Removing the failed version keeps the locator from offering it as a local
                // package.
                try { File.Delete(Path.Combine(locator.PackagesDir, asset.FileName)); } catch { /* best-effort */ }
            }

            // Looked up again so the returned asset comes from the locator's listing. If the
            // copied file is not listed, null is returned.
            return FindFullPackage(locator, previousVersion);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Marks a version as failed-to-boot so the update check will not download and
    /// apply it again.
    /// </summary>
    public static void BlockVersion(string version)
    {
        try
        {
            HashSet<string> blocked = LoadBlockedVersions();
            // Add returns false for a version that is already listed, and the file is not
            // rewritten.
            if (blocked.Add(version))
            {
                File.WriteAllText(BlockedVersionsPath, JsonSerializer.Serialize(blocked));
            }
        }
        catch
        {
            // best-effort — worst case is the update being re-offered once more next check
        }
    }

    public static bool IsBlockedVersion(string version) => LoadBlockedVersions().Contains(version);

    private static HashSet<string> LoadBlockedVersions()
    {
        try
        {
            // A missing or unreadable file yields an empty set, so nothing is blocked.
            return File.Exists(BlockedVersionsPath)
                ? JsonSerializer.Deserialize<HashSet<string>>(File.ReadAllText(BlockedVersionsPath)) ?? new HashSet<string>()
                : new HashSet<string>();
        }
        catch
        {
            return new HashSet<string>();
        }
    }

    /// <summary>
    /// The first full package whose version string matches exactly.
    /// </summary>
    private static VelopackAsset? FindFullPackage(IVelopackLocator locator, string version)
        => locator.GetLocalPackages().FirstOrDefault(
            p => p.Type == VelopackAssetType.Full && p.Version.ToString() == version);

    private static Marker? Load()
    {
        try
        {
            return File.Exists(MarkerPath)
                ? JsonSerializer.Deserialize<Marker>(File.ReadAllText(MarkerPath))
                : null;
        }
        catch
        {
            return null; // corrupt/unreadable marker — treat as absent rather than crashing boot
        }
    }

    private static void Save(Marker marker)
    {
        // A failed save is silent. A lost marker means no boot-time rollback for that update.
        try { File.WriteAllText(MarkerPath, JsonSerializer.Serialize(marker)); } catch { /* best-effort */ }
    }
}
