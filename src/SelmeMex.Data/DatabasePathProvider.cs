namespace SelmeMex.Data;

/// <summary>
/// Resolves the SQLite database file location.
/// 
/// • Windows (installed): <c>%LOCALAPPDATA%\SelmeMexData\xtstimechamp.db</c> — outside the install folder,
///   which the updater replaces on upgrade. Data still found in the install folder is moved out on first use.
/// • Windows (not installed): the application folder.
/// • macOS / Linux: <c>LocalApplicationData/SelmeMex/xtstimechamp.db</c>
/// </summary>
public static class DatabasePathProvider
{
    public const string DatabaseFileName = "xtstimechamp.db";

    /// <summary>
    /// Guards _moveChecked so only one thread per process runs the install-folder move.
    /// </summary>
    private static readonly object MoveLock = new();
    private static bool _moveChecked;

    public static string GetDefaultDatabasePath()
    {
        var directory = GetUpdateSurvivingAppDataDirectory();
        var persistentPath = Path.Combine(directory, DatabaseFileName);
        MigrateLegacyDatabaseIfNeeded(directory, persistentPath);
        return persistentPath;
    }

    public static string GetDefaultConnectionString() =>
        $"Data Source={GetDefaultDatabasePath()}";

    /// <summary>
    /// Returns the durable directory and, on the first call per process, moves data that an older
    /// build left in the Velopack install folder (wiped on every update).
    /// </summary>
    public static string GetUpdateSurvivingAppDataDirectory()
    {
        var persistentDir = GetAppDataDirectoryPath();
        lock (MoveLock)
        {
            if (!_moveChecked)
            {
                // Set before the move, so a failed or partial move is not retried in this process;
                // the next start tries again.
                _moveChecked = true;
                if (OperatingSystem.IsWindows())
                {
                    var installRoot = GetVelopackRootDirectory();
                    if (installRoot != null)
                        MoveDataOutOfInstallFolder(installRoot, persistentDir);
                }
            }
        }

        return persistentDir;
    }

    static string? GetVelopackRootDirectory()
    {
        // Trailing separators are trimmed, otherwise GetFileName would return an empty string and
        // "current" would never match.
        var baseDir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        // A base folder named "current" is taken as the install layout; its parent is the install
        // root.
        if (string.Equals(Path.GetFileName(baseDir), "current", StringComparison.OrdinalIgnoreCase))
        {
            var parent = Path.GetDirectoryName(baseDir);
            if (!string.IsNullOrEmpty(parent))
                return parent;
        }

        // Otherwise ask the Velopack locator for the install root.
        try
        {
            // Throws InvalidOperationException when the locator cannot be set up; that case is
            // treated as not installed.
            var fromLocator = Velopack.Locators.VelopackLocator.Current?.RootAppDir;
            if (!string.IsNullOrEmpty(fromLocator) && Directory.Exists(fromLocator))
                return fromLocator;
        }
        catch (InvalidOperationException)
        {
        }

        return null;
    }

    static void MoveDataOutOfInstallFolder(string installRoot, string dataDir)
    {
        // When data and install folder are the same there is nothing to move.
        if (string.Equals(Normalize(installRoot), Normalize(dataDir), StringComparison.OrdinalIgnoreCase))
            return;

        try
        {
            var fromFile = Path.Combine(installRoot, DatabaseFileName);
            var toFile = Path.Combine(dataDir, DatabaseFileName);
            // Moves only when the target has no database, so data already in the data folder is
            // never overwritten.
            if (File.Exists(fromFile) && !File.Exists(toFile))
            {
                // Leftover -wal/-shm beside a missing target database would belong to another
                // database; they are deleted so they are not paired with the moved file.
                foreach (var sidecar in new[] { "-wal", "-shm" })
                {
                    if (File.Exists(toFile + sidecar))
                        File.Delete(toFile + sidecar);
                }

                // Copied with the database last, so the target database exists only once its
                // side files are there; the originals go only after the whole set is copied.
                foreach (var suffix in new[] { "-wal", "-shm", string.Empty })
                {
                    var from = fromFile + suffix;
                    if (File.Exists(from))
                        File.Copy(from, toFile + suffix);
                }

                foreach (var suffix in new[] { string.Empty, "-wal", "-shm" })
                    File.Delete(fromFile + suffix);
            }
        }
        catch
        {
            // Another process may hold the file — it gets picked up on the next attempt.
        }

        // The update guard's state files and the screenshot, rollback and log folders are
        // moved the same way.
        foreach (var file in new[] { "update-guard.json", "update-blocked.json" })
            MoveFileIfAbsent(Path.Combine(installRoot, file), Path.Combine(dataDir, file));

        foreach (var sub in new[] { "scsh", "rollback", "logs" })
        {
            var src = Path.Combine(installRoot, sub);
            if (!Directory.Exists(src))
                continue;

            // Relative paths keep the subfolder layout under the data folder; files that already
            // exist at the target stay in the source.
            foreach (var file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
                MoveFileIfAbsent(file, Path.Combine(dataDir, sub, Path.GetRelativePath(src, file)));

            // Non-recursive delete removes only folders that ended up empty, so unmoved files are
            // kept.
            TryDeleteDirectory(src, recursive: false);
        }

        // Re-creatable caches left in the install folder are dropped.
        foreach (var sub in new[] { "webview", "wallpaper" })
            TryDeleteDirectory(Path.Combine(installRoot, sub), recursive: true);
    }

    static void MoveFileIfAbsent(string source, string target)
    {
        try
        {
            if (!File.Exists(source) || File.Exists(target))
                return;

            // The target may be nested several levels deep under the data folder.
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Move(source, target);
        }
        catch
        {
            // Another process may hold the file — next start retries.
        }
    }

    static void TryDeleteDirectory(string path, bool recursive)
    {
        try
        {
            if (!Directory.Exists(path))
                return;

            if (recursive)
            {
                Directory.Delete(path, recursive: true);
                return;
            }

            // Only empty folders: old screenshots count as real data and stay where they are.
            foreach (var dir in Directory.GetDirectories(path, "*", SearchOption.AllDirectories)
                         .OrderByDescending(d => d.Length))
            {
                if (!Directory.EnumerateFileSystemEntries(dir).Any())
                    Directory.Delete(dir);
            }

            if (!Directory.EnumerateFileSystemEntries(path).Any())
                Directory.Delete(path);
        }
        catch
        {
            // Locked - removal is best effort.
        }
    }

    /// <summary>
    /// On Windows <c>%LOCALAPPDATA%\SelmeMexData</c> for installed builds and the application
    /// folder otherwise; a per-user data folder on other platforms.
    /// </summary>
    public static string GetAppDataDirectoryPath()
    {
        if (!OperatingSystem.IsWindows())
            return GetPerUserDataDirectory();

        return GetWindowsDirectory();
    }

    static string GetWindowsDirectory()
    {
        var isVelopackInstall = GetVelopackRootDirectory() != null;

        // Not installed (e.g. run from bin/) — keep the data beside the application.
        if (!isVelopackInstall)
            return AppContext.BaseDirectory;

        var dir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "SelmeMexData");
        Directory.CreateDirectory(dir);
        return dir;
    }

    static string GetPerUserDataDirectory()
    {
        var dir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "SelmeMex");
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Old storage locations checked when migrating a database once.</summary>
    static IEnumerable<string> LegacyDatabaseDirectories()
    {
        yield return AppContext.BaseDirectory;

        if (OperatingSystem.IsMacOS())
        {
            var appBundle = AppContext.BaseDirectory;
            // For a path like "/Applications/X.app/Contents/MacOS/" this yields
            // "/Applications/X.app"; the +4 keeps ".app" and drops the slash.
            var bundleIndex = appBundle.IndexOf(".app/", StringComparison.OrdinalIgnoreCase);
            if (bundleIndex > 0)
                yield return appBundle[..(bundleIndex + 4)];
        }
    }

    static void MigrateLegacyDatabaseIfNeeded(string persistentDir, string persistentPath)
    {
        // Runs only while the durable database is missing; once it exists no legacy location is
        // looked at.
        if (File.Exists(persistentPath))
            return;

        var normalizedPersistentDir = Normalize(persistentDir);
        foreach (var legacyDir in LegacyDatabaseDirectories())
        {
            // Skips a legacy folder that is the data folder itself, as for uninstalled Windows
            // builds.
            if (string.Equals(Normalize(legacyDir), normalizedPersistentDir, StringComparison.OrdinalIgnoreCase))
                continue;

            var legacyPath = Path.Combine(legacyDir, DatabaseFileName);
            if (!File.Exists(legacyPath))
                continue;

            try
            {
                Directory.CreateDirectory(persistentDir);
                // The database goes last, so it exists at the target only once its side files are
                // there. Side files left at the target by an earlier failed copy are replaced, or
                // removed where this location has none.
                foreach (var suffix in new[] { "-shm", "-wal", string.Empty })
                {
                    var source = legacyPath + suffix;
                    if (File.Exists(source))
                        File.Copy(source, persistentPath + suffix, overwrite: suffix.Length > 0);
                    else
                        File.Delete(persistentPath + suffix);
                }

                // The first location whose copy finishes wins; later locations are not read.
                return;
            }
            catch
            {
                // Try other legacy locations; first successful copy wins.
            }
        }
    }

    static string Normalize(string path) =>
        Path.GetFullPath(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
}
