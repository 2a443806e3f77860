/*
 * Turns three bound percentages into one ring slice centred at (64, 64), chosen by the converter
 * parameter. Convert clamps the inputs and picks the slice's start and sweep from the fixed order
 * active, idle, away. BuildSlice then traces the slice as one closed figure: an outer arc, a line
 * inward, and an inner arc back.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace SelmeMex.App.Converters;

/// <summary>
/// Builds the geometry for one productivity donut slice from three values: active percent, idle percent and away percent.
/// </summary>
public sealed partial class ProductivityRingSegmentConverter : IMultiValueConverter
{
    private static readonly Point Center = new(64, 64);

    private const double OuterRadius = 58;

    private const double InnerRadius = 40;

    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Fewer than three values gives no geometry, so nothing is drawn.
        if (values.Count < 3)
        {
            return null;
        }

        var active = ToPercent(values[0]);
        var idle = ToPercent(values[1]);
        var away = ToPercent(values[2]);

        // A missing or non-numeric parameter falls back to segment 0, the active slice; any value
        // above 2 is treated as the away slice.
        var segment = parameter is string text && int.TryParse(text, out var parsed)
            ? parsed
            : 0;

        // Each slice starts where the ones before it end: segment 2 starts at active plus
        // idle.
        var start = segment switch
        {
            1 => active,
            2 => active + idle,
            _ => 0,
        };

        var sweep = segment switch
        {
            0 => active,
            1 => idle,
            _ => away,
        };

        return BuildSlice(start, sweep);
    }

    private static double ToPercent(object? value)
    {
        // Anything that is not a boxed double, including null or an int, counts as 0.
        if (value is not double percent)
        {
            return 0;
        }

        return Math.Clamp(percent, 0, 100);
    }

    private static Geometry? BuildSlice(double startPercent, double sweepPercent)
    {
        // A full 100 percent sweep would put the arc's end point on its start, so it is capped
        // just below; slivers of 0.1 or less are dropped.
        sweepPercent = Math.Min(sweepPercent, 99.9);

        if (sweepPercent <= 0.1)
        {
            return null;
        }

        var start = AnglePercentToRadians(startPercent);
        var end = AnglePercentToRadians(startPercent + sweepPercent);

        // More than half the circle needs the large-arc flag; for example, 60 percent sweeps 216
        // degrees.
        var largeArc = sweepPercent > 50;
        var outerStart = PointOnCircle(OuterRadius, start);
        var outerEnd = PointOnCircle(OuterRadius, end);
        var innerEnd = PointOnCircle(InnerRadius, end);
        var innerStart = PointOnCircle(InnerRadius, start);

        var builder = new StreamGeometry();
        using (var context = builder.Open())
        {
            context.BeginFigure(outerStart, isFilled: true);
            context.ArcTo(outerEnd, new Size(OuterRadius, OuterRadius), 0, largeArc, SweepDirection.Clockwise, isStroked: true);
            context.LineTo(innerEnd, isStroked: true);
            // The inner arc runs back counter-clockwise so the outline closes into a band between
            // the two radii.
            context.ArcTo(innerStart, new Size(InnerRadius, InnerRadius), 0, largeArc, SweepDirection.CounterClockwise, isStroked: true);
            context.EndFigure(isClosed: true);
        }

        return builder;
    }

    private static double AnglePercentToRadians(double percent)
    {
        // Percent 0 maps to -90 degrees and 25 percent to 0 degrees; for example, 50 percent gives
        // 90.
        var angle = -90 + (percent / 100d * 360);
        return angle * Math.PI / 180d;
    }
}
