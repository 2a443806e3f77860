using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace SelmeMex.App.Converters;

/// <summary>
/// Maps an event type string to a colour brush used as a row badge.
///
/// Active = green, Idle = orange, anything else = grey.
/// </summary>
public sealed class EventTypeBadgeBrushConverter : IValueConverter
{
    /// <summary>
    /// Static, so every instance and every row shares the same three brushes.
    /// </summary>
    private static readonly IBrush ActiveBrush = new SolidColorBrush(Color.Parse("#16A34A"));
    private static readonly IBrush IdleBrush   = new SolidColorBrush(Color.Parse("#EA580C"));
    private static readonly IBrush AwayBrush   = new SolidColorBrush(Color.Parse("#6B7280"));

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Matching is exact and case-sensitive. Any other string, null or a non-string value gets
        // the grey brush.
        return value switch
        {
            "Active" => ActiveBrush,
            "Idle"   => IdleBrush,
            _        => AwayBrush,
        };
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
