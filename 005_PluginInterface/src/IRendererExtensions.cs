using Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PluginInterface
{
	public static class IRendererExtensions
	{
		/// <summary>
		/// Draws a polygon
		/// </summary>
		/// <param name="renderer"></param>
		/// <param name="points">A vector of points representing a closed curve</param>
		public static void DrawPolygon(this IRenderer renderer, List<PointF> points)
		{
			// Each point is joined to the next one. A list with fewer than two points draws
			// nothing.
			for (int i = 0; i < points.Count - 1; i++)
			{
				renderer.DrawLine(points[i], points[i + 1]);
			}
		}

		/// <summary>
		/// Draws a circle using DrawLine method.
		/// </summary>
		/// <param name="renderer"></param>
		/// <param name="Left"></param>
		/// <param name="Right"></param>
		public static void DrawCircle(this IRenderer renderer, PointF Left, PointF Right)
		{
			// Left and Right are the ends of a diameter. The centre is their midpoint and the
			// diameter is their distance.
			var w = Right.X - Left.X;
			var h = Right.Y - Left.Y;

			var d = Extensions.Distance(Left, Right);

			var center = new PointF(((float)Left.X + (float)w / 2.0f), ((float)Left.Y + (float)h / 2.0f));
			float x1 = center.X - d / 2.0f,
				  y1 = center.Y - d / 2.0f,
				  x2 = center.X + d / 2.0f,
				  y2 = center.Y + d / 2.0f;

			var rx = (x2 - x1) * .5f;
			var ry = (y2 - y1) * .5f;
			// One segment per unit of diameter, because rx equals ry and both are half of d.
			var segments = (int)(Math.Abs(rx) + Math.Abs(ry));
			// For example, a diameter of 50 gives 48 segments, and any diameter under 12 gives 12.
			segments = Math.Max(segments, 12) & ~3; // divisible by 4
			// This moves x1 and y1 back onto the centre, so the points below lie on the circle.
			x1 += rx;
			y1 += ry;

			for (var i = 0; i < segments; ++i)
			{
				var a1 = -i * 360.0f / segments * (float)(Math.PI / 180.0);
				var a2 = -(i + 1) * 360.0f / segments * (float)(Math.PI / 180.0);

				var p1 = new PointF(x1 + (float)Math.Cos(a1) * rx, y1 - (float)Math.Sin(a1) * ry);
				var p2 = new PointF(x1 + (float)Math.Cos(a2) * rx, y1 - (float)Math.Sin(a2) * ry);

				renderer.DrawLine(p1, p2);
			}
		}
	}
}
