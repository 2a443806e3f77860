/*
 * Holds the fields of the dialog for editing or adding an activity entry and checks them when the
 * user confirms. The Confirm command clears earlier errors and then tests, in order, that both
 * times are set, that end is after start, that a reason is chosen and that remarks are not blank.
 * The first failure sets a single error text and stops. Only when every check passes does it raise
 * Confirmed, leaving any saving to the listener; Cancel just raises Cancelled.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SelmeMex.ViewModel;

[SuppressMessage("Performance", "CA1822:Mark members as static", Justification = "MVVM commands/partials must be instance-bindable.")]
public partial class ActivityEditDialogViewModel : ViewModelBase
{
    [ObservableProperty]
    public partial string Title { get; set; } = "Edit Activity";

    [ObservableProperty]
    public partial TimeSpan? StartTime { get; set; }

    [ObservableProperty]
    public partial TimeSpan? EndTime { get; set; }

    [ObservableProperty]
    public partial string Remarks { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string? ValidationError { get; set; }

    [ObservableProperty]
    public partial string? ReasonError { get; set; }

    [ObservableProperty]
    public partial string? RemarksError { get; set; }

    [ObservableProperty]
    public partial bool IsEventTypeSelectable { get; set; }

    [ObservableProperty]
    public partial string EventTypeLabel { get; set; } = "Active";

    /// <summary>
    /// Fixed labels for the type picker; TryAddAsync matches them by text and treats any label
    /// other than Active or Idle as Away.
    /// </summary>
    public ObservableCollection<string> EventTypeOptions { get; } = new()
    {
        "Active",
        "Idle",
        "Away"
    };

    /// <summary>
    /// Reasons allowed for the chosen type; the page fills it through LoadReasonOptionsAsync.
    /// </summary>
    public ObservableCollection<IdLookupItem> ReasonOptions { get; } = new();

    [ObservableProperty]
    public partial IdLookupItem? SelectedReason { get; set; }

    public event Action? Confirmed;

    public event Action? Cancelled;

    [RelayCommand]
    private void Confirm()
    {
        // Clearing all three first means a message from an earlier attempt never stays beside a
        // field that now passes.
        ValidationError = ReasonError = RemarksError = null;
        if (!StartTime.HasValue || !EndTime.HasValue)
        {
            ValidationError = "Start and end time are required.";
            return;
        }

        // Equal times fail too: 09:00 to 09:00 gives "End time must be after start time."
        if (EndTime.Value <= StartTime.Value)
        {
            ValidationError = "End time must be after start time.";
            return;
        }

        if (SelectedReason is null)
        {
            ReasonError = "Reason is required.";
            return;
        }

        if (string.IsNullOrWhiteSpace(Remarks))
        {
            RemarksError = "Remarks are required.";
            return;
        }

        Confirmed?.Invoke();
    }

    [RelayCommand]
    private void Cancel() => Cancelled?.Invoke();
}
