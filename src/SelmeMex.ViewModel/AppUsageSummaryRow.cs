/*
 * Display row for one application's usage, with its name, formatted duration and percentage share,
 * set at creation.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelmeMex.ViewModel;

public sealed partial class AppUsageSummaryRow : ObservableObject
{
    public string AppName { get; init; } = string.Empty;
    public string DurationLabel { get; init; } = string.Empty;
    public double SharePercent { get; init; }
}
