using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using SelmeMex.ViewModel;

namespace SelmeMex.App.Views;

/// <summary>
/// <see cref="Window"/> for a reminder task popup
/// </summary>
public partial class ReminderPopup : Window
{
    /// <summary>
    /// Matches the Width and Height set in the XAML, so text-only popups open at their final size.
    /// </summary>
    private static readonly Size TextSize = new(440, 380);
    private static readonly Size ImageSize = new(640, 440);

    /// <summary>
    /// Binds the popup dimensions to <see cref="ReminderPopupViewModel.HasImage"/>.
    /// </summary>
    public ReminderPopup()
    {
        InitializeComponent();
        // Size is chosen when the DataContext is assigned; HasImage is read only at that moment.
        DataContextChanged += (_, _) =>
        {
            // A null or other DataContext keeps the current size.
            if (DataContext is not ReminderPopupViewModel viewModel) { return; }
            var size = viewModel.HasImage ? ImageSize : TextSize;
            Width = size.Width;
            Height = size.Height;
        };
    }

    /// <summary>
    /// Closes the popup when the Dismiss button is clicked.
    /// </summary>
    /// <param name="sender">Source of the click.</param>
    /// <param name="e">Routed event args.</param>
    private void OnDismissClicked(object? sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Starts dragging the chromeless window from its header.
    /// </summary>
    /// <param name="sender">Source of the pointer press.</param>
    /// <param name="e">Pointer event args.</param>
    private void OnHeaderPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press starts a drag; other buttons do nothing here.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            BeginMoveDrag(e);
        }
    }
}
