using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace SelmeMex.App.Converters;

/// <summary>
/// Converts a boolean into the password mask character.
/// True → bullets are shown; false → 0 = "no mask, show the chars".
/// TextBox.PasswordChar is char, so we return char.
/// </summary>
public sealed class BoolToPasswordCharConverter : IValueConverter
{
    /// <summary>
    /// Null and non-bool input also give '\0', so the text shows unmasked.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is bool b && b ? '●' : '\0';

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
