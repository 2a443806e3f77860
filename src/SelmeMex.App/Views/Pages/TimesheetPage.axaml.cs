using System;
using System.ComponentModel;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.ComponentModel;
using SelmeMex.ViewModel;
using Path = Avalonia.Controls.Shapes.Path;

namespace SelmeMex.App.Views.Pages;

/// <summary>
/// Code-behind of the timesheet page.
/// </summary>
public partial class TimesheetPage : UserControl
{
    private bool _showAllTaskTypes;
    private bool _showAllProjects;
    private AutoCompleteBox _taskTypeAutoComplete;
    private AutoCompleteBox _projectAutoComplete;
    private TimesheetsViewModel _vm;

    public TimesheetPage()
    {
        InitializeComponent();
        // Each entry row is built in code: edit action and warning mark, then the entry's cells.
        EntriesList.ItemTemplate = new FuncDataTemplate<TimesheetEntryRow>((_, _) => BuildEntryRow());

        // Open the search box dropdown when it gets focus
        AddHandler(InputElement.GotFocusEvent, OnSearchBoxGotFocus,
            RoutingStrategies.Direct | RoutingStrategies.Bubble, true);

        // Tunnel routing lets the page see typed text and pastes before the TextBox applies them,
        // so marking them handled stops the change.
        AddHandler(InputElement.TextInputEvent, OnTimePartTextInput, RoutingStrategies.Tunnel);
        AddHandler(TextBox.PastingFromClipboardEvent, OnTimePartPasting, RoutingStrategies.Tunnel);
        // These handlers also run for events already marked handled, so child controls cannot
        // suppress the focus handling.
        AddHandler(InputElement.GotFocusEvent, OnTimePartGotFocus, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
        AddHandler(InputElement.LostFocusEvent, OnTimePartLostFocus, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);

        _taskTypeAutoComplete = this.FindControl<AutoCompleteBox>("TaskTypeAutoComplete");
        if (_taskTypeAutoComplete is not null)
        {
            _taskTypeAutoComplete.FilterMode = AutoCompleteFilterMode.Custom;
            _taskTypeAutoComplete.ItemFilter = FilterTaskType;
            // Resets the show-all flag whenever the dropdown closes, so the next opening filters
            // by the typed text again.
            _taskTypeAutoComplete.DropDownClosed += (_, _) => _showAllTaskTypes = false;
        }

        _projectAutoComplete = this.FindControl<AutoCompleteBox>("ProjectAutoComplete");
        if (_projectAutoComplete is not null)
        {
            _projectAutoComplete.FilterMode = AutoCompleteFilterMode.Custom;
            _projectAutoComplete.ItemFilter = FilterProject;
            _projectAutoComplete.DropDownClosed += (_, _) => _showAllProjects = false;
        }

        // Re-attaches when the DataContext changes; the direct call also covers a DataContext that
        // is already set at construction.
        DataContextChanged += (_, _) => AttachViewModel();
        AttachViewModel();
    }

    private void AttachViewModel()
    {
        // Unsubscribes from the previous view model so a replaced one does not keep updating this
        // page.
        if (_vm is not null)
        {
            _vm.PropertyChanged -= OnViewModelPropertyChanged;
        }

        _vm = DataContext as TimesheetsViewModel;

        if (_vm is not null)
        {
            _vm.PropertyChanged += OnViewModelPropertyChanged;
            // Copies the current selections into the boxes, since changes raised before
            // subscribing were not seen.
            SyncAutoCompleteText(_taskTypeAutoComplete, _vm.SelectedTaskType?.Name);
            SyncAutoCompleteText(_projectAutoComplete, _vm.SelectedProject?.Name);
        }
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Keep the displayed text in sync when the selection changes elsewhere
        // (e.g. the form is reset or populated from the grid).
        switch (e.PropertyName)
        {
            case nameof(TimesheetsViewModel.SelectedTaskType):
                SyncAutoCompleteText(_taskTypeAutoComplete, _vm?.SelectedTaskType?.Name);
                break;
            case nameof(TimesheetsViewModel.SelectedProject):
                SyncAutoCompleteText(_projectAutoComplete, _vm?.SelectedProject?.Name);
                break;
        }
    }

    private static void SyncAutoCompleteText(AutoCompleteBox box, string name)
    {
        if (box is not null)
        {
            box.Text = name ?? string.Empty;
        }
    }

    /// <summary>
    /// Decides which items are shown in the task type dropdown for the current search text.
    /// </summary>
    private bool FilterTaskType(string search, object item)
        => FilterBySelection(_showAllTaskTypes, search, item, (DataContext as TimesheetsViewModel)?.SelectedTaskType?.Name);

    /// <summary>
    /// Decides which items are shown in the project dropdown for the current search text.
    /// </summary>
    private bool FilterProject(string search, object item)
        => FilterBySelection(_showAllProjects, search, item, (DataContext as TimesheetsViewModel)?.SelectedProject?.Name);

    private static bool FilterBySelection(bool showAll, string search, object item, string selectedName)
    {
        if (showAll)
        {
            return true;
        }

        // An empty or whitespace search shows every item.
        if (string.IsNullOrWhiteSpace(search))
        {
            return true;
        }

        // The text still equals the selected item (e.g. the dropdown re-opened on re-focus
        // while the entity is selected) -> show all, so the full list is available for
        // switching to another entity without typing.
        if (selectedName is not null
            && string.Equals(selectedName, search, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Matches IdLookupItem by Name and other items by ToString, ignoring case; an item whose
        // text is null is kept.
        return item is IdLookupItem entry
            ? entry.Name.Contains(search, StringComparison.OrdinalIgnoreCase)
            : item?.ToString()?.Contains(search, StringComparison.OrdinalIgnoreCase) ?? true;
    }

    private void OnTaskTypeDropdownClicked(object sender, RoutedEventArgs e)
        => ToggleDropdown(_taskTypeAutoComplete ?? this.FindControl<AutoCompleteBox>("TaskTypeAutoComplete"), ref _showAllTaskTypes);

    private void OnProjectDropdownClicked(object sender, RoutedEventArgs e)
        => ToggleDropdown(_projectAutoComplete ?? this.FindControl<AutoCompleteBox>("ProjectAutoComplete"), ref _showAllProjects);

    /// <summary>
    /// A second click closes an open dropdown and clears the flag. When opening, the flag is set
    /// before the dropdown opens, so the filter already sees it and shows all items.
    /// </summary>
    private static void ToggleDropdown(AutoCompleteBox box, ref bool showAllFlag)
    {
        if (box is null)
        {
            return;
        }

        if (box.IsDropDownOpen)
        {
            box.IsDropDownOpen = false;
            showAllFlag = false;
            return;
        }

        // Show the full list, independent of the current search text.
        showAllFlag = true;
        // Focuses the box first; the focus handler may open the dropdown as well, which is
        // harmless.
        box.Focus();
        box.IsDropDownOpen = true;
    }

    private static void OnSearchBoxGotFocus(object sender, FocusChangedEventArgs e)
    {
        if (e.Source is Visual vis)
        {
            var box = vis.FindAncestorOfType<AutoCompleteBox>(true);
            // Only boxes with the "search" class open on focus; other AutoCompleteBoxes keep their
            // default behaviour.
            if (box is not null && box.Classes.Contains("search"))
            {
                // Only open the dropdown – the text must NOT be selected, otherwise
                // the user's next key would overwrite the existing suggestion.
                box.IsDropDownOpen = true;
            }
        }
    }

    /// <summary>
    /// Returns true and the maximum value when <paramref name="source"/> is a time part box.
    /// </summary>
    private static bool TryGetTimePart(object source, out TextBox box, out int max)
    {
        box = null;
        max = 0;
        // A box counts as a time part only when it has the "timePart" class and a Tag that parses
        // as an integer; the parsed Tag becomes the upper bound for typed values.
        if (source is TextBox textBox && textBox.Classes.Contains("timePart")
            && int.TryParse(textBox.Tag?.ToString(), out max))
        {
            box = textBox;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Time parts (hours/minutes) accept at most two digits and values up to the maximum given in their tag.
    /// </summary>
    private void OnTimePartTextInput(object sender, TextInputEventArgs e)
    {
        // Ignores sources that are not time parts, and input with no text.
        if (!TryGetTimePart(e.Source, out var box, out var max) || string.IsNullOrEmpty(e.Text))
        {
            return;
        }

        var current = box.Text ?? string.Empty;
        // Ordering the two ends handles a selection made backwards, where SelectionStart is after
        // SelectionEnd.
        var selStart = Math.Min(box.SelectionStart, box.SelectionEnd);
        var selEnd = Math.Max(box.SelectionStart, box.SelectionEnd);
        // Builds the text as it would read after this keystroke replaces the selection, e.g. "5"
        // with "2" selected and "9" typed gives "9"; with the caret after "5" it gives "59".
        var candidate = current[..selStart] + e.Text + current[selEnd..];

        // Rejects more than two characters, any non-digit, or a value above the tag maximum; e.g.
        // with max 23, "24" is blocked and "23" passes. int.Parse cannot fail here because the
        // candidate is one or two ASCII digits.
        if (candidate.Length > 2
            || !candidate.All(char.IsAsciiDigit)
            || int.Parse(candidate) > max)
        {
            e.Handled = true;
        }
    }

    private void OnTimePartPasting(object sender, RoutedEventArgs e)
    {
        // Clipboard content is not validated – block pasting into time parts.
        if (TryGetTimePart(e.Source, out _, out _))
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Select all content so the user can overtype the value.
    /// </summary>
    private void OnTimePartGotFocus(object sender, FocusChangedEventArgs e)
    {
        if (TryGetTimePart(e.Source, out var box, out _))
        {
            // Dispatch so the selection is not cleared by the ongoing pointer press/focus cycle.
            global::Avalonia.Threading.Dispatcher.UIThread.Post(box.SelectAll);
        }
    }

    /// <summary>
    /// Completes single digits with a leading zero, so "7" becomes "07".
    /// </summary>
    private void OnTimePartLostFocus(object sender, RoutedEventArgs e)
    {
        if (TryGetTimePart(e.Source, out var box, out _))
        {
            // Anything that does not parse, including an empty box, becomes "00"; a valid value is
            // padded to two digits, so "7" becomes "07" and "15" stays "15".
            box.Text = int.TryParse(box.Text, out var value) ? value.ToString("00") : "00";
        }
    }

    private void OnLeaveClicked(object sender, RoutedEventArgs e)
    {
        if (DataContext is TimesheetsViewModel vm)
        {
            vm.IsLeaveMode = true;
        }
    }

    private void OnPresentClicked(object sender, RoutedEventArgs e)
    {
        if (DataContext is TimesheetsViewModel vm)
        {
            vm.IsLeaveMode = false;
        }
    }

    private void OnClearClicked(object sender, RoutedEventArgs e)
    {
        if (DataContext is TimesheetsViewModel vm)
        {
            vm.ResetForm();
        }
    }

    /// <summary>
    /// Builds one timesheet entry row: edit action and warning mark, then
    /// date, project, hours and description.
    /// </summary>
    private Grid BuildEntryRow()
    {
        // Fixed 80 for the actions, then stars 1 : 1.6 : 0.8 : 2 (sum 5.4) share the rest. With
        // 540 px left, date gets 100, project 160, hours 80 and description 200.
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("80,*,1.6*,0.8*,2*")
        };

        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(actions, 0);
        row.Children.Add(actions);

        var editIcon = new Path
        {
            Data = Geometry.Parse("M11 4H4a2 2 0 0 0-2 2v14a2 2 0 0 0 2 2h14a2 2 0 0 0 2-2v-7 M18.5 2.5a2.121 2.121 0 0 1 3 3L12 15l-4 1 1-4Z"),
            Width = 18,
            Height = 18,
            Stretch = Stretch.Uniform,
            Stroke = this.FindResource("BrandGradient") as IBrush,
            StrokeThickness = 2,
            StrokeLineCap = PenLineCap.Round,
            StrokeJoin = PenLineJoin.Round
        };

        var editButton = new Button
        {
            Background = Brushes.Transparent,
            Padding = new Thickness(0),
            Width = 24,
            Height = 24,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(6, 2, 0, 2),
            Content = editIcon
        };
        // The row's DataContext is the entry, so the command is looked up on the enclosing
        // UserControl's DataContext instead.
        editButton.Bind(Button.CommandProperty, new Binding("DataContext.EditTimesheetCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) }
        });
        // An empty-path binding passes the row's own DataContext, the entry, as the command
        // parameter.
        editButton.Bind(Button.CommandParameterProperty, new Binding());
        ToolTip.SetTip(editButton, "Edit");
        actions.Children.Add(editButton);

        var warning = new TextBlock
        {
            Text = "⚠",
            Foreground = new SolidColorBrush(Color.Parse("#DC2626")),
            Margin = new Thickness(2, 0, 2, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        warning.Bind(ToolTip.TipProperty, new Binding("SyncError"));
        // The mark stays hidden unless HasSyncError is true; its tooltip text comes from
        // SyncError.
        warning.Bind(Visual.IsVisibleProperty, new Binding("HasSyncError"));
        actions.Children.Add(warning);

        TextBlock Cell(int column, Binding text)
        {
            var cell = new TextBlock { Margin = new Thickness(10) };
            Grid.SetColumn(cell, column);
            cell.Bind(TextBlock.TextProperty, text);
            // Binding to the resource observable keeps the colour in step when AppForeground
            // changes; a one-time lookup would not.
            cell.Bind(TextBlock.ForegroundProperty, cell.GetResourceObservable("AppForeground"));
            row.Children.Add(cell);
            return cell;
        }

        // Day-first order, four-digit year.
        Cell(1, new Binding("EntryDate") { StringFormat = "{0:dd/MM/yyyy}" });
        // Only the project column wraps; the other cells stay on one line.
        Cell(2, new Binding("ProjectName")).TextWrapping = TextWrapping.Wrap;
        Cell(3, new Binding("HoursDisplay"));
        Cell(4, new Binding("Description"));

        return row;
    }
}
