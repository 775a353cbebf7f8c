using System;

using System.Drawing;

namespace SOLRINEX.Rendering
{
    public static class Extensions
    {
        public static float Distance(this PointF a, PointF b)
        {
            var x = a.X - b.X;
            var y = a.Y - b.Y;
            return (float)(Math.Sqrt(x * x + y * y));
        }

        public static float Distance(this Point a, Point b)
        {
            // Squaring in float avoids int overflow for far-apart points.
            float x = a.X - b.X;
            float y = a.Y - b.Y;
            return (float)(Math.Sqrt(x * x + y * y));
        }
    }
}
