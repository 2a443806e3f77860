/*
 * Keeps a list of one employee's timesheet rows for a single selected date, and a form for adding
 * and editing rows. Rows come from the local database through a context factory and from the
 * server through TimesheetSyncService. Rows in TimesheetList with Id 0 (new) or IsEdited are
 * staged; SaveTimesheetsAsync sends them in one batch, removes them and rebuilds the day from the
 * local store. While a row is being edited it is held in _editingRow and is out of the list until
 * AddTimesheet or CancelEdit puts it back. The flags _isInitializingDate and _isResettingHours
 * mute the property-change handlers while the code itself assigns the date or the hour fields.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using SelmeMex.Common.Enums;
using SelmeMex.Data;
using SelmeMex.Domain.Entities;
using SelmeMex.Service;

namespace SelmeMex.ViewModel;

/// <summary>
/// ViewModel related to Timesheets
/// </summary>
public partial class TimesheetsViewModel : ViewModelBase
{
    /// <summary>
    /// Each method creates its own short-lived context from this factory and disposes it before
    /// returning.
    /// </summary>
    private readonly IDbContextFactory<DatabaseContext> _dbFactory;
    private readonly TimesheetSyncService _timesheetSync;
    private readonly long _employeeId;
    /// <summary>
    /// Set while the code assigns SelectedDate itself, so OnSelectedDateChanged does not cancel the
    /// edit, reset the form or start its own load.
    /// </summary>
    private bool _isInitializingDate;
    /// <summary>
    /// Keeps UpdateHoursFromHhMm from parsing HoursHH against a stale HoursMM while both are
    /// rewritten; the callers then set Hours directly.
    /// </summary>
    private bool _isResettingHours;
    /// <summary>
    /// Value of IsFormEnabled when an edit began; AddTimesheet and CancelEdit restore it so a day
    /// with stored rows locks again.
    /// </summary>
    private bool _wasFormEnabledBeforeEdit;
    /// <summary>
    /// Non-null means an edit is in progress; this row is not in TimesheetList while it is set.
    /// </summary>
    private TimesheetEntryRow? _editingRow;

    // Every saved leave is submitted directly as 16, 21 or 22.
    private static readonly Dictionary<string, long> LeaveTaskTypeIds = new()
    {
        ["Full"] = (long)TaskType.FullDay,
        ["First Half"] = (long)TaskType.FirstHalf,
        ["Second Half"] = (long)TaskType.SecondHalf
    };

    /// <summary>
    /// True when the server reported no unfilled date.
    /// </summary>
    public bool IsAllFilled { get; private set; }

    /// <summary>
    /// Loads a row into the form for editing.
    /// </summary>
    public IRelayCommand<TimesheetEntryRow> EditTimesheetCommand { get; }
    [ObservableProperty]
    private string employeeName = string.Empty;

    [ObservableProperty]
    private string employeeCode = string.Empty;

    [ObservableProperty]
    private DateTime? selectedDate;

    [ObservableProperty]
    private DateTime minSelectableDate = new DateTime(2020, 1, 1);
    /// <summary>
    /// Reset to today on every date change and on the default-date load, so the limit follows the
    /// clock across midnight.
    /// </summary>
    [ObservableProperty]
    private DateTime maxSelectableDate = DateTime.Today;

    [ObservableProperty]
    private bool isLeaveMode;

    [ObservableProperty]
    private string selectedLeaveType = "Full";

    /// <summary>
    /// Two-digit text fields; each change recomputes Hours unless _isResettingHours is set.
    /// </summary>
    [ObservableProperty]
    private string hoursHH = "00";

    [ObservableProperty]
    private string hoursMM = "00";

    /// <summary>
    /// Decimal hours built from HoursHH and HoursMM, for example "07" and "30" give 7.5.
    /// </summary>
    [ObservableProperty]
    private double hours;

    [ObservableProperty]
    private string taskDescription = string.Empty;

    /// <summary>
    /// Holds stored rows for the selected date plus staged rows (Id 0, or IsEdited).
    /// </summary>
    public ObservableCollection<TimesheetEntryRow> TimesheetList { get; } = [];

    public ObservableCollection<IdLookupItem> ProjectList { get; } = [];
    /// <summary>
    /// Filled without the leave task types, which are chosen through LeaveTypeList instead.
    /// </summary>
    public ObservableCollection<IdLookupItem> TaskTypeList { get; } = [];
    /// <summary>
    /// Entries must match the keys of LeaveTaskTypeIds, because AddTimesheet indexes that
    /// dictionary with the selected value and a missing key throws.
    /// </summary>
    public ObservableCollection<string> LeaveTypeList { get; } =
    [
        "Full",
        "First Half",
        "Second Half"
    ];

    [ObservableProperty]
    private bool isHoursEnabled = true;

    /// <summary>
    /// False when the selected day already has stored rows and no edit is open.
    /// </summary>
    [ObservableProperty]
    private bool isFormEnabled = true;

    [ObservableProperty]
    private bool isSaveButtonEnabled;

    [ObservableProperty]
    private string? errorMessage;

    /// <summary>
    /// "Saved - will sync when back online", "Offline…"; non-blocking, unlike ErrorMessage.
    /// </summary>
    [ObservableProperty]
    private string? syncStatusMessage;

    /// <summary>
    /// Save toast text; blank when hidden.
    /// </summary>
    [ObservableProperty]
    private string? toastMessage;

    /// <summary>
    /// Outcome of the last Save, read by the View after Saved fires: true -> close.
    /// </summary>
    [ObservableProperty]
    private bool lastSaveResult;

    [ObservableProperty]
    private bool isEditingEntry;

    [ObservableProperty]
    private string formActionLabel = "+ Add";

    [ObservableProperty]
    private IdLookupItem? selectedProject;

    [ObservableProperty]
    private IdLookupItem? selectedTaskType;

    [ObservableProperty]
    private string? projectError;

    [ObservableProperty]
    private string? taskTypeError;

    [ObservableProperty]
    private string? hoursError;

    [ObservableProperty]
    private string? descriptionError;

    public TimesheetsViewModel(
        IDbContextFactory<DatabaseContext> dbFactory,
        TimesheetSyncService timesheetSync,
        long employeeId)
    {
        _dbFactory = dbFactory;
        _timesheetSync = timesheetSync;
        _employeeId = employeeId;
        EditTimesheetCommand = new RelayCommand<TimesheetEntryRow>(EditTimesheet);
        // Any add, remove or clear on the list recomputes whether Save is enabled.
        TimesheetList.CollectionChanged += (_, _) => UpdateSaveButtonState();
    }

    public async Task InitializeAsync()
    {
        await using var context = await _dbFactory.CreateDbContextAsync();

        // When no user row matches, the name and code keep their empty defaults.
        var user = await context.UserInfo.FirstOrDefaultAsync(u => u.EmployeeId == _employeeId);
        if (user is not null)
        {
            // Trim removes the stray space when one of the two names is empty.
            EmployeeName = $"{user.FirstName} {user.LastName}".Trim();
            EmployeeCode = user.EmployeeCode;
        }

        var projects = await context.Project
            .Where(p => p.IsActive)
            .Select(p => new IdLookupItem(p.Id, p.Name))
            .ToListAsync();

        var taskTypes = await context.TaskTypeMaster
            .Where(t => t.IsActive)
            .Select(t => new IdLookupItem(t.Id, t.Name))
            .ToListAsync();

        // Leave task types are dropped from the task list, so they can only be picked in leave
        // mode.
        var leaveIds = LeaveTaskTypeIds.Values.ToHashSet();
        taskTypes = taskTypes.Where(t => !leaveIds.Contains(t.Id)).ToList();

        ProjectList.Clear();
        foreach (var project in projects)
        {
            ProjectList.Add(project);
        }

        TaskTypeList.Clear();
        foreach (var taskType in taskTypes)
        {
            TaskTypeList.Add(taskType);
        }

        // The first active project is preselected; the task type stays empty so the user must
        // choose one.
        SelectedProject = ProjectList.FirstOrDefault();
        SelectedTaskType = null;

        await LoadDefaultDateAsync();
    }

    private async Task LoadDefaultDateAsync()
    {
        var pending = await _timesheetSync.GetPendingAsync(_employeeId);
        // A null result means the server was not reached, so IsAllFilled stays false offline.
        IsAllFilled = pending is not null && pending.NextUnfilledDate is null;

        // The date set below must not trigger OnSelectedDateChanged's reset and load; this method
        // loads the day itself once the flag is cleared.
        _isInitializingDate = true;
        try
        {
            DateTime nextDate;
            if (pending is not null)
            {
                // A server that reports no unfilled date sends the user to today.
                nextDate = pending.NextUnfilledDate?.ToDateTime(TimeOnly.MinValue) ?? DateTime.Today;
            }
            else
            {
                // Offline fallback: the day after the latest row on the device.
                await using var context = await _dbFactory.CreateDbContextAsync();
                var lastEntry = await context.TimesheetEntry
                    .Where(t => t.EmployeeId == _employeeId)
                    .OrderByDescending(t => t.EntryDate)
                    .FirstOrDefaultAsync();

                // If the latest stored row is on the 14th, the 15th is chosen; with no rows,
                // today.
                nextDate = lastEntry is null
                    ? DateTime.Today
                    : lastEntry.EntryDate.ToDateTime(TimeOnly.MinValue).AddDays(1);
            }

            MaxSelectableDate = DateTime.Today;

            // A next date in the future is clamped to today, for example when the latest row is
            // already today.
            SelectedDate = nextDate.Date > DateTime.Today ? DateTime.Today : nextDate.Date;

        }
        finally
        {
            _isInitializingDate = false;
        }

        // Runs after the flag is cleared, since the handler skipped the load for this date.
        await LoadTimesheetForSelectedDateAsync();
    }

    public void ResetForm()
    {
        TaskDescription = string.Empty;
        
        // Unlike AddTimesheet, the project is cleared rather than set to the first one.
        SelectedProject = null;
        
        SelectedTaskType = null;
        _isResettingHours = true;
        HoursHH = "00";
        HoursMM = "00";
        _isResettingHours = false;
        Hours = 0;
        // In leave mode this puts the leave hours (4 or 8) back after the zeroing above; otherwise
        // it zeroes again and enables the hour fields.
        UpdateHoursForLeave();
        ProjectError = null;
        TaskTypeError = null;
        HoursError = null;
        DescriptionError = null;
    }

    private async Task LoadTimesheetForSelectedDateAsync()
    {
        if (SelectedDate is null)
        {
            return;
        }

        // Captured so the server reply can be checked against the date that is selected when it
        // arrives.
        var entryDate = DateOnly.FromDateTime(SelectedDate.Value.Date);

        // Local first so the user sees the day at once (online or off)...
        await LoadLocalRowsAsync(entryDate);

        // ...then pull the day from the server and re-read it.
        var reached = await _timesheetSync.PullDateAsync(_employeeId, entryDate);
        // Discards the result if the date changed during PullDateAsync, so an older reply cannot
        // overwrite the newer day.
        if (SelectedDate is null || DateOnly.FromDateTime(SelectedDate.Value.Date) != entryDate)
        {
            return; // the user moved on while the request was in flight
        }

        SyncStatusMessage = reached
            ? null
            : "Offline - showing the timesheet saved on this device.";
        // The day is read again only when the pull reached the server, since otherwise the store
        // is unchanged.
        if (reached)
        {
            await LoadLocalRowsAsync(entryDate);
        }
    }

    /// <summary>
    /// Rebuilds TimesheetList for one date: stored rows first, minus any whose staged edit or open
    /// edit replaces them, then the staged rows appended after them.
    /// </summary>
    private async Task LoadLocalRowsAsync(DateOnly entryDate)
    {
        await using var context = await _dbFactory.CreateDbContextAsync();

        var entries = await context.TimesheetEntry
            .Where(t => t.EmployeeId == _employeeId && t.EntryDate == entryDate)
            .ToListAsync();

        // Names come from all projects and task types, active or not, so older rows keep their
        // labels; an unknown id shows an empty name.
        var projectNames = await context.Project.ToDictionaryAsync(p => p.Id, p => p.Name);
        var taskTypeNames = await context.TaskTypeMaster.ToDictionaryAsync(t => t.Id, t => t.Name);

        // Taken before the list is cleared; only staged rows for this date are carried over.
        IReadOnlyList<TimesheetEntryRow> staged = TimesheetList
            .Where(t => (t.Id == 0 || t.IsEdited) && t.EntryDate == entryDate)
            .ToList();

        // Stored rows with these ids are skipped so the user's edited version is shown instead.
        var stagedEditIds = staged.Where(t => t.Id != 0).Select(t => t.Id).ToHashSet();

        // The row being edited is out of TimesheetList; don't reload its stored copy.
        if (_editingRow is not null)
        {
            stagedEditIds.Add(_editingRow.Id);
        }

        TimesheetList.Clear();

        foreach (var entry in entries.Where(e => !stagedEditIds.Contains(e.Id)))
        {
            TimesheetList.Add(new TimesheetEntryRow
            {
                Id = entry.Id,
                EntryDate = entry.EntryDate,
                ProjectId = entry.ProjectId,
                
                ProjectName = projectNames.GetValueOrDefault(entry.ProjectId, string.Empty),
                TaskTypeId = entry.TaskTypeId,
                TaskTypeName = taskTypeNames.GetValueOrDefault(entry.TaskTypeId, string.Empty),
                Hours = entry.Hours,
                Description = entry.Description,
                IsLeave = entry.IsLeave,
                IsSynced = entry.SyncedTs is not null,
                SyncError = entry.SyncError
            });
        }

        foreach (var stagedRow in staged)
        {
            TimesheetList.Add(stagedRow);
        }

        // Counts all stored rows, including the one being edited; two stored rows and no open edit
        // lock the form.
        IsFormEnabled = entries.Count == 0 || IsEditingEntry;
        UpdateSaveButtonState();
    }

    private void UpdateHoursForLeave()
    {
        if (!IsLeaveMode)
        {
            IsHoursEnabled = true;
            // Zeroing the hour text must not trigger a recompute between the two fields; Hours is
            // set to 0 just below.
            _isResettingHours = true;
            HoursHH = "00";
            HoursMM = "00";
            _isResettingHours = false;
            Hours = 0;
            return;
        }

        // Leave hours are fixed: 4 for a half day and 8 for any other leave type.
        IsHoursEnabled = false;
        (string, string) leaveHours = SelectedLeaveType switch
        {
            "First Half" or "Second Half" => ("04", "00"),
            _ => ("08", "00")
        };
        // Assigned without the guard, so UpdateHoursFromHhMm runs and Hours ends at 8 or 4.
        HoursHH = leaveHours.Item1;
        HoursMM = leaveHours.Item2;
    }

    private void UpdateHoursFromHhMm()
    {
        if (_isResettingHours)
        {
            return;
        }

        // Text that is not a number leaves Hours at its previous value.
        if (!int.TryParse(HoursHH, out int hh) || !int.TryParse(HoursMM, out int mm))
        {
            return;
        }

        // Minutes of 60 or more carry into hours: "01" and "90" give hh 2, mm 30, so Hours is 2.5.
        if (mm >= 60)
        {
            hh += mm / 60;
            mm %= 60;
        }

        Hours = hh + (mm / 60.0);
    }

    [RelayCommand]
    private void AddTimesheet()
    {
        if (!ValidateAdd())
        {
            return;
        }

        // An edited row keeps its original Id and EntryDate; a new row takes the selected date.
        var row = new TimesheetEntryRow
        {
            Id = _editingRow?.Id ?? 0,
            EntryDate = _editingRow?.EntryDate ?? DateOnly.FromDateTime((SelectedDate ?? DateTime.Now).Date),
            ProjectId = IsLeaveMode ? 0 : SelectedProject?.Id ?? 0,
            ProjectName = IsLeaveMode ? string.Empty : SelectedProject?.Name ?? string.Empty,
            TaskTypeId = IsLeaveMode ? LeaveTaskTypeIds[SelectedLeaveType] : SelectedTaskType?.Id ?? 0,
            TaskTypeName = IsLeaveMode ? SelectedLeaveType : SelectedTaskType?.Name ?? string.Empty,
            Hours = Hours,
            Description = TaskDescription,
            IsLeave = IsLeaveMode,
            IsEdited = _editingRow?.Id > 0
        };

        TimesheetList.Add(row);
        // A finished edit puts the form back as it was before the edit, as CancelEdit does.
        if (_editingRow != null) IsFormEnabled = _wasFormEnabledBeforeEdit;
        _editingRow = null;
        IsEditingEntry = false;
        FormActionLabel = "+ Add";
        UpdateSaveButtonState();

        // Project/TaskType and Hours reset at once for the next row.
        TaskDescription = string.Empty;
        // The project returns to the first one, whereas ResetForm leaves it empty.
        SelectedProject = ProjectList.FirstOrDefault();
        SelectedTaskType = null;

        // In leave mode the fixed leave hours stay for the next row instead of being zeroed.
        if (!IsLeaveMode)
        {
            _isResettingHours = true;
            HoursHH = "00";
            HoursMM = "00";
            _isResettingHours = false;
            Hours = 0;
        }
        else
        {
            UpdateHoursForLeave();
        }
    }

    private void EditTimesheet(TimesheetEntryRow? row)
    {
        if (row is null)
        {
            return;
        }

        ErrorMessage = null;
        _editingRow = row;
        // Taking the row out keeps it from showing twice; LoadLocalRowsAsync also skips its stored
        // copy while _editingRow is set.
        TimesheetList.Remove(row);

        // Setting this runs UpdateHoursForLeave, whose hours are then replaced by the row's own
        // below.
        IsLeaveMode = row.IsLeave;
        SelectedProject = ProjectList.FirstOrDefault(p => p.Id == row.ProjectId);
        if (row.IsLeave)
        {
            // An id that matches no key yields a default pair with a null Key, so the type falls
            // back to "Full".
            SelectedLeaveType = LeaveTaskTypeIds.FirstOrDefault(kv => kv.Value == row.TaskTypeId).Key ?? "Full";
            SelectedTaskType = null;
        }
        else
        {
            SelectedTaskType = TaskTypeList.FirstOrDefault(t => t.Id == row.TaskTypeId);
        }

        TaskDescription = row.Description ?? string.Empty;
        _isResettingHours = true;
        // 7.75 hours gives "07" and round(0.75 × 60) = 45, shown as "45".
        HoursHH = ((int)row.Hours).ToString("00");
        HoursMM = ((int)Math.Round((row.Hours - (int)row.Hours) * 60)).ToString("00");
        _isResettingHours = false;
        Hours = row.Hours;

        // Saved before the form is forced on, so a locked day locks again when the edit ends.
        _wasFormEnabledBeforeEdit = IsFormEnabled;
        IsFormEnabled = true;

        IsEditingEntry = true;
        FormActionLabel = "Update";
        UpdateSaveButtonState();
    }

    [RelayCommand]
    private void CancelEdit()
    {
        if (_editingRow is null)
        {
            return;
        }

        // The row goes back at the end of the list, not at its old position.
        TimesheetList.Add(_editingRow);
        _editingRow = null;

        IsEditingEntry = false;
        FormActionLabel = "+ Add";
        IsFormEnabled = _wasFormEnabledBeforeEdit;
        TaskDescription = string.Empty;
        ErrorMessage = null;
        UpdateSaveButtonState();
    }

    private bool ValidateAdd()
    {
        // All four checks run rather than stopping at the first failure, so every field shows its
        // message at once.
        ProjectError = !IsLeaveMode && SelectedProject is null ? "Project is required" : null;
        TaskTypeError = !IsLeaveMode && SelectedTaskType is null ? "Task Type is required" : null;
        HoursError = Hours <= 0 ? "Hours are required" : null;
        DescriptionError = string.IsNullOrWhiteSpace(TaskDescription)
            ? IsLeaveMode ? "Leave description is required" : "Task description is required"
            : null;
        return ProjectError is null && TaskTypeError is null && HoursError is null && DescriptionError is null;
    }

    [RelayCommand]
    private async Task SaveTimesheetsAsync()
    {
        // Only staged rows are sent; stored rows that were not changed are left out.
        var changes = TimesheetList
            .Where(t => t.Id == 0 || t.IsEdited)
            .Select(t => new TimesheetChange(t.Id, t.EntryDate, t.ProjectId, t.TaskTypeId, t.Hours, t.Description, t.IsLeave))
            .ToList();

        // With nothing staged the method returns without a result, and Saved is not raised.
        if (changes.Count == 0)
        {
            return;
        }

        try
        {
            var result = await _timesheetSync.SaveAsync(_employeeId, changes);

            // The local result, not reachability.
            LastSaveResult = result.Status != TimesheetSaveStatus.Rejected;
            ErrorMessage = result.Status == TimesheetSaveStatus.Rejected
                ? result.Message ?? "The server rejected this timesheet."
                : null;
            SyncStatusMessage = result.Status == TimesheetSaveStatus.SavedOffline
                ? "Saved on this device - it will sync automatically when the connection is back."
                : null;

            // Drop the staged rows and reload the day from the local store.
            var savedRows = TimesheetList.Where(t => t.Id == 0 || t.IsEdited).ToList();
            foreach (var row in savedRows)
            {
                TimesheetList.Remove(row);
            }

            if (SelectedDate is not null)
            {
                await LoadLocalRowsAsync(DateOnly.FromDateTime(SelectedDate.Value.Date));
            }

            if (!LastSaveResult)
            {
                return;
            }

            ShowToast("Timesheet saved successfully");

            // Stays true unless the server reports another unfilled date, so an offline save lets
            // the view close.
            var canClose = true;
            if (result.Status == TimesheetSaveStatus.Synced)
            {
                // Uses the pending state returned with the save and asks the server only when none
                // came back.
                var pending = result.Pending ?? await _timesheetSync.GetPendingAsync(_employeeId);
                IsAllFilled = pending is not null && pending.NextUnfilledDate is null;
                if (pending?.NextUnfilledDate is { } next)
                {
                    var selectedDate = SelectedDate ?? DateTime.Today;
                    // If the next unfilled date is the current day, the view stays on it.
                    if (next != DateOnly.FromDateTime(selectedDate.Date))
                    {
                        // Another date is still unfilled: move to it and let the server decide whether the
                        // dialog may close.
                        canClose = pending.IsCloseEnable;
                        // GoToDateAsync cancels any open edit, resets the form and loads the new
                        // day.
                        await GoToDateAsync(next.ToDateTime(TimeOnly.MinValue));
                        // Set after the navigation, because the load clears SyncStatusMessage when
                        // the server is reached.
                        SyncStatusMessage = $"Saved. {next:dd-MMM-yy} is not filled yet - please fill it too.";
                    }
                }
            }

            Saved?.Invoke(canClose);
        }
        catch (Exception ex)
        {
            LastSaveResult = false;
            ErrorMessage = ex.Message;
        }
    }

    private async Task GoToDateAsync(DateTime date)
    {
        // The flag stops OnSelectedDateChanged from starting a fire-and-forget load, since this
        // method awaits the load itself.
        _isInitializingDate = true;
        try
        {
            // Same future-clamp as LoadDefaultDateAsync.
            SelectedDate = date.Date > DateTime.Today ? DateTime.Today : date.Date;
        }
        finally
        {
            _isInitializingDate = false;
        }

        CancelEdit();
        ResetForm();
        await LoadTimesheetForSelectedDateAsync();
    }

    // Enabled whenever there is anything to save: new staged rows, or an edit the user made to a synced one
    // (Id > 0 && IsEdited).
    private void UpdateSaveButtonState()
    {
        // A list that is empty or holds only stored rows disables Save.
        IsSaveButtonEnabled = TimesheetList.Any(t => t.Id == 0 || t.IsEdited);
    }

    partial void OnSelectedDateChanged(DateTime? value)
    {
        MaxSelectableDate = DateTime.Today;

        var selectedDate = value?.Date;
        // A null value compares as false here; a future date is replaced by today, which runs this
        // handler again for today, so this call returns.
        if (selectedDate > DateTime.Today)
        {
            SelectedDate = DateTime.Today;
            return;
        }

        if (_isInitializingDate || value is null)
        {
            return;
        }

        // An open edit is put back into the list before the form is reset for the new day.
        CancelEdit();
        ResetForm();
        // Fire-and-forget.
        _ = LoadTimesheetForSelectedDateAsync();
    }

    /// <summary>
    /// Switching leave mode or leave type sets the fixed leave hours or zeroes the hour fields.
    /// </summary>
    partial void OnIsLeaveModeChanged(bool value) => UpdateHoursForLeave();
    partial void OnSelectedLeaveTypeChanged(string value) => UpdateHoursForLeave();

    partial void OnHoursHHChanged(string value) => UpdateHoursFromHhMm();
    partial void OnHoursMMChanged(string value) => UpdateHoursFromHhMm();

    /// <summary>
    /// Changing a field clears its own validation message.
    /// </summary>
    partial void OnTaskDescriptionChanged(string value) => DescriptionError = null;
    partial void OnSelectedProjectChanged(IdLookupItem? value) => ProjectError = null;
    partial void OnSelectedTaskTypeChanged(IdLookupItem? value) => TaskTypeError = null;

    // Raised after a successful save; the argument tells whether the view may close.
    public event Action<bool>? Saved;

    // =========================================================
    // SAVE TOAST
    // =========================================================
    private CancellationTokenSource? _toastCts;

    private void ShowToast(string message)
    {
        // Cancelling the previous timer stops it from clearing the new message early.
        _toastCts?.Cancel();
        var cts = new CancellationTokenSource();
        _toastCts = cts;

        ToastMessage = message;
        _ = HideToastAfterDelayAsync(cts.Token);
    }

    private async Task HideToastAfterDelayAsync(CancellationToken ct)
    {
        try
        {
            // Task.Delay throws TaskCanceledException when the token is cancelled, so a superseded
            // timer never clears the text.
            await Task.Delay(TimeSpan.FromSeconds(3), ct);
            ToastMessage = null;
        }
        catch (TaskCanceledException)
        {
            // A newer toast superseded this one before it expired - leave its message visible.
        }
    }
}
