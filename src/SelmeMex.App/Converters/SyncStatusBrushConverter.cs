using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace SelmeMex.App.Converters;

/// <summary>
/// Maps the sync health flag to the status dot colour: healthy = green, otherwise red.
/// </summary>
public sealed class SyncStatusBrushConverter : IValueConverter
{
    private static readonly IBrush HealthyBrush = new SolidColorBrush(Color.Parse("#22C55E"));
    private static readonly IBrush UnhealthyBrush = new SolidColorBrush(Color.Parse("#DC2626"));

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is true ? HealthyBrush : UnhealthyBrush;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
