using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace SelmeMex.App.Converters;

/// <summary>
/// Maps a time-of-day greeting string ("Good Afternoon" / "Good Evening" / "Good Night",
/// otherwise morning) to an emoji icon.
/// </summary>
public sealed class GreetingToIconConverter : IValueConverter
{
    /// <summary>
    /// Uses the same greeting strings as GreetingToHeroImageConverter, so both must change
    /// together. Anything unmatched, including null, gets the sun.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => (value as string) switch
        {
            "Good Afternoon" => "\uD83C\uDF24", // 🌤
            "Good Evening"   => "\uD83C\uDF07", // 🌇
            "Good Night"     => "\uD83C\uDF19", // 🌙
            _                => "\u2600",      // ☀
        };

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
