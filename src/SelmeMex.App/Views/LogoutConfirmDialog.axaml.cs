/*
 * Closes this logout confirmation window with true when its view model raises Confirmed, or false
 * when it raises Cancelled.
 */
using Avalonia.Controls;
using SelmeMex.ViewModel;

namespace SelmeMex.App.Views;

public partial class LogoutConfirmDialog : Window
{
    public LogoutConfirmDialog()
    {
        InitializeComponent();

        DataContextChanged += (_, _) =>
        {
            if (DataContext is not LogoutConfirmDialogViewModel viewModel)
            {
                return;
            }

            // Avalonia hands the bool given to Close back as the result of ShowDialog.
            viewModel.Confirmed += () => Close(true);
            viewModel.Cancelled += () => Close(false);
        };
    }
}
