using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NLog;

namespace SelmeMex.Helper;

/// <summary>
/// Makes sure Linux has a system-tray host for the app's tray icon.
/// </summary>
/// <remarks>
/// The app's tray icon is a StatusNotifierItem, which needs a
/// StatusNotifierWatcher on the session bus. When the desktop doesn't provide
/// one, XApp's <c>xapp-sn-watcher</c> is started instead.
/// </remarks>
public static class LinuxTrayHostHelper
{
    private static readonly Logger Log = LogManager.GetCurrentClassLogger();

    private const string SniWatcher = "org.kde.StatusNotifierWatcher";

    private const string XAppWatcher = "org.x.StatusNotifierWatcher";

    /// <summary>Standard install locations of the XApp watcher across distros.</summary>
    private static readonly string[] XAppWatcherPaths =
    {
        "/usr/libexec/xapps/xapp-sn-watcher",
        "/usr/lib/x86_64-linux-gnu/xapps/xapp-sn-watcher",
        "/usr/lib/xapps/xapp-sn-watcher",
    };

    /// <summary>
    /// Ensures a StatusNotifierWatcher is running, starting XApp's one when the
    /// desktop doesn't provide one.
    /// </summary>
    /// <remarks>
    /// Liveness is the bus NameHasOwner, not the process. The bus is queried
    /// with dbus-send.
    /// </remarks>
    public static void EnsureTrayHost()
    {
        if (!OperatingSystem.IsLinux()) return;

        try
        {
            // Only a definite "no owner" starts a watcher; null (dbus-send missing or failing)
            // skips everything, so nothing is started blind.
            if (HasOwner(SniWatcher) == false)
            {
                // Bus activation of XApp's watcher is tried first; if the bus accepts the call, no
                // process is spawned and the poll below decides success.
                if (!Activate(XAppWatcher))
                {
                    var watcher = XAppWatcherPaths.FirstOrDefault(File.Exists);
                    if (watcher is null)
                    {
                        Log.Warn("No system tray host ({Name}) on this desktop ({Desktop}) and XApp's xapp-sn-watcher isn't installed - the tray icon can't be shown",
                            SniWatcher, Environment.GetEnvironmentVariable("XDG_CURRENT_DESKTOP"));
                        return;
                    }

                    // The watcher runs on detached; disposing only drops the handle, it doesn't
                    // stop the process.
                    Process.Start(new ProcessStartInfo(watcher) { UseShellExecute = false })?.Dispose();
                }

                // A fresh watcher may take a moment to acquire its bus name.
                for (var i = 0; i < 20; i++)
                {
                    // Polls up to 20 times with 150 ms sleeps, about 3 seconds in all; a null
                    // reply just counts as another miss.
                    if (HasOwner(SniWatcher) == true)
                    {
                        Log.Info("Started XApp's tray host (xapp-sn-watcher) for the tray icon");
                        return;
                    }

                    Thread.Sleep(150);
                }

                // Also reached after a successful StartServiceByName, even though no process was
                // started here.
                Log.Warn("Started xapp-sn-watcher, but {Name} still has no owner - it may be turned off in this desktop's settings", SniWatcher);
            }
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "Couldn't check or start a system tray host");
        }
    }

    /// <summary>True/false for whether the bus name has an owner; null if unknown.</summary>
    private static bool? HasOwner(string name)
    {
        var reply = RunDbusSend("NameHasOwner", $"string:{name}");
        // Any dbus-send reply counts as false unless it contains "boolean true"; only a failed or
        // timed-out call yields null.
        return reply is null ? null : reply.Contains("boolean true");
    }

    private static bool Activate(string name) =>
        RunDbusSend("StartServiceByName", $"string:{name}", "uint32:0") is not null;

    private static string? RunDbusSend(string method, params string[] args)
    {
        try
        {
            var psi = new ProcessStartInfo("dbus-send")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // ArgumentList passes each argument separately, so no shell quoting is needed; e.g.
            // NameHasOwner becomes org.freedesktop.DBus.NameHasOwner
            // string:org.kde.StatusNotifierWatcher.
            foreach (var arg in new[] { "--session", "--print-reply", "--dest=org.freedesktop.DBus", "/org/freedesktop/DBus", $"org.freedesktop.DBus.{method}" }.Concat(args))
                psi.ArgumentList.Add(arg);
            using var proc = Process.Start(psi);
            if (proc is null) return null;
            // Stdout is read to the end before the timed wait, so the 3000 ms limit only applies
            // once the output is closed.
            var output = proc.StandardOutput.ReadToEnd();
            if (!proc.WaitForExit(3000))
            {
                try { proc.Kill(); } catch { /* best effort */ }
                return null;
            }

            // A non-zero exit, such as a D-Bus error reply, is treated as unknown, not as false.
            return proc.ExitCode == 0 ? output : null;
        }
        catch
        {
            return null; // no dbus-send on this box - treat as unknown
        }
    }
}
