/*
 * Models a rectangle for two-axis hardness measurement. Vertices 0 to 3 are corners A, B, C, D,
 * and vertices 4 to 7 are the midpoints of edges A-B, B-C, C-D and D-A. Update reshapes the
 * rectangle according to the picked vertex, then rebuilds all midpoints from the corners so they
 * stay on the edges. X reports the A-B side and Y the B-C side in configured units. Rendering
 * draws the outline, long guide lines along A-B and D-C, the vertex handles, and the X and Y
 * labels.
 */
using System;
using System.Collections.Generic;
using Rendering;
using System.Drawing;

using UnitsNet;
using UnitsNet.Units;

namespace PluginMeasurement
{
	public class HardnessObject : VerexListObject, IHardnessMeasurandX, IHardnessMeasurandY
	{
		IFont f;
		public PointF A
		{
			get { return _vertices[0]; }
			set { _vertices[0] = value; }
		}


		public PointF B
		{
			get { return _vertices[1]; }
			set { _vertices[1] = value; }
		}

		public PointF C
		{
			get { return _vertices[2]; }
			set { _vertices[2] = value; }
		}

		public PointF D
		{
			get { return _vertices[3]; }
			set { _vertices[3] = value; }
		}

		/// <summary>
		/// Starts as a 64x64 square centred on p, with corners A to D at offsets (-32,-32),
		/// (+32,-32), (+32,+32), (-32,+32), followed by the four edge midpoints in the same order.
		/// </summary>
		public HardnessObject(PointF p) : base("Hardness", new PointF(p.X - 32, p.Y - 32), new PointF(p.X + 32, p.Y - 32), new PointF(p.X + 32, p.Y + 32), new PointF(p.X - 32, p.Y + 32), new PointF(p.X, p.Y - 32), new PointF(p.X + 32, p.Y), new PointF(p.X, p.Y + 32), new PointF(p.X - 32, p.Y))
		{
			AutoClose = true;
		}

		/// <summary>
		/// BaseTool creates tool objects from the clicked points; the first is the centre.
		/// </summary>
		public HardnessObject(params PointF[] points) : this(points[0])
		{
		}

		public HardnessObject() : base("Hardness", PointF.Empty, PointF.Empty, PointF.Empty, PointF.Empty, PointF.Empty, PointF.Empty, PointF.Empty, PointF.Empty)
		{
			AutoClose = true;
		}

		public override void Update(PointF p, Point pickOffset)
		{
			if(_pickedIndex < 4)
			{
				int point1 = _pickedIndex;

				if(point1 == 0)
				{
					var fp = FixLocation(p);
					float vA = getDistance(B, A);
					float vC = getDistance(B, C);
					float dir = getAngle(B, fp);
					float x = Sin(dir - 90);
					float y = -Cos(dir - 90);
					A = new PointF(B.X + (Sin(dir) * vA), B.Y - (Cos(dir) * vA));
					C = new PointF(B.X + (x * vC), B.Y + (y * vC));
					D = new PointF(A.X + (x * vC), A.Y + (y * vC));
				}
				else if(point1 == 1)
				{
					// Dragging B mirrors the A case: A stays fixed and C, D are rebuilt on the
					// opposite perpendicular.
					var fp = FixLocation(p);
					float vA = getDistance(A, B);
					float vC = getDistance(B, C);
					float dir = getAngle(A, fp);
					float xx = Sin(dir + 90);
					float yy = -Cos(dir + 90);
					B = new PointF(A.X + (Sin(dir) * vA), A.Y - (Cos(dir) * vA));
					C = new PointF(B.X + (xx * vC), B.Y + (yy * vC));
					D = new PointF(A.X + (xx * vC), A.Y + (yy * vC));
				}
				else if(point1 == 2)
				{
					// Dragging C or D pivots side C-D around the other corner of that side, then
					// rebuilds A and B, again keeping both side lengths.
					var fp = FixLocation(p);
					float vA = getDistance(C, D);
					float vC = getDistance(D, A);
					float dir = getAngle(D, fp);
					float x = Sin(dir - 90);
					float y = -Cos(dir - 90);
					C = new PointF(D.X + (Sin(dir) * vA), D.Y - (Cos(dir) * vA));
					A = new PointF(D.X + (x * vC), D.Y + (y * vC));
					B = new PointF(C.X + (x * vC), C.Y + (y * vC));
				}
				else if(point1 == 3)
				{
					var fp = FixLocation(p);
					float vA = getDistance(D, C);
					float vC = getDistance(D, A);
					float dir = getAngle(C, fp);
					float x = Sin(dir + 90);
					float y = -Cos(dir + 90);
					D = new PointF(C.X + (Sin(dir) * vA), C.Y - (Cos(dir) * vA));
					A = new PointF(D.X + (x * vC), D.Y + (y * vC));
					B = new PointF(C.X + (x * vC), C.Y + (y * vC));
				}
			}
			else
			{
				// A midpoint pick moves the edge from point1 to point2 parallel to itself; for
				// index 5 that is B (1) to C (2), and point3 D (3) gives the direction of the
				// neighbouring side C-D.
				int point1 = _pickedIndex - 4;
				int point2 = ((point1 + 1) > 3) ? (point1 + 1) - 4 : (point1 + 1);
				int point3 = ((point1 + 2) > 3) ? (point1 + 2) - 4 : (point1 + 2);

				var v1 = _vertices[point1];
				var v2 = _vertices[point2];
				var v3 = _vertices[point3];
				var fp = FixLocation(p);

				float dir = getAngle(v2, v3);
				float x = Sin(dir);
				float y = -Cos(dir);

				PointF pointAX, pointBX, intersection;
				pointAX = new PointF();
				// Builds a 20000-unit line through the cursor along that side direction, long
				// enough to cross the dragged edge's line anywhere near the shape.
				pointAX.X = fp.X + (Sin(dir) * 10000);
				pointAX.Y = fp.Y - (Cos(dir) * 10000);
				pointBX = new PointF();
				pointBX.X = fp.X + (Sin(dir) * -10000);
				pointBX.Y = fp.Y - (Cos(dir) * -10000);
				intersection = new PointF();
				// Both ends of the edge shift by the vector from the crossing point to the cursor,
				// so the edge passes through the cursor and the rectangle stretches or shrinks; if
				// the lines don't cross, nothing changes.
				if(linesIntersect(v1, v2, pointAX, pointBX, ref intersection))
				{
					dir = getAngle(intersection, fp);
					x = Sin(dir);
					y = -Cos(dir);
					float dist = getDistance(fp, intersection);
					_vertices[point1] = new PointF(_vertices[point1].X + (x * dist), _vertices[point1].Y + (y * dist));
					_vertices[point2] = new PointF(_vertices[point2].X + (x * dist), _vertices[point2].Y + (y * dist));
				}
			}
			for(int i = 0; i < 4; i++)
			{
				// Vertex i+4 is placed half-way from corner i toward corner (i+1)%4, written here
				// as (i+5)%4.
				float dist = getDistance(_vertices[i], _vertices[(i + 5) % 4]) / 2;
				float dir = getAngle(_vertices[i], _vertices[(i + 5) % 4]);
				_vertices[(i + 4)] = new PointF(_vertices[i].X + (Sin(dir)) * dist, _vertices[i].Y - (Cos(dir)) * dist); ;
			}
			FixAnnotationLocation();
			OnPropertyChanged("ValueChanged");
		}

		public float X
		{
			// Side length in pixels over Dpi, rounded by Measurement.Round.
			get { return Measurement.Round(A.Distance(B) / Measurement.Dpi); }
		}

		public float Y
		{
			get { return Measurement.Round(B.Distance(C) / Measurement.Dpi); }
		}

		public override string ToString()
		{
			try
			{
				var u = Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
				return "X: " + X.ToString() + " " + u + "\nY: " + Y.ToString() + " " + u;
			}
			catch
			{
				// If building the text throws, a zero value with the unit is shown instead.
				return "0 "+ Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
			}
		}

		public override void RenderEdge(IRenderer renderer, PointF p)
		{
			renderer.DrawOval(p.X - 5, p.Y - 5, 10, 10);
		}

		public void RenderEdge2(IRenderer renderer, PointF p)
		{
			renderer.DrawFilledRectangle(p.X - 5, p.Y - 5, 10, 10);
		}

		public override void RenderOverlay(IRenderer renderer)
		{
			renderer.LineWidth = LineWidth;
			renderer.Rotation = 0;
			renderer.Scaling = new SizeF(1, 1);
			renderer.Color = CurrentLineColor;

			int count = 4;

			// The font is loaded on the first render and reused after that.
			if(f == null)
				f = renderer.LoadFont("Arial", 12, FontStyle.Bold);

			for(int i = 0; i < count - 1; i++)
			{
				var v1 = Measurement.RenderPointFromDataPoint(_vertices[i]);
				var v2 = Measurement.RenderPointFromDataPoint(_vertices[i + 1]);
				renderer.DrawLine(v1, v2);
			}

			var ff1 = Measurement.RenderPointFromDataPoint(_vertices[count - 1]);
			var ff2 = Measurement.RenderPointFromDataPoint(_vertices[0]);
			renderer.DrawLine(ff1, ff2);

			PointF pointA = Measurement.RenderPointFromDataPoint(A);
			PointF pointB = Measurement.RenderPointFromDataPoint(B);
			float dir = getAngle(pointA, pointB);
			float x = Sin(dir);
			float y = Cos(dir);
			PointF pointAX, pointBX;
			pointAX = new PointF();
			pointAX.X = pointA.X + (Sin(dir) * 10000);
			pointAX.Y = pointA.Y - (Cos(dir) * 10000);
			pointBX = new PointF();
			pointBX.X = pointB.X + (Sin(dir) * -10000);
			pointBX.Y = pointB.Y - (Cos(dir) * -10000);
			// Draws a long guide line through A and B, reaching 10000 render units past them; the
			// same is then done for D and C.
			renderer.DrawLine(pointAX, pointBX);

			pointA = Measurement.RenderPointFromDataPoint(D);
			pointB = Measurement.RenderPointFromDataPoint(C);
			dir = getAngle(pointA, pointB);
			x = Sin(dir);
			y = Cos(dir);
			pointAX.X = pointA.X + (Sin(dir) * 10000);
			pointAX.Y = pointA.Y - (Cos(dir) * 10000);
			pointBX.X = pointB.X + (Sin(dir) * -10000);
			pointBX.Y = pointB.Y - (Cos(dir) * -10000);
			renderer.DrawLine(pointAX, pointBX);
			renderer.DrawLine(pointAX, pointBX);

			DrawEdges(renderer);

			for(int i = 0; i < count - 1; i++)
			{
				PointF v1 = Measurement.RenderPointFromDataPoint(_vertices[i]);
				PointF v2 = Measurement.RenderPointFromDataPoint(_vertices[i + 1]);

				// Labels sit a third of the way along A-B (X) and B-C (Y), pushed 7 pixels off the
				// side and snapped to whole pixels before a black-bordered white box with the
				// letter is drawn.
				float xx = v1.X + ((v2.X - v1.X) / 3);
				float yy = v1.Y + ((v2.Y - v1.Y) / 3);

				float dirr = getAngle(_vertices[i], _vertices[i + 1]);
				xx += (Sin(dirr - 90) * 7);
				yy -= (Cos(dirr - 90) * 7);

				xx = (float)Math.Round(xx);
				yy = (float)Math.Round(yy);

				if(i == 0)
				{
					renderer.Color = Color.Black;
					renderer.DrawFilledRectangle(xx - 2, yy - 2, 17, 19); // 15 x 17
					renderer.Color = Color.White;
					renderer.DrawFilledRectangle(xx - 1, yy - 1, 15, 17);
					renderer.Color = Color.Black;
					renderer.DrawText("X", xx, yy - 1, f);
				}
				else if(i == 1)
				{
					renderer.Color = Color.Black;
					renderer.DrawFilledRectangle(xx - 2, yy - 2, 17, 19); // 15 x 17
					renderer.Color = Color.White;
					renderer.DrawFilledRectangle(xx - 1, yy - 1, 15, 17);
					renderer.Color = Color.Black;
					renderer.DrawText("Y", xx, yy - 1, f);
				}
			}
		}

		public override List<PointF> GetLinePoints()
		{
			// The outline closes by repeating vertex 0; midpoints are not part of it.
			return new List<PointF>() { _vertices[0], _vertices[1], _vertices[2], _vertices[3], _vertices[0] };
		}

		public override void DrawEdges(IRenderer renderer)
		{
			for(int i = 0; i < 8; i++)
			{
				if(i == _pickedIndex)
					renderer.Color = EdgeOverColor;
				else
					renderer.Color = EdgeColor;

				// Corners are drawn as circles and midpoints as filled squares, with the picked
				// one in the highlight colour.
				if(i < 4)
					RenderEdge(renderer, Measurement.RenderPointFromDataPoint(_vertices[i]));
				else
					RenderEdge2(renderer, Measurement.RenderPointFromDataPoint(_vertices[i]));
			}
		}
	}
}
