/*
 * Chooses between two settable brushes from a bound boolean, for one-way bindings only.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;
using Avalonia.Media;

namespace SelmeMex.App.Converters;

/// <summary>
/// Converts a boolean to one of two brushes.
/// </summary>
public sealed class BoolToBrushConverter : IValueConverter
{
    public IBrush? TrueBrush { get; set; }
    public IBrush? FalseBrush { get; set; }

    /// <summary>
    /// Only a boxed true yields TrueBrush; false, null or any non-bool value gives FalseBrush,
    /// which may itself be null.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is bool b && b ? TrueBrush : FalseBrush;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
