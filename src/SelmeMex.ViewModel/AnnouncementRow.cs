/*
 * Display row for one announcement, with title, short description and time label, each set once at
 * creation.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelmeMex.ViewModel;

public sealed partial class AnnouncementRow : ObservableObject
{
    public string Title { get; init; } = string.Empty;
    public string ShortDescription { get; init; } = string.Empty;
    public string TimeLabel { get; init; } = string.Empty;
}
