using System;
using System.IO;

namespace SelmeMex.Helper;

/// <summary>
/// A cross-process single-instance lock, held until <see cref="Dispose"/>.
/// </summary>
/// <remarks>
/// The lock is an exclusive (FileShare.None) handle on a lock file in the user's local data
/// folder, so the OS frees it when the process ends, even after a crash.
/// </remarks>
public sealed class SingleInstanceGuard : IDisposable
{
    private FileStream? _lock;

    public SingleInstanceGuard(string name)
    {
        var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
        if (string.IsNullOrEmpty(folder)) folder = Path.GetTempPath();
        var path = Path.Combine(folder, name + ".lock");
        try
        {
            _lock = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _lock = null; // another instance holds it
        }
    }

    /// <summary>True when this guard got the lock, i.e. no other instance holds it.</summary>
    public bool IsNewInstance => _lock is not null;

    public void Dispose()
    {
        _lock?.Dispose();
        _lock = null;
    }
}
