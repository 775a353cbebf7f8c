/*
 * Draws polygons and circles on an IRenderer using only straight DrawLine calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using FontDialog;
using PluginMeasurement;
using Rendering;

namespace SOLRINEX.Rendering
{
    public static class IRendererExtensions
    {
        /// <summary>
        /// Joins consecutive points, giving Count-1 segments; fewer than two points draw nothing.
        /// </summary>
        public static void DrawPolygon(this IRenderer renderer, List<PointF> points)
        {
            for (var i = 0; i < points.Count - 1; ++i)
            {
                renderer.DrawLine(points[i], points[i + 1]);
            }
        }

        /// <summary>
        /// Left and Right are the two ends of a diameter. For example, (0,0) and (30,40) give a
        /// center of (15,20) and a radius of 25.
        /// </summary>
        public static void DrawCircle(this IRenderer renderer, PointF Left, PointF Right)
        {
            var dh = Right.X - Left.X;
            var dv = Right.Y - Left.Y;
            var diameter = Extensions.Distance(Left, Right);

            PointF Center = new PointF((Left.X + dh / 2), (Left.Y + dv / 2));

            float left = Center.X - diameter / 2 /* dh */;
            float top = Center.Y - diameter / 2 /* dv */;
            float right = Center.X + diameter / 2 /* dh */;
            float bottom = Center.Y + diameter / 2 /* dv */;

            // Both values equal the radius, because the box is a square whose side is the
            // diameter.
            float width = (right - left) * 0.5f;
            float height = (bottom - top) * 0.5f;

            var length = (int)(Math.Abs(width) + Math.Abs(height));
            // The segment count is the rounded-down diameter, at least 12, then cleared to a
            // multiple of 4. For a radius of 25: 50 becomes 48.
            length = Math.Max(length, 12) & ~3;

            // left and top now hold the center, which the loop uses as its origin.
            left += width;
            top += height;

            // Each step covers 360/length degrees, so the segments close the full circle.
            for (int i = 0; i < length; ++i)
            {
                var r1 = -(i + 0) * 360f / length * (float)(Math.PI / 180);
                var r2 = -(i + 1) * 360f / length * (float)(Math.PI / 180);

                var p1 = new PointF(left + (float)Math.Cos(r1) * width, top - (float)Math.Sin(r1) * height);
                var p2 = new PointF(left + (float)Math.Cos(r2) * width, top - (float)Math.Sin(r2) * height);

                renderer.DrawLine(p1, p2);
            }
        }
    }
}
