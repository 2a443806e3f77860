/*
 * View model for a dashboard window that reads the local database and exposes today's figures as
 * bindable properties: the employee's name and code, day greeting, active, idle and away totals
 * with their percentage ring, top five apps, announcements and sync health. RefreshAsync drives
 * everything, calling one private update per area in a fixed order; each update opens its own
 * short-lived context from the factory and writes only its own properties. The employee step runs
 * before the time and app queries because it can replace the employee id those queries filter on.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.EntityFrameworkCore;
using System.Collections.ObjectModel;
using SelmeMex.Common.Enums;
using SelmeMex.Data;
using SelmeMex.Domain.Entities;

namespace SelmeMex.ViewModel;

public partial class MainWindowViewModel : ViewModelBase
{
    private readonly IDbContextFactory<DatabaseContext> _dbFactory;
    /// <summary>
    /// Starts as the constructor's value, but UpdateEmployeeAsync overwrites it whenever the stored
    /// user row carries a positive id.
    /// </summary>
    private long _employeeId;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EmployeeInitial))]
    private string employeeName = "Unknown User";

    [ObservableProperty]
    private string employeeCode = string.Empty;

    /// <summary>
    /// First non-space character of the name in upper case, so "  anna lee" gives "A"; an empty or
    /// blank name gives "?". The attribute on employeeName raises change notification for this
    /// property too.
    /// </summary>
    public string EmployeeInitial => !string.IsNullOrWhiteSpace(EmployeeName)
        ? EmployeeName.Trim()[0].ToString().ToUpperInvariant()
        : "?";

    [ObservableProperty]
    private DateTime startTime;

    [ObservableProperty]
    private string formattedStartTime = string.Empty;

    [ObservableProperty]
    private string activeTime = "00:00";

    [ObservableProperty]
    private string idleTime = "00:00";

    [ObservableProperty]
    private string awayTime = "00:00";

    [ObservableProperty]
    private string currentDate = string.Empty;

    [ObservableProperty]
    private string dayName = string.Empty;

    [ObservableProperty]
    private string shortDateLabel = string.Empty;

    [ObservableProperty]
    private string greetingMessage = string.Empty;

    [ObservableProperty]
    private string versionInfo;

    [ObservableProperty]
    private bool isTrackingActive = true;

    [ObservableProperty]
    private bool isSyncHealthy = true;

    [ObservableProperty]
    private string lastSyncedLabel = "Not synced yet";

    public ObservableCollection<AppUsageSummaryRow> TopApps { get; } = [];

    public ObservableCollection<AnnouncementRow> Announcements { get; } = [];

    // Today's work breakdown for the summary ring.
    [ObservableProperty]
    private double activePercent;

    [ObservableProperty]
    private double idlePercent;

    [ObservableProperty]
    private double awayPercent;

    [ObservableProperty]
    private string activePercentLabel = "0%";

    [ObservableProperty]
    private string idlePercentLabel = "0%";

    [ObservableProperty]
    private string awayPercentLabel = "0%";

    [ObservableProperty]
    private string totalTimeLabel = "0h 0m";

    public MainWindowViewModel(IDbContextFactory<DatabaseContext> dbFactory, long employeeId, string version)
    {
        _dbFactory = dbFactory;
        _employeeId = employeeId;
        // Stored with its prefix, so a version of "1.4" is shown as "Version 1.4".
        VersionInfo = "Version " + version;
    }

    public Task InitializeAsync()
    {
        return RefreshAsync();
    }

    /// <summary>
    /// Awaits the steps one after another, so a failing step stops every step after it; the
    /// employee lookup must precede the activity and app queries.
    /// </summary>
    public async Task RefreshAsync()
    {
        SetGreetingMessage();
        await UpdateEmployeeAsync();
        await UpdateActiveAndIdleTimeAsync();
        await UpdateTopAppsAsync();
        await UpdateAnnouncementsAsync();
        await UpdateSyncStatusAsync();
    }

    private async Task UpdateEmployeeAsync()
    {
        await using var context = await _dbFactory.CreateDbContextAsync();

        // Takes whichever user row comes first, with no ordering, and leaves the current name,
        // code and id untouched when the table is empty.
        var user = await context.UserInfo.FirstOrDefaultAsync();
        if (user != null)
        {
            if (user.EmployeeId > 0)
            {
                _employeeId = user.EmployeeId;
            }

            // A missing first or last name leaves only a space, which Trim removes, so a row with
            // both blank keeps the previous name.
            var name = (user.FirstName + " " + user.LastName).Trim();
            if (name.Length > 0)
            {
                EmployeeName = name;
            }

            EmployeeCode = user.EmployeeCode;
        }
    }

    private async Task UpdateSyncStatusAsync()
    {
        await using var context = await _dbFactory.CreateDbContextAsync();

        var lastSync = await context.UserInfo.Select(u => u.LastSync).FirstOrDefaultAsync();
        // The interval is read as seconds, since the threshold below is built with
        // TimeSpan.FromSeconds.
        var interval = await context.UserConfig.Select(c => c.DataSyncInterval).FirstOrDefaultAsync();

        if (lastSync == null)
        {
            IsSyncHealthy = false;
            LastSyncedLabel = "Not synced yet";
            return;
        }

        // "Healthy" = last sync ran within a couple of sync cycles.
        var threshold = TimeSpan.FromSeconds(Math.Max(interval, 1) * 2);
        IsSyncHealthy = DateTime.Now - lastSync.Value <= threshold;
        LastSyncedLabel = $"Last synced {lastSync.Value:hh:mm tt, dd MMM}";
    }

    private void SetGreetingMessage()
    {
        var todayDate = DateTime.Today;
        CurrentDate = todayDate.ToString("dddd, dd MMM yyyy");
        DayName = todayDate.ToString("dddd");
        ShortDateLabel = todayDate.ToString("dd MMM yyyy");

        var hour = DateTime.Now.Hour;
        // Hours 6–11 give morning, 12–16 afternoon, 17–20 evening; every other hour, such as 5 or
        // 21, gives "Good Night".
        GreetingMessage = (hour >= 6 && hour < 12) ? "Good Morning" : ((hour >= 12 && hour < 17) ? "Good Afternoon" : ((hour >= 17 && hour < 21) ? "Good Evening" : "Good Night"));
    }

    private async Task UpdateActiveAndIdleTimeAsync()
    {
        await using var context = await _dbFactory.CreateDbContextAsync();

        var today = DateTime.Today;
        var tomorrow = today.AddDays(1);

        var dayEvents = await context.UserActivity
            .Where(u => u.EmployeeId == _employeeId && u.StartTs >= today && u.StartTs < tomorrow && !(u.IsManuallyAdded && u.EditApprovalStatus != ApprovalStatus.Approved))
            .OrderBy(u => u.StartTs)
            .ToListAsync();

        // Events are ordered by start, so the first one marks the start of the day; with no events
        // the current time is shown instead.
        StartTime = dayEvents.Count > 0 ? dayEvents[0].StartTs : DateTime.Now;
        FormattedStartTime = StartTime.ToString("hh:mm tt");

        var activeSeconds = dayEvents.Where(u => u.EventType == EventType.Active).Sum(u => (long?)u.EventSeconds) ?? 0;
        // The hh specifier shows only the hours part of the span, so 5400 seconds reads "01:30".
        ActiveTime = TimeSpan.FromSeconds(activeSeconds).ToString(@"hh\:mm");

        var idleSeconds = dayEvents.Where(u => u.EventType == EventType.Idle).Sum(u => (long?)u.EventSeconds) ?? 0;
        IdleTime = TimeSpan.FromSeconds(idleSeconds).ToString(@"hh\:mm");

        var awaySeconds = dayEvents.Where(u => u.EventType == EventType.Away).Sum(u => (long?)u.EventSeconds) ?? 0;
        AwayTime = TimeSpan.FromSeconds(awaySeconds).ToString(@"hh\:mm");

        UpdateSummaryRing(activeSeconds, idleSeconds, awaySeconds);
    }

    private void UpdateSummaryRing(long activeSeconds, long idleSeconds, long awaySeconds)
    {
        static string Label(double percent) => Math.Round(percent) + "%";
        var totalSeconds = activeSeconds + idleSeconds + awaySeconds;
        // Each share is a percentage of the three combined; with no recorded time all three are 0,
        // which avoids dividing by zero.
        double Share(long seconds) => totalSeconds > 0 ? ((double)seconds / totalSeconds) * 100.0 : 0;

        var total = TimeSpan.FromSeconds(totalSeconds);
        // Whole hours plus leftover minutes: 5430 seconds is 1.508 hours, shown as "1h 30m", with
        // the remaining seconds dropped.
        TotalTimeLabel = $"{(int)total.TotalHours}h {total.Minutes}m";

        ActivePercent = Share(activeSeconds);
        IdlePercent = Share(idleSeconds);
        AwayPercent = Share(awaySeconds);

        // Labels round each share on its own with Math.Round, which rounds halves to even, so
        // three equal shares of 33.3 all read "33%" and labels need not add up to 100.
        ActivePercentLabel = Label(ActivePercent);
        IdlePercentLabel = Label(IdlePercent);
        AwayPercentLabel = Label(AwayPercent);
    }

    private async Task UpdateTopAppsAsync()
    {
        await using var context = await _dbFactory.CreateDbContextAsync();

        var today = DateTime.Today;
        var tomorrow = today.AddDays(1);

        // Top five apps by focus time today for the dashboard summary.
        var rows = await context.AppUsage
            .Where(a => a.EmployeeId == _employeeId && a.StartTs >= today && a.StartTs < tomorrow)
            .ToListAsync();

        var totals = rows
            .GroupBy(a => a.AppName)
            .Select(g => new { AppName = g.Key, Seconds = g.Sum(a => a.ActiveDuration) })
            .OrderByDescending(a => a.Seconds)
            .Take(5)
            .ToList();

        // The share base is the sum of only the top five, not of all apps used today.
        var totalSeconds = totals.Sum(a => a.Seconds);

        // The collection is cleared and refilled rather than replaced, because the property is
        // get-only and bound views keep the same instance.
        TopApps.Clear();
        foreach (var app in totals)
        {
            var duration = TimeSpan.FromSeconds(app.Seconds);

            TopApps.Add(new AppUsageSummaryRow
            {
                AppName = app.AppName,
                DurationLabel = $"{(int)duration.TotalHours:D2}:{duration.Minutes:D2}",
                SharePercent = totalSeconds > 0 ? (app.Seconds / totalSeconds) * 100.0 : 0
            });
        }
    }

    private async Task UpdateAnnouncementsAsync()
    {
        await using var context = await _dbFactory.CreateDbContextAsync();

        var today = DateTime.Today;
        var dayAfterTomorrow = today.AddDays(2);

        // Posted today or tomorrow, oldest-first so the timeline
        // reads chronologically.
        var rows = await context.Announcement
            .Where(a => a.AnnouncementTs >= today && a.AnnouncementTs < dayAfterTomorrow)
            .OrderBy(a => a.AnnouncementTs)
            .ToListAsync();

        Announcements.Clear();
        foreach (var row in rows)
        {
            Announcements.Add(new AnnouncementRow
            {
                Title = row.Title,
                ShortDescription = row.ShortDescription,
                TimeLabel = FormatAnnouncementTimeLabel(row.AnnouncementTs)
            });
        }
    }

    /// <summary>
    /// Builds a relative label for an announcement. Any time tomorrow gives "Tomorrow, 09:00 AM"; a
    /// later time today gives a negative age and "Today, …"; an age under a minute gives "Just
    /// now"; 30 minutes gives "30m ago"; 3 hours 15 minutes gives "3h ago".
    /// </summary>
    private static string FormatAnnouncementTimeLabel(DateTime announcementTs)
    {
        if (announcementTs.Date == DateTime.Today.AddDays(1))
        {
            return $"Tomorrow, {announcementTs:hh:mm tt}";
        }

        var age = DateTime.Now - announcementTs;
        return age switch
        {
            _ when age < TimeSpan.Zero => $"Today, {announcementTs:hh:mm tt}",
            _ when age < TimeSpan.FromMinutes(1) => "Just now",
            _ when age < TimeSpan.FromHours(1) => $"{(int)age.TotalMinutes}m ago",
            _ => $"{(int)age.TotalHours}h ago"
        };
    }
}
