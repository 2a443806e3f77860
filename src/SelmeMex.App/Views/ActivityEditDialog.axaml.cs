/*
 * Window that closes itself with true when its edit view model raises Confirmed and false on
 * Cancelled, giving that result to the dialog's caller.
 */
using Avalonia.Controls;
using SelmeMex.ViewModel;

namespace SelmeMex.App.Views;

public partial class ActivityEditDialog : Window
{
    public ActivityEditDialog()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            if (DataContext is not ActivityEditDialogViewModel vm) return;

            vm.Confirmed += OnConfirmed;
            vm.Cancelled += OnCancelled;
            // Detaching on close stops the view model's events from referencing the closed window.
            Closed += (_, _) =>
            {
                vm.Confirmed -= OnConfirmed;
                vm.Cancelled -= OnCancelled;
            };
        };
    }

    private void OnConfirmed() => Close(true);
    private void OnCancelled() => Close(false);
}
