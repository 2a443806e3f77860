using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using SelmeMex.App.Views;
using SelmeMex.ViewModel;

namespace SelmeMex.App.Views.Pages;

public partial class ActivityLogPage : UserControl
{
    private static readonly TimeSpan RefreshInterval = TimeSpan.FromSeconds(15);
    private DispatcherTimer? _refreshTimer;

    public ActivityLogPage()
    {
        InitializeComponent();
        Loaded += (_, _) => StartAutoRefresh();
        Unloaded += (_, _) => StopAutoRefresh();
    }

    private void StartAutoRefresh()
    {
        // Stopping first keeps a repeated Loaded from leaving two timers ticking.
        StopAutoRefresh();
        _refreshTimer = new DispatcherTimer { Interval = RefreshInterval };
        _refreshTimer.Tick += async (_, _) =>
        {
            if (DataContext is ActivityLogViewModel vm)
            {
                await vm.RefreshAsync();
            }
        };
        _refreshTimer.Start();
    }

    private void StopAutoRefresh()
    {
        _refreshTimer?.Stop();
        _refreshTimer = null;
    }

    private async void OnRefreshClicked(object? sender, RoutedEventArgs e)
    {
        if (DataContext is ActivityLogViewModel vm)
        {
            await vm.RefreshAsync();
        }
    }

    /// <summary>
    /// Loads (or reloads) the dialog's allowed-reason dropdown for the currently
    /// selected status, replacing whatever was there before.
    /// </summary>
    /// <param name="clearSelection">
    /// True when the user just switched Active/Idle in the dialog — the previous
    /// reason isn't valid for the new status, so it's cleared. False on initial
    /// load, where the caller pre-selects the saved reason afterwards.
    /// </param>
    private static async Task RefreshReasonOptionsAsync(ActivityLogViewModel vm, ActivityEditDialogViewModel dialogVm, bool clearSelection)
    {
        // Only the exact label "Active" passes true; any other label, including null, passes
        // false.
        var statusReasons = await vm.LoadReasonOptionsAsync(dialogVm.EventTypeLabel == "Active");
        if (clearSelection)
        {
            // Cleared before the options are replaced, so the selection never refers to an item no
            // longer in the list.
            dialogVm.SelectedReason = null;
        }

        dialogVm.ReasonOptions.Clear();
        foreach (var item in statusReasons)
        {
            dialogVm.ReasonOptions.Add(item);
        }
    }

    /// <summary>
    /// Requires a selected reason; confirming without one throws. For example, reason "Break" with
    /// remarks "lunch" gives "Break: lunch".
    /// </summary>
    private static string ComposeRemarks(ActivityEditDialogViewModel dialogVm) =>
        $"{dialogVm.SelectedReason!.Name}: {dialogVm.Remarks}";

    /// <summary>
    /// Best-effort split of a saved remarks string back into a matched
    /// reason + free-text portion, for pre-filling the edit dialog. Matching is
    /// by name prefix (case-insensitive). If nothing matches, the whole
    /// string is treated as free text with no reason selected.
    /// </summary>
    private static void SplitExistingRemarks(ActivityEditDialogViewModel dialogVm, string? savedRemarks)
    {
        savedRemarks ??= string.Empty;
        foreach (var option in dialogVm.ReasonOptions)
        {
            // The ": " separator must stay identical to ComposeRemarks, or edits lose their
            // reason. For example, "break: lunch" matches option "Break" and leaves "lunch" as
            // free text.
            var prefix = $"{option.Name}: ";
            if (savedRemarks.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                dialogVm.SelectedReason = option;
                dialogVm.Remarks = savedRemarks.Substring(prefix.Length);
                return;
            }
        }

        dialogVm.Remarks = savedRemarks;
    }

    private async void OnAddClicked(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not ActivityLogViewModel vm)
        {
            return;
        }

        string? error = null;
        var dialogVm = new ActivityEditDialogViewModel { Title = "Add Activity", IsEventTypeSelectable = true };
        // Reload the reasons and clear the picked one when the user switches
        // Active/Idle, since the allowed reasons differ per status.
        dialogVm.PropertyChanged += async (_, args) =>
        {
            if (args.PropertyName == nameof(ActivityEditDialogViewModel.EventTypeLabel))
            {
                await RefreshReasonOptionsAsync(vm, dialogVm, clearSelection: true);
            }
        };

        await RefreshReasonOptionsAsync(vm, dialogVm, clearSelection: false);

        // The same dialogVm is reopened on each pass, so the user's input survives and the
        // returned error is shown; a null error ends the loop, while Cancel returns without a
        // redraw.
        do
        {
            dialogVm.ValidationError = error;
            var confirmed = await new ActivityEditDialog { DataContext = dialogVm }.ShowDialog<bool>(GetOwnerWindow());
            if (!confirmed)
            {
                return;
            }

            error = await vm.TryAddAsync(dialogVm.StartTime!.Value, dialogVm.EndTime!.Value, ComposeRemarks(dialogVm), dialogVm.EventTypeLabel);
        }
        while (error != null);

        RedrawAfterDialog();
    }

    private async void OnEditClicked(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not ActivityLogViewModel vm || sender is not Button { DataContext: ActivityLogRow row })
        {
            return;
        }

        string? error = null;
        var dialogVm = new ActivityEditDialogViewModel
        {
            Title = "Edit Activity",
            StartTime = row.StartTime,
            EndTime = row.EndTime,
            IsEventTypeSelectable = false,
            EventTypeLabel = row.EventTypeLabel,
        };

        await RefreshReasonOptionsAsync(vm, dialogVm, clearSelection: false);
        // Reasons must be loaded first, because the split matches against ReasonOptions; in the
        // other order no reason would ever be pre-selected.
        SplitExistingRemarks(dialogVm, row.Remarks);

        do
        {
            dialogVm.ValidationError = error;
            var confirmed = await new ActivityEditDialog { DataContext = dialogVm }.ShowDialog<bool>(GetOwnerWindow());
            if (!confirmed)
            {
                return;
            }

            error = await vm.TryApplyEditAsync(row, dialogVm.StartTime!.Value, dialogVm.EndTime!.Value, ComposeRemarks(dialogVm));
        }
        while (error != null);

        RedrawAfterDialog();
    }

    /// <summary>
    /// Assumes the page's top level is a Window; any other top level makes the cast throw.
    /// </summary>
    private Window GetOwnerWindow() => (Window)TopLevel.GetTopLevel(this)!;

    /// <summary>
    /// After a modal dialog closes, re-raises the owner window and queues a
    /// deferred measure and redraw of this page and the window, so the window
    /// is repainted instead of being left blank.
    /// </summary>
    private void RedrawAfterDialog()
    {
        var owner = GetOwnerWindow();
        owner.Activate();
        Dispatcher.UIThread.Post(() =>
        {
            InvalidateMeasure();
            InvalidateVisual();
            owner.InvalidateVisual();
        }, DispatcherPriority.Render);
    }
}
