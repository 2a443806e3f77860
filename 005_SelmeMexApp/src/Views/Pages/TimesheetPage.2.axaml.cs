using Avalonia.Controls;
using Avalonia.Interactivity;
using SelmeMex.App;
using SelmeMex.App.ViewModels;
using SelmeMex.Domain.Entities.Master;
using SelmeMex.ViewModel;
using Avalonia.Markup.Xaml;

namespace SelmeMex.App.Views.Pages;

public partial class TimesheetPage : UserControl
{
    private TimesheetViewModel? VM =>
        DataContext as TimesheetViewModel;
    public TimesheetPage()
    {
        InitializeComponent();
        // Initialization waits for Loaded so DataContext is set, and it repeats each time the page
        // is reattached.
        Loaded += async (_, _) =>
        {
            if (DataContext is TimesheetViewModel vm)
                await vm.InitAsync();
        };
    }

    /// <summary>
    /// Flipping IsLeaveSelected makes the XAML bindings swap between project and leave fields.
    /// </summary>
    private void OnLeaveClicked(object? sender, RoutedEventArgs e) =>
        VM!.IsLeaveSelected = true;

    private void OnPresentClicked(object? sender, RoutedEventArgs e) =>
        VM!.IsLeaveSelected = false;
}
