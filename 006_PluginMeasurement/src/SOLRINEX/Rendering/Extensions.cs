/*
 * Small helpers for distances and rounding of System.Drawing points, for testing a point against a
 * rectangle, and for giving a length unit's display name.
 */
using System;

using System.Drawing;
using UnitsNet.Units;

namespace PluginMeasurement
{
    public static class Extensions
    {
        public static float Distance(this PointF a, PointF b)
        {
            // Euclidean distance; for example, (3,4) to (0,0) gives 5.
            var x = a.X - b.X;
            var y = a.Y - b.Y;
            return (float)(Math.Sqrt(x * x + y * y));
        }

        public static float Distance(this Point a, Point b)
        {
            // The difference is taken in int and then squared in float.
            float x = a.X - b.X;
            float y = a.Y - b.Y;
            return (float)(Math.Sqrt(x * x + y * y));
        }

        public static Point Round(this PointF p)
        {
            // Rounds each coordinate to the nearest integer.
            return Point.Round(p);
        }

        /// <summary>
        /// The unit's localized name (Unit_*), else its enum name.
        /// </summary>
        public static string ToFriendlyString(this LengthUnit unit)
        {
            // The key is "Unit_" plus the enum name; a missing resource gives null, and the
            // fallback then applies.
            return Localization.ResourceManager.GetString("Unit_" + unit, Localization.Culture) ?? unit.ToString();
        }

        public static bool IntersectsWith(this Rectangle rect, PointF p)
        {
            // Point is rounded first; Rectangle.Contains includes the left and top edges but not
            // the right and bottom ones.
            return rect.Contains(Point.Round(p));
        }
    }
}
