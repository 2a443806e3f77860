using System;
using SelmeMex.Common.Models;

namespace SelmeMex.Helper.Platform;

/// <summary>
/// Picks the <see cref="IPlatformService"/> for the running OS.
/// </summary>
public static class PlatformServiceFactory
{
    public static IPlatformService Create() =>
        OperatingSystem.IsLinux() ? new LinuxPlatformService() : new UnsupportedPlatformService();

    /// <summary>No battery and the seed unchanged, for systems without an implementation.</summary>
    private sealed class UnsupportedPlatformService : IPlatformService
    {
        public BatteryState? GetBatteryState() => null;

        public SystemTelemetry GetTelemetry(SystemTelemetry seed) => seed;
    }
}
