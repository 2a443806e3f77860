/*
 * Holds the message text shown by the delete alert window.
 */
namespace SelmeMex.ViewModel
{
    public sealed class DeleteAlertWindowViewModel : ViewModelBase
    {
        public string Message { get; set; } = string.Empty;
    }
}
