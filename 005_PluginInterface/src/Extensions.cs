/*
 * Extension methods giving the straight-line distance between two GDI+ points as a float.
 */
using System;
using System.Drawing;

namespace PluginInterface
{
	public static class Extensions
	{
		public static float Distance(this PointF a, PointF b)
		{
			var dx = a.X - b.X;
			var dy = a.Y - b.Y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		public static float Distance(this Point a, Point b)
		{
			// Squaring in float avoids int overflow.
			float dx = a.X - b.X;
			float dy = a.Y - b.Y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}
	}
}
