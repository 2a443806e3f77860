/*
 * Polls the platform battery state on a one-minute periodic timer and asks the reminder service
 * for a full-battery notice, throttled by a timestamp kept only inside the loop. A failure in any
 * tick is logged, and the loop carries on until the host cancels.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SelmeMex.Helper.Platform;

namespace SelmeMex.Service;

/// <summary>
/// 后台监测电池状态：插电且电量 &gt;= 99% 时弹窗提醒，条件持续时每 30 分钟重复一次；条件不满足时重置。
/// </summary>
public sealed class BatteryReminderService : BackgroundService
{
    private const int FullPercent = 99;
    private static readonly TimeSpan CheckInterval = TimeSpan.FromMinutes(1);
    private static readonly TimeSpan RepeatInterval = TimeSpan.FromMinutes(30);

    private readonly IPlatformService _platform;
    private readonly ILocalReminderService _reminder;
    private readonly ILogger<BatteryReminderService> _logger;

    public BatteryReminderService(
        IPlatformService platform,
        ILocalReminderService reminder,
        ILogger<BatteryReminderService> logger)
    {
        _platform = platform;
        _reminder = reminder;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        DateTime? lastShownAt = null;

        using var timer = new PeriodicTimer(CheckInterval);
        // The first check runs one interval after start, not at once; cancellation of
        // stoppingToken surfaces here, outside the try, and ends the loop.
        while (await timer.WaitForNextTickAsync(stoppingToken))
        {
            try
            {
                var state = _platform.GetBatteryState();
                if (state is { IsPluggedIn: true, Percent: >= FullPercent })
                {
                    // Shown at 10:00, the 10:01 to 10:29 ticks skip, and 10:30 shows again.
                    if (lastShownAt is null || DateTime.Now - lastShownAt.Value >= RepeatInterval)
                    {
                        _reminder.ShowBatteryFullReminder(state.Percent);
                        lastShownAt = DateTime.Now;
                    }
                }
                else
                {
                    // Clearing makes the next qualifying tick alert immediately.
                    lastShownAt = null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "BatteryReminderService tick failed");
            }
        }
    }
}
