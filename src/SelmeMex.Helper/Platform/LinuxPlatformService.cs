using System;
using System.Globalization;
using System.IO;
using System.Linq;
using NLog;
using SelmeMex.Common.Models;

namespace SelmeMex.Helper.Platform;

/// <summary>
/// Linux: battery from /sys/class/power_supply, CPU and memory from /proc and /sys.
/// </summary>
internal sealed class LinuxPlatformService : IPlatformService
{
    private static readonly Logger Log = LogManager.GetCurrentClassLogger();

    private const string PowerSupplyRoot = "/sys/class/power_supply";

    /// <summary>
    /// Returns null when sysfs has no power_supply folder, when no system battery reports a numeric
    /// capacity, or when reading throws.
    /// </summary>
    public BatteryState? GetBatteryState()
    {
        try
        {
            if (!Directory.Exists(PowerSupplyRoot)) return null;
            var supplies = Directory.GetDirectories(PowerSupplyRoot);

            // scope=Device marks a peripheral's battery (mouse, headset), not the system's.
            var battery = supplies.FirstOrDefault(d => Read(d, "type") == "Battery" && Read(d, "scope") != "Device" && Read(d, "capacity") is not null);
            if (battery is null || !int.TryParse(Read(battery, "capacity"), out var percent)) return null;

            var adapters = supplies.Where(d => Read(d, "type") is "Mains" or "USB" && Read(d, "online") is not null).ToList();
            // When an adapter reports online, its state decides. Otherwise the battery status is
            // used: Charging, Full and Not charging all count as on external power.
            var pluggedIn = adapters.Count > 0
                ? adapters.Any(d => Read(d, "online") == "1")
                : Read(battery, "status") is "Charging" or "Full" or "Not charging";

            // Clamp keeps the percentage within 0..100 whatever the file holds.
            return new BatteryState(Math.Clamp(percent, 0, 100), pluggedIn);
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "Couldn't read the battery state");
            return null;
        }
    }

    /// <summary>
    /// Fills seed in place and returns it. Values that can't be found keep the seed's values. The
    /// CPU and memory reads fail separately, so a CPU error still lets the memory size be read.
    /// </summary>
    public SystemTelemetry GetTelemetry(SystemTelemetry seed)
    {
        try
        {
            var lines = File.ReadAllLines("/proc/cpuinfo");
            string? Value(string line) => line.IndexOf(':') is var i and >= 0 ? line[(i + 1)..].Trim() : null;
            // Both helpers cut at the first colon. Blocks are grouped by key, so a repeated key
            // keeps its first value instead of making ToDictionary throw.
            string Key(string line) => line.Split(':')[0].Trim();

            // One block per logical processor; blank lines separate them.
            var blocks = string.Join("\n", lines).Split("\n\n", StringSplitOptions.RemoveEmptyEntries)
                .Select(b => b.Split('\n').Where(l => l.Contains(':')).GroupBy(Key).ToDictionary(g => g.Key, g => Value(g.First())!, StringComparer.Ordinal))
                .Where(b => b.ContainsKey("processor"))
                .ToList();

            // Architectures label the CPU name differently; the first non-empty match in file
            // order wins.
            var name = lines.Where(l => Key(l) is "model name" or "Model" or "Hardware" or "cpu").Select(Value).FirstOrDefault(v => !string.IsNullOrEmpty(v));
            if (name is not null) seed.CpuName = name;

            if (blocks.Count > 0)
            {
                seed.CpuLogicalProcessors = blocks.Count;
                // Cores are distinct (physical id, core id) pairs. Example: two sockets with core
                // ids 0..3 and hyperthreading give 16 blocks but 8 cores. Without core ids, the
                // logical count is used.
                var cores = blocks.Where(b => b.ContainsKey("core id"))
                    .Select(b => (b.GetValueOrDefault("physical id"), b["core id"])).Distinct().Count();
                seed.CpuCores = cores > 0 ? cores : blocks.Count;
            }

            // cpuinfo_max_freq is in kHz, so 3600000 becomes 3600 MHz. The fallback takes the
            // highest current "cpu MHz" value.
            var maxKHz = Read("/sys/devices/system/cpu/cpu0/cpufreq", "cpuinfo_max_freq");
            if (int.TryParse(maxKHz, out var khz) && khz > 0)
                seed.CpuMaxClockSpeed = khz / 1000;
            else
            {
                var mhz = lines.Where(l => Key(l) == "cpu MHz")
                    .Select(l => double.TryParse(Value(l), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0)
                    .DefaultIfEmpty(0).Max();
                if (mhz > 0) seed.CpuMaxClockSpeed = (int)Math.Round(mhz);
            }
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "Couldn't read the CPU details");
        }

        try
        {
            var memTotal = File.ReadLines("/proc/meminfo").FirstOrDefault(l => l.StartsWith("MemTotal:", StringComparison.Ordinal));
            // The second token of "MemTotal: 16318480 kB" is the size in kB. Dividing by 1024
            // twice gives GiB, here 15.56.
            var kb = memTotal?.Split(' ', StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(1);
            if (long.TryParse(kb, out var totalKb))
                seed.RamTotal = Math.Round(totalKb / 1024d / 1024d, 2);
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "Couldn't read the memory size");
        }

        return seed;
    }

    /// <summary>The trimmed content of <paramref name="folder"/>/<paramref name="file"/>, or null when unreadable.</summary>
    private static string? Read(string folder, string file)
    {
        // Read errors count as an absent file, so callers only test for null.
        try
        {
            var path = Path.Combine(folder, file);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
