/*
 * Measures a circle defined by two dragged points, Left and Right, which are the ends of a
 * diameter. Every change to those vertices goes through UpdateInternal, which derives the centre
 * Position and the Radius. The area, perimeter and diameter properties, hit testing and drawing
 * all read those two values. Hit testing sets _pickedIndex (0 and 1 for the endpoints, 2 for the
 * centre, MOVE_ALL for the outline), and Update then moves the matching point. The annotation is
 * stored relative to Left, so moving the circle carries its label along.
 */
using System;
using System.Collections.Generic;
using Rendering;
using System.Drawing;

using UnitsNet;
using UnitsNet.Units;

namespace PluginMeasurement
{
	public class CircleObject : VerexListObject, IAreaMeasurand, IPerimeterMeasurand, IDiameterMeasurand
	{
		PointF Position;
		float Radius;

		PointF Left
		{
			get { return _vertices[0]; }
			set { _vertices[0] = value; }
		}

		PointF Right
		{
			get { return _vertices[1]; }
			set { _vertices[1] = value; }
		}

		public CircleObject(params PointF[] points) : base("Circle", points)
		{
		}

		public CircleObject() : base("Circle", PointF.Empty, PointF.Empty)
		{
		}

		protected override void Create(List<PointF> vertices)
		{
			base.Create(vertices);
			UpdateInternal();
		}

		/// <summary>
		/// The centre is the midpoint of Left and Right and the radius is half their distance; e.g.
		/// Left (0,0) and Right (60,80) give diameter 100, Position (30,40) and Radius 50.
		/// </summary>
		void UpdateInternal()
		{
			float Width = Right.X - Left.X;
			float Height = Right.Y - Left.Y;
			float diam = (float)Math.Sqrt(Width * Width + Height * Height);
			Position = new PointF(Left.X + Width / 2, Left.Y + Height / 2);
			Radius = diam / 2;
		}

		/// <summary>
		/// Pixel values are divided by Dpi once per length dimension, so area uses Dpi squared;
		/// with Radius 50 and Dpi 10 the unrounded area is 2500 times pi over 100, about 78.54.
		/// </summary>
		public float Area
		{
			get { return Measurement.Round(Radius * Radius * 3.1415927f / (Measurement.Dpi * Measurement.Dpi)); }
		}

		public float Perimeter
		{
			get { return Measurement.Round(3.1415927f * 2 * Radius / Measurement.Dpi); }
		}

		public float Diameter
		{
			get { return Measurement.Round(Radius * 2 / Measurement.Dpi); }
		}

		public override string ToString()
		{
			var u = Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
			return "Circumference: " + Perimeter.ToString() + " " + u + "\nArea: " + Area.ToString() + " " + u + "²\nDiameter: " + Diameter.ToString() + " " + u;
		}

		public override bool checkMouseOver(float x, float y, bool pickLine)
		{
			var p = Measurement.MousePointFromDataPoint(Left);
			var testRectangle0 = new RectangleF(p.X - 4, p.Y - 4, 8, 8);
			// A handle counts as hit when the 8x8 window-space boxes around it and around the
			// cursor overlap, checked in the order Left, Right, centre.
			var pickRectangle = new RectangleF(x - 4, y - 4, 8, 8);
			if (RectangleF.Intersect(pickRectangle, testRectangle0) != RectangleF.Empty)
			{
				_pickedIndex = 0;
				return true;
			}
			var q = Measurement.MousePointFromDataPoint(Right);
			var testRectangle1 = new RectangleF(q.X - 4, q.Y - 4, 8, 8);
			if (RectangleF.Intersect(pickRectangle, testRectangle1) != RectangleF.Empty)
			{
				_pickedIndex = 1;
				return true;
			}
			var n = Measurement.MousePointFromDataPoint(Position);
			var testRectangle2 = new RectangleF(n.X - 4, n.Y - 4, 8, 8);
			if (RectangleF.Intersect(pickRectangle, testRectangle2) != RectangleF.Empty)
			{
				_pickedIndex = 2;
				return true;
			}
			if(pickLine)
			{
				float Width = q.X - p.X;
				float Height = q.Y - p.Y;
				// Despite its name this is the radius in window coordinates; the outline is hit
				// when the cursor's distance from the centre is within 5 of it.
				float diam = (float)Math.Sqrt(Width * Width + Height * Height) / 2;
				var t = Measurement.MousePointFromDataPoint(Position);
				float dx = t.X - x;
				float dy = t.Y - y;
				if (Math.Abs((float)Math.Sqrt(dx * dx + dy * dy) - diam) < 5)
				{
					_pickedIndex = MOVE_ALL;
					var pr = Measurement.DataPointFromWindowPoint(new PointF(x, y));
					// Offset keeps the grab point's distance from the centre in data coordinates.
					Offset = new PointF(pr.X - Position.X, pr.Y - Position.Y);
					return true;
				}
			}
			_pickedIndex = -1;
			Offset = Point.Empty;
			return false;
		}

		public override void FixAnnotationLocation()
		{
			base.FixAnnotationLocation();
			var a = Measurement.DataPointFromWindowPoint(Annotation.Location);
			// Stores the label's data-space offset from Left, truncated to whole units.
			_relativeAnnotationLocation = new Point((int)(a.X - _vertices[0].X), (int)(a.Y - _vertices[0].Y));
		}

		public override void UpdateAnnotationLocation()
		{
			PointF dataPoint = new PointF(_relativeAnnotationLocation.X + _vertices[0].X, _relativeAnnotationLocation.Y + _vertices[0].Y);
			PointF windowPoint = Measurement.MousePointFromDataPoint(dataPoint);
			Annotation.Location = windowPoint.Round();
			// Re-fixing after rounding the window location keeps the stored offset matching where
			// the label actually sits.
			FixAnnotationLocation();
		}

		public override void Move(float dx, float dy)
		{
			base.Move(dx, dy);
			UpdateInternal();
			UpdateAnnotationLocation();
		}

		/// <summary>
		/// Dragging an endpoint moves just that point; any other pick recentres the circle on p
		/// while keeping the Left-to-Right vector, so the size is unchanged.
		/// </summary>
		public override void Update(PointF p, Point pickOffset)
		{
			if(_pickedIndex == 0)
				Left = FixLocation(p);
			else if(_pickedIndex == 1)
				Right = FixLocation(p);
			else
			{
				float Width = Right.X - Left.X;
				float Height = Right.Y - Left.Y;
				Left = FixLocation(new PointF(p.X - Width / 2, p.Y - Height / 2));
				Right = FixLocation(new PointF(p.X + Width / 2, p.Y + Height / 2));
			}
			UpdateInternal();
			FixAnnotationLocation();
			OnPropertyChanged("ValueChanged");
		}

		public override void RenderOverlay(IRenderer renderer)
		{
			renderer.LineWidth = LineWidth;
			renderer.Rotation = 0;
			renderer.Scaling = new SizeF(1, 1);
			renderer.Color = CurrentLineColor;

            float Width = Right.X - Left.X;
            float Height = Right.Y - Left.Y;
            float size = (float)Math.Sqrt(Width * Width + Height * Height);
            PointF mid = new PointF(Left.X + Width / 2, Left.Y + Height / 2);

            float l = mid.X - size / 2;
            float t = mid.Y - size / 2;
            float r = mid.X + size / 2;
            float b = mid.Y + size / 2;

            float rx = (r - l) * 0.5f;
            float ry = (b - t) * 0.5f;
            // The segment count grows with the radius, is at least 12 and is rounded down to a
            // multiple of 4; a 50-unit diameter gives 25+25=50, trimmed to 48.
            int nSeg = (int)(Math.Abs(rx) + Math.Abs(ry));
            nSeg = Math.Max(nSeg, 12) & ~0x03;

            // From here l and t hold the centre.
            l += rx;
            t += ry;

            for (int i = 0; i < nSeg; i++)
            {
                float a0 = -i * 360f / nSeg * DEG_TO_RAD;
                float a1 = -(i + 1) * 360f / nSeg * DEG_TO_RAD;
                PointF p0 = new PointF(l + (float)Math.Cos(a0) * rx, t - (float)Math.Sin(a0) * ry);
                PointF p1 = new PointF(l + (float)Math.Cos(a1) * rx, t - (float)Math.Sin(a1) * ry);
                PointF p = Measurement.RenderPointFromDataPoint(p0);
                PointF q = Measurement.RenderPointFromDataPoint(p1);
                renderer.DrawLine(p, q);
            }

			var p2 = Measurement.RenderPointFromDataPoint(Left);
			var p3 = Measurement.RenderPointFromDataPoint(Right);
            var pm = Measurement.RenderPointFromDataPoint(Position);
			renderer.Color = EdgeColor;
			renderer.DrawOval(p2.X - 5, p2.Y - 5, 10, 10);
			renderer.DrawOval(p3.X - 5, p3.Y - 5, 10, 10);
			renderer.DrawOval(pm.X - 5, pm.Y - 5, 10, 10);

            renderer.LineWidth = LineWidth;
			// The picked handle is redrawn in the highlight colour; any pick other than 0 or 1
			// highlights the centre.
			if(Measurement.PickedObject == this)
			{
				renderer.Color = EdgeOverColor;
				if(_pickedIndex == 0)
					renderer.DrawOval(p2.X - 5, p2.Y - 5, 10, 10);
				else if(_pickedIndex == 1)
					renderer.DrawOval(p3.X - 5, p3.Y - 5, 10, 10);
				else
					renderer.DrawOval(pm.X - 5, pm.Y - 5, 10, 10);
			}
		}
	}
}
