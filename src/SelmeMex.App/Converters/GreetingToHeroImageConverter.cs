/*
 * Maps a greeting string to one of four bitmaps read from the app's embedded assets, for one-way
 * bindings. The static initializers load the bitmaps once, and every instance shares them, so
 * Convert only returns existing references. If any asset fails to open, the type fails to
 * initialise.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace SelmeMex.App.Converters;

/// <summary>
/// Maps the time-of-day greeting to one of four pre-made hero illustrations.
/// Bitmaps are loaded once into static fields.
/// </summary>
public sealed class GreetingToHeroImageConverter : IValueConverter
{
    private static readonly Bitmap Morning   = Load("sunrise.png");
    private static readonly Bitmap Afternoon = Load("afternoon.png");
    private static readonly Bitmap Evening   = Load("evening.png");
    private static readonly Bitmap Night     = Load("night.png");

    private static Bitmap Load(string fileName)
        => new Bitmap(AssetLoader.Open(new Uri($"avares://SelmeMex.App/Assets/{fileName}")));

    /// <summary>
    /// Anything other than these three exact, case-sensitive strings falls back to the morning
    /// image, including null or a non-string value.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => (value as string) switch
        {
            "Good Afternoon" => Afternoon,
            "Good Evening"   => Evening,
            "Good Night"     => Night,
            _                => Morning,
        };

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
