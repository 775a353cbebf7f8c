using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rendering;

namespace PluginMeasurement
{
    /// <summary>
    /// A circle through three picked vertices. Position and Radius are derived from P0 to P2 and
    /// must be recomputed after any vertex change, because the measurements and the drawing read
    /// them.
    /// </summary>
    public class Circle3PointObject : VerexListObject, IAreaMeasurand, IAreaValue, IMeasurand, IPerimeterMeasurand, IDiameterMeasurand
    {
        /// <summary>
        /// Calc Center
        /// </summary>
        PointF Position;
        float Radius;

        PointF P0 { get { return _vertices[0]; } set { _vertices[0] = value; } }
        PointF P1 { get { return _vertices[1]; } set { _vertices[1] = value; } }
        PointF P2 { get { return _vertices[2]; } set { _vertices[2] = value; } }

        /// <summary>
        /// UpdateInternal reads indices 0 to 2, so at least three points are required.
        /// </summary>
        public Circle3PointObject(params PointF[] points)
            : base("3-Point-Circle", points)
        {
            UpdateInternal();
        }

        /// <summary>
        /// Center and radius stay zero until Create or a vertex update runs UpdateInternal.
        /// </summary>
        public Circle3PointObject()
            : base("3-Point-Circle", new PointF[] { PointF.Empty, PointF.Empty, PointF.Empty })
        {
        }

        protected override void Create(List<PointF> vertices)
        {
            base.Create(vertices);

            UpdateInternal();
        }

        private void UpdateInternal()
        {
            FindCircle(P0, P1, P2, out Position, out Radius);
        }

        #region IAreaMeasurand 成员

        public float Area
        {
            get
            {
                // Radius is divided by Dpi once per dimension. Example: Radius 100 and Dpi 10 give
                // 100 * 100 * π / 100 ≈ 314.16 before rounding.
                return Measurement.Round((float)(Radius * Radius * (float)Math.PI / (Measurement.Dpi * Measurement.Dpi))); // in mm^2
            }
        }

        #endregion

        #region IPerimeterMeasurand Members

        public float Perimeter
        {
            get
            {
                // Example: Radius 100 and Dpi 10 give 2π * 100 / 10 ≈ 62.83.
                return Measurement.Round((float)(2 * (float)Math.PI * Radius / Measurement.Dpi)); // in mm
            }
        }

        #endregion

        #region IDiameterMeasurand Members

        public float Diameter
        {
            get
            {
                return Measurement.Round((float)(Radius * 2 / Measurement.Dpi)); // in mm
            }
        }

        #endregion

        public override bool checkMouseOver(float x, float y, bool pickLine)
        {
            if (base.checkMouseOver(x, y, pickLine))
            {
                return true;
            }

            if (pickLine)
            {
                // The ring test runs in data coordinates, so the 5-unit band is measured in data
                // units, not screen pixels.
                PointF pm = Measurement.DataPointFromWindowPoint(new PointF(x, y));
                PointF PC = Position;
                float rx = PC.X - pm.X;
                float ry = PC.Y - pm.Y;
                float r = (float)Math.Sqrt(rx * rx + ry * ry);

                const double threshold = 5;
                if (Math.Abs(r - Radius) < threshold)
                {
                    // A hit on the ring drags the whole circle; Offset keeps the pointer's
                    // position relative to the center.
                    _pickedIndex = MOVE_ALL;
                    Offset = new PointF(pm.X - Position.X, pm.Y - Position.Y);
                    return true;
                }
            }

            // A miss clears any previous pick.
            _pickedIndex = -1;
            Offset = Point.Empty;

            return false;
        }

        public override void FixAnnotationLocation()
        {
            base.FixAnnotationLocation();

            PointF screenPoint = Annotation.Location;
            PointF PF = Measurement.DataPointFromWindowPoint(screenPoint);
            // The label offset is stored relative to the first vertex in data units, truncated to
            // whole units, so the label follows the circle.
            _relativeAnnotationLocation = new Point((int)(PF.X - _vertices[0].X), (int)(PF.Y - _vertices[0].Y));
        }

        public override void UpdateAnnotationLocation()
        {
            PointF newAnnotationLocation = new PointF(_relativeAnnotationLocation.X + _vertices[0].X, _relativeAnnotationLocation.Y + _vertices[0].Y);

            PointF MP = Measurement.MousePointFromDataPoint(newAnnotationLocation);

            Annotation.Location = MP.Round();
            // Re-deriving the offset from the rounded screen location keeps the offset and the
            // screen position consistent.
            FixAnnotationLocation();
        }

        public override void Move(float dx, float dy)
        {
            base.Move(dx, dy);

            // Center and radius are refreshed from the moved vertices before the label is placed
            // at its stored offset.
            UpdateInternal();
            UpdateAnnotationLocation();
        }

        public override void Update(PointF p, Point pickOffset)
        {
            base.Update(p, pickOffset);

            // During a vertex drag the label keeps its screen position; only its stored offset
            // changes.
            UpdateInternal();
            FixAnnotationLocation();
            OnPropertyChanged("ValueChanged");
        }

        #region static/utility functions

        /// <summary>
        /// Find the circle on which the three points lie.
        /// </summary>
        public static void FindCircle(PointF a, PointF b, PointF c, out PointF center, out float radius)
        {
            // Get the perpendicular bisector of (x1, y1) and (x2, y2).
            float x1 = (b.X + a.X) / 2;
            float y1 = (b.Y + a.Y) / 2;
            // Direction (dy1, dx1) = (-(b.Y - a.Y), b.X - a.X) is AB turned by 90 degrees, so the
            // second point passed below lies on the perpendicular bisector through the midpoint.
            float dx1 = b.X - a.X;
            float dy1 = -(b.Y - a.Y);

            // Get the perpendicular bisector of (x2, y2) and (x3, y3).
            float x2 = (c.X + b.X) / 2;
            float y2 = (c.Y + b.Y) / 2;
            float dx2 = c.X - b.X;
            float dy2 = -(c.Y - b.Y);

            // Intersect the lines.
            bool intersects;
            bool segmentsIntersect;
            PointF close1;
            PointF close2;
            PointF Intercept;
            FindIntersection(
                new PointF(x1, y1), new PointF(x1 + dy1, y1 + dx1),
                new PointF(x2, y2), new PointF(x2 + dy2, y2 + dx2),
                out intersects, out segmentsIntersect,
                out Intercept, out close1, out close2);

            // Parallel bisectors, as with three collinear points, give no intersection, and the
            // circle collapses to center (0, 0) and radius 0.
            if (!intersects)
            {
                center = new PointF(0, 0);
                radius = 0;
                return;
            }

            // Example: a (0,0), b (2,0), c (0,2) give the bisectors x = 1 and y = x, which meet at
            // (1,1), so the radius is √2.
            center = Intercept;
            float dx = center.X - a.X;
            float dy = center.Y - a.Y;
            radius = (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// EndPoint1 of first line
        /// EndPoint2 of first line
        /// EndPoint1 of second line
        /// EndPoint2 of second line
        /// </summary>
        /// <param name="lines_intersect">True if the lines intersect.</param>
        /// <param name="segments_intersect">Trur if the segments intersect.</param>
        /// <param name="intersection">If the lines intersect, this is theintersection point. If the infinite lines do not intersect this is the point on the first line closest to the second line.</param>
        /// <param name="close_p1">If the lines do not intersect, this is the closest point on the first segment.</param>
        /// <param name="close_p2">If the lines do not intersect, this is the closest point on the second segment.</param>
        private static void FindIntersection(PointF p1, PointF p2, PointF p3, PointF p4,
            out bool lines_intersect, out bool segments_intersect, out PointF intersection,
            out PointF close_p1, out PointF close_p2
            )
        {
            // Solves p1 + t1·(p2 − p1) = p3 + t2·(p4 − p3) for the parameters along each line.
            float dx12 = p2.X - p1.X;
            float dy12 = p2.Y - p1.Y;
            float dx34 = p4.X - p3.X;
            float dy34 = p4.Y - p3.Y;

            float denominator = (dy12 * dx34 - dx12 * dy34);
            float t1 = ((p1.X - p3.X) * dy34 + (p3.Y - p1.Y) * dx34) / denominator;
            // A zero denominator means the lines are parallel (or a side has no length, when a
            // point repeats). In that case every point output is NaN and both flags are false.
            if (denominator == 0f)
            {
                lines_intersect = false;
                segments_intersect = false;
                intersection = new PointF(float.NaN, float.NaN);
                close_p1 = new PointF(float.NaN, float.NaN);
                close_p2 = new PointF(float.NaN, float.NaN);
                return;
            }

            lines_intersect = true;
            float t2 = ((p3.X - p1.X) * dy12 + (p1.Y - p3.Y) * dx12) / -denominator;
            intersection = new PointF(p1.X + dx12 * t1, p1.Y + dy12 * t1);
            // Both parameters within [0, 1] mean the crossing lies on both segments, not just on
            // the infinite lines.
            segments_intersect = ((t1 >= 0) && (t1 <= 1) && (t2 >= 0) && (t2 <= 1));

            // Find the closest points on the segments.
            if (t1 < 0)
            {
                t1 = 0;
            }
            else if (t1 > 1)
            {
                t1 = 1;
            }

            if (t2 < 0)
            {
                t2 = 0;
            }
            else if (t2 > 1)
            {
                t2 = 1;
            }

            // Here t1 and t2 are clamped to [0, 1], so these are the nearest points on each
            // segment.
            close_p1 = new PointF(p1.X + dx12 * t1, p1.Y + dy12 * t1);
            close_p2 = new PointF(p3.X + dx34 * t2, p3.Y + dy34 * t2);
        }

        public static void RenderCircle(IRenderer renderer, PointF Position, float radius)
        {
            float dia = radius * 2;
            PointF p = Position;
            float left = p.X - dia / 2, top = p.Y - dia / 2, right = p.X + dia / 2, bottom = p.Y + dia / 2;

            float radiusX = (right - left) * 0.5f;
            float radiusY = (bottom - top) * 0.5f;

            // The segment count is about the diameter in data units, at least 12, rounded down to
            // a multiple of 4. Radius 50 gives 100 segments; radius 7 gives 14, which becomes 12.
            int i = (int)(Math.Abs(radiusX) + Math.Abs(radiusY));
            i = Math.Max(i, 12) & ~3;

            float cx = left + radiusX, cy = top + radiusY;

            for (int n = 0; n < i; ++n)
            {
                float rad1 = (-n * 360.0f / i) * DEG_TO_RAD;
                float rad2 = (-(n + 1) * 360.0f / i) * DEG_TO_RAD;

                PointF p1 = new PointF(
                    cx + ((float)Math.Cos(rad1) * radiusX),
                    cy - ((float)Math.Sin(rad1) * radiusY));

                PointF p2 = new PointF(
                    cx + ((float)Math.Cos(rad2) * radiusX),
                    cy - ((float)Math.Sin(rad2) * radiusY));

                // Points are built in data coordinates and converted for each segment. Segment n
                // ends where segment n + 1 starts, which closes the ring.
                PointF rP1 = Measurement.RenderPointFromDataPoint(p1);
                PointF rP2 = Measurement.RenderPointFromDataPoint(p2);

                renderer.DrawLine(rP1, rP2);
            }
        }

        #endregion

        /// <summary>
        /// Called by the respective viewer when the scene should be rendered. The graphic object is given
        /// device coordinates and should render itself accordingly
        /// </summary>
        /// <param name="renderer"></param>
        public override void RenderOverlay(IRenderer renderer)
        {
            renderer.LineWidth = LineWidth;
            // Rotation and scaling are reset so the circle points are drawn exactly as given.
            renderer.Rotation = 0; //In Radian
            renderer.Scaling = new SizeF(1, 1);
            renderer.Color = CurrentLineColor;
            RenderCircle(renderer, Position, Radius);


            PointF V0 = Measurement.RenderPointFromDataPoint(P0);
            PointF V1 = Measurement.RenderPointFromDataPoint(P1);
            PointF V2 = Measurement.RenderPointFromDataPoint(P2);

            for (int n = 0; n < _vertices.Count; ++n)
            {
                renderer.Color = (n == _pickedIndex) ? EdgeOverColor : EdgeColor;
                PointF P = Measurement.RenderPointFromDataPoint(_vertices[n]);
                // Each vertex gets a 10×10 handle centred on it; only the picked index uses
                // EdgeOverColor.
                renderer.DrawOval(P.X - 5, P.Y - 5, 10, 10);
            }
        }
    }
}
