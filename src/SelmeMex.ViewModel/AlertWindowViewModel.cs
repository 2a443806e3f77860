/*
 * Carries the text shown in an alert window; Message starts empty and can be set at any time.
 */
using System.Diagnostics.CodeAnalysis;

namespace SelmeMex.ViewModel;

[SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "UI implementation.")]
public sealed class AlertWindowViewModel : ViewModelBase
{
    public string Message { get; set; } = string.Empty;
}
