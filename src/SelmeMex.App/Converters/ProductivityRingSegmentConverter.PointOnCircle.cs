using Avalonia;

namespace SelmeMex.App.Converters;

public sealed partial class ProductivityRingSegmentConverter
{
    /// <summary>
    /// The point at the given radius and angle (radians, 0 = right, clockwise on screen) around
    /// the ring's centre.
    /// </summary>
    private static Point PointOnCircle(double radius, double radians)
        => new(Center.X + radius * Math.Cos(radians), Center.Y + radius * Math.Sin(radians));
}
