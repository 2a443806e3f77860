using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using SelmeMex.Common.Enums;
using SelmeMex.Data;
using SelmeMex.Data.Extensions;
using SelmeMex.Domain.Entities;

namespace SelmeMex.ViewModel;

/// <summary>
/// Backs the idle reason form: asks whether the user was working, takes a reason and a
/// description, and saves the idle span as an Idle activity.
/// </summary>
public partial class IdleReasonViewModel : ViewModelBase
{
    private readonly IDbContextFactory<DatabaseContext> _dbFactory;
    private readonly ILogger<IdleReasonViewModel> _logger;
    private readonly long _employeeId;
    private readonly DateTime _idleStartTs;
    private List<Reason> _allReasons = [];

    /// <summary>
    /// Raised once the idle entry is saved.
    /// </summary>
    public event Action? Submitted;

    public string VersionText { get; }

    [ObservableProperty]
    private string userName = string.Empty;

    [ObservableProperty]
    private string idleDuration = "00:00:00";

    [ObservableProperty]
    private bool isYesSelected;

    [ObservableProperty]
    private bool isNoSelected;

    /// <summary>
    /// Working reasons after Yes, Not Working reasons after No (Both in either); every reason
    /// before a choice is made.
    /// </summary>
    public ObservableCollection<IdLookupItem> Reasons { get; } = [];

    [ObservableProperty]
    private IdLookupItem? selectedReason;

    [ObservableProperty]
    private string? reasonError;

    [ObservableProperty]
    private string description = string.Empty;

    [ObservableProperty]
    private string? descriptionError;

    [ObservableProperty]
    private string? errorMessage;

    public IdleReasonViewModel(
        IDbContextFactory<DatabaseContext> dbFactory,
        ILogger<IdleReasonViewModel> logger,
        long employeeId,
        DateTime idleStartTs,
        string versionInfo)
    {
        _dbFactory = dbFactory;
        _logger = logger;
        _employeeId = employeeId;
        _idleStartTs = idleStartTs;
        VersionText = "Version " + versionInfo;
        // Called once here so the duration is right before the view's first one-second tick.
        Tick();
    }

    /// <summary>Loads the user's name and the reasons.</summary>
    public async Task InitializeAsync()
    {
        try
        {
            await using DatabaseContext context = await _dbFactory.CreateDbContextAsync();

            UserInfo? user = await context.UserInfo.FirstOrDefaultAsync(u => u.EmployeeId == _employeeId);
            if (user is not null)
            {
                // Trim drops the space when one of the names is empty, e.g. "Priya" and "" give
                // "Priya".
                UserName = $"{user.FirstName} {user.LastName}".Trim();
            }

            // Read-only, so not tracked. Sorting once here keeps every filtered list alphabetical.
            _allReasons = await context.Reason.AsNoTracking().OrderBy(r => r.Name).ToListAsync();
            // No answer has been chosen yet, so every reason is listed.
            ApplyReasonFilter();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Loading the idle reason form failed");
            // On failure the reason list stays as it was, and Submit then reports the reason as
            // missing.
            ErrorMessage = "Couldn't load the reasons.";
        }
    }

    /// <summary>
    /// Shows the time from the idle start to now; the view calls it once a second.
    /// </summary>
    public void Tick()
    {
        TimeSpan span = DateTime.Now - _idleStartTs;
        // An idle start later than now (e.g. after a clock change) shows 00:00:00 instead of a
        // negative time.
        if (span < TimeSpan.Zero) span = TimeSpan.Zero;
        // TotalHours keeps counting past a day: 26 h 5 min 3 s shows "26:05:03", where span.Hours
        // would give "02".
        IdleDuration = $"{(int)span.TotalHours:D2}:{span.Minutes:D2}:{span.Seconds:D2}";
    }

    [RelayCommand]
    private void SelectYes()
    {
        IsYesSelected = true;
        IsNoSelected = false;
        // Clears the "choose whether you were working" message once an answer is given.
        ErrorMessage = null;
        ApplyReasonFilter();
    }

    [RelayCommand]
    private void SelectNo()
    {
        IsNoSelected = true;
        IsYesSelected = false;
        ErrorMessage = null;
        ApplyReasonFilter();
    }

    private void ApplyReasonFilter()
    {
        // null when neither answer is chosen, which turns the filter off.
        IdleType? wanted = IsYesSelected ? IdleType.Working : IsNoSelected ? IdleType.NotWorking : null;
        // Kept aside because clearing the list can clear the bound selection.
        IdLookupItem? keep = SelectedReason;

        Reasons.Clear();
        foreach (Reason reason in _allReasons.Where(r => wanted is null || r.IdleType == wanted || r.IdleType == IdleType.Both))
        {
            Reasons.Add(new IdLookupItem(reason.Id, reason.Name));
        }

        // A reason the new answer excludes is dropped, so a Working-only reason can't be submitted
        // under No.
        SelectedReason = keep is not null && Reasons.Contains(keep) ? keep : null;
    }

    [RelayCommand]
    private async Task SubmitAsync()
    {
        // All three checks run before the return, so every missing field shows its error at once.
        ErrorMessage = !IsYesSelected && !IsNoSelected ? "Please choose whether you were working." : null;
        ReasonError = SelectedReason is null ? "Reason is required" : null;
        DescriptionError = string.IsNullOrWhiteSpace(Description) ? "Description is required" : null;
        if (ErrorMessage is not null || ReasonError is not null || DescriptionError is not null)
        {
            return;
        }

        // Not null here: the check above returned if it was.
        IdLookupItem reason = SelectedReason!;
        // Taken at submit time, so the saved span includes the time spent filling in the form.
        DateTime endTs = DateTime.Now;

        try
        {
            await using DatabaseContext context = await _dbFactory.CreateDbContextAsync();

            // RefId is the idle start in Unix milliseconds, and ActivityDate is the start's date,
            // so a span that crosses midnight is filed under the day it began.
            UserActivity entry = new()
            {
                EmployeeId = _employeeId,
                RefId = new DateTimeOffset(_idleStartTs).ToUnixTimeMilliseconds(),
                EventType = EventType.Idle,
                EventStatusType = EventStatusType.Completed,
                StartTs = _idleStartTs,
                EndTs = endTs,
                EventSeconds = (endTs - _idleStartTs).TotalSeconds,
                ActivityDate = DateOnly.FromDateTime(_idleStartTs),
                ReasonId = (int)reason.Id,
                Reason = reason.Name,
                // Same "Reason: text" form the activity log's dialog writes and splits again.
                Remarks = $"{reason.Name}: {Description.Trim()}"
            };
            entry.PopulateMetaData("System");
            context.UserActivity.Add(entry);

            await context.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Saving the idle entry failed");
            ErrorMessage = "Couldn't save the idle entry. Please try again.";
            // Submitted is not raised, so the form stays open and the user can try again.
            return;
        }

        Submitted?.Invoke();
    }

    /// <summary>
    /// Editing a field clears only that field's error.
    /// </summary>
    partial void OnSelectedReasonChanged(IdLookupItem? value) => ReasonError = null;
    partial void OnDescriptionChanged(string value) => DescriptionError = null;
}
