/*
 * Turns a logout confirmation into two commands that only raise Confirmed or Cancelled, leaving
 * the actual response to subscribers.
 */
using System;
using CommunityToolkit.Mvvm.Input;

namespace SelmeMex.ViewModel;

public partial class LogoutConfirmDialogViewModel : ViewModelBase
{
    public event Action? Confirmed;

    public event Action? Cancelled;

    [RelayCommand]
    private void Confirm()
    {
        // Does nothing if no handler is attached.
        Confirmed?.Invoke();
    }

    [RelayCommand]
    private void Cancel()
    {
        Cancelled?.Invoke();
    }
}
