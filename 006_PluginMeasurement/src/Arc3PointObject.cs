/*
 * A three-point arc measurement. The circle through the three vertices is found by intersecting
 * the perpendicular bisectors of two sides, and the angle swept from the first point through the
 * second to the third is measured in render coordinates. UpdateInternal caches the center, radius
 * and angle, and runs after creation, moves and vertex updates. Length, Angle and Radius convert
 * these cached values with Measurement.Dpi and Measurement.Round. Hit testing accepts a vertex or
 * any point near the circle. Drawing is done by static helpers that take the points and colors as
 * arguments. The label stays at a fixed data-space offset from the first vertex.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rendering;
using GraphicsGui;

namespace PluginMeasurement
{
    public class Arc3PointObject : VerexListObject, IAngleMeasurand, IMeasurand, IArcLength, IRadiusMeasurand
    {
        /// <summary>
        /// P0 is the start, P1 a point on the arc and P2 the end, so three vertices are required.
        /// </summary>
        private PointF P0 { get { return _vertices[0]; } set { _vertices[0] = value; } }
        private PointF P1 { get { return _vertices[1]; } set { _vertices[1] = value; } }
        private PointF P2 { get { return _vertices[2]; } set { _vertices[2] = value; } }

        /// <summary>
        /// Position is the circle center in data coordinates and _radius is in data units; _angle
        /// is the swept angle in degrees.
        /// </summary>
        private PointF Position;
        private float _radius;
        private float _angle;

        public Arc3PointObject(params PointF[] points)
            : base("3-Point-Arc", points)
        {
            // This constructor computes the circle right away; the parameterless one leaves the
            // fields at zero until Create runs.
            UpdateInternal();
        }

        public Arc3PointObject()
            : base("3-Point-Arc", new PointF[] { PointF.Empty, PointF.Empty, PointF.Empty })
        {
        }

        protected override void Create(List<PointF> vertices)
        {
            base.Create(vertices);
            UpdateInternal();
        }

        private void UpdateInternal()
        {
            // Collinear or repeated points give no bisector intersection, and FindCircle then
            // returns center (0,0) with radius 0.
            FindCircle(P0, P1, P2, out Position, out _radius);
            // If anything inside this block throws, the exception is swallowed and _angle keeps
            // its previous value, because it is assigned only at the end.
            try
            {
                float angleA = 0f;
                float angleE = 0f;
                float angleS = 0f;
                float startAngle = 0f;
                PointF renderP0 = Measurement.RenderPointFromDataPoint(P0);
                PointF renderP1 = Measurement.RenderPointFromDataPoint(P1);
                PointF renderP2 = Measurement.RenderPointFromDataPoint(P2);
                PointF renderPosition = Measurement.RenderPointFromDataPoint(Position);
                float dx = renderP0.X - renderPosition.X;
                float dy = renderP0.Y - renderPosition.Y;
                float radius = (float)Math.Sqrt(dx * dx + dy * dy);
                // If P1 is not inside the clockwise sweep from P0 to P2, the sweep is reversed (the
                // ends swapped), so the arc runs from P0 through P1 to P2; at most three passes are
                // made.
                for (int j = 0; j <= 2; j++)
                {
                    angleA = 0;
                    // angleE is the angle of P1 measured from P0's direction around the center,
                    // and angleS the same for P2; both are shifted into the positive range.
                    // Example, with getAngle giving P0 at 0, P1 at 90 and P2 at 180: angleE is 90
                    // and angleS is 180, so the loop ends and the sweep is 180. With P1 at 270
                    // instead, angleE (270) exceeds angleS, so the ends are swapped. Starting from
                    // 180, P1 then lies at 90 and P2 at 180, which gives the same 180-degree
                    // sweep.
                    angleE = (VerexListObject.getAngle(renderP1.Y - renderPosition.Y, renderP1.X - renderPosition.X) - (startAngle = VerexListObject.getAngle(renderP0.Y - renderPosition.Y, renderP0.X - renderPosition.X)));
                    if (angleE < 0)
                        angleE += 360;
                    angleS = (VerexListObject.getAngle(renderP2.Y - renderPosition.Y, renderP2.X - renderPosition.X) - startAngle);
                    if (angleS < 0)
                        angleS += 360;

                    // angleA is always 0, so the first test fails only when P1 lies exactly on
                    // P0's direction.
                    if (!(angleA < angleE) || !(angleE > angleS))
                        break;
                    renderP0 = Measurement.RenderPointFromDataPoint(P2);
                    renderP1 = Measurement.RenderPointFromDataPoint(P1);
                    renderP2 = Measurement.RenderPointFromDataPoint(P0);
                }

                // With angleA at 0, the sweep equals angleS.
                _angle = angleS - angleA;
                if (_angle < 0)
                    _angle = 360f + _angle;
            }
            catch { }
        }

        /// <summary>
        /// Length is 2πr divided by Dpi, scaled by the swept fraction of a full turn. Example:
        /// _radius 96 with Dpi 96 and a 90-degree sweep gives 2π·1·0.25 ≈ 1.571 before rounding.
        /// </summary>
        public float Length { get { return Measurement.Round(2 * (float)Math.PI * _radius / Measurement.Dpi * (_angle / 360)); } }
        public float Angle { get { return Measurement.Round(_angle); } }
        public float Radius { get { return Measurement.Round((_radius / Measurement.Dpi)); } }

        public override bool checkMouseOver(float x, float y, bool pickLine)
        {
            // A hit on a vertex, found by the base class, takes priority over a hit on the curve.
            if (base.checkMouseOver(x, y, pickLine))
                return true;

            if (pickLine)
            {
                // check distance
                PointF dataPoint = Measurement.DataPointFromWindowPoint(new PointF(x, y));
                PointF data_position = Position;
                float dx = data_position.X - dataPoint.X;
                float dy = data_position.Y - dataPoint.Y;
                float distance = (float)Math.Sqrt(dx * dx + dy * dy);
                // A point within 5 data units of the full circle, not only of the drawn arc, picks
                // the whole object. Offset then holds the distance from the center, for dragging.
                if (Math.Abs(distance - _radius) < 5f)
                {
                    _pickedIndex = MOVE_ALL;
                    Offset = new PointF(dataPoint.X - Position.X, dataPoint.Y - Position.Y);
                    return true;
                }
            }

            // On a miss, the pick state is reset so no vertex stays highlighted.
            _pickedIndex = -1;
            Offset = PointF.Empty;
            return false;
        }

        public override void FixAnnotationLocation()
        {
            base.FixAnnotationLocation();
            // The label's window location is converted to data space, and its offset from P0 is
            // stored truncated to whole units.
            PointF renderAnnotationLocation = Measurement.DataPointFromWindowPoint(Annotation.Location);
            _relativeAnnotationLocation = new Point(
                (int)(renderAnnotationLocation.X - _vertices[0].X),
                (int)(renderAnnotationLocation.Y - _vertices[0].Y)
            );
        }

        public override void UpdateAnnotationLocation()
        {
            // This is the inverse step: P0 plus the stored offset is mapped back to a window point
            // and rounded. FixAnnotationLocation then re-stores the offset so it matches the
            // rounded position.
            PointF dataAnnotationLocation = new PointF(_relativeAnnotationLocation.X + _vertices[0].X, _relativeAnnotationLocation.Y + _vertices[0].Y);
            PointF renderAnnotationLocation = Measurement.MousePointFromDataPoint(dataAnnotationLocation);
            Annotation.Location = renderAnnotationLocation.Round();
            FixAnnotationLocation();
        }

        public override void Move(float dx, float dy)
        {
            // After the vertices shift, the circle is recomputed and the label follows P0 by its
            // stored offset.
            base.Move(dx, dy);
            UpdateInternal();
            UpdateAnnotationLocation();
        }

        public override void Update(PointF p, Point pickOffset)
        {
            // After a vertex is dragged, the circle is recomputed. The offset is re-stored from
            // the label's current position, so the label stays where it is on screen, and
            // listeners are then told the value changed.
            base.Update(p, pickOffset);
            UpdateInternal();
            FixAnnotationLocation();
            OnPropertyChanged("ValueChanged");
        }

        /// <summary>
        /// Computes the circumcenter of the three points. Example: (0,0), (2,0), (0,2). The first
        /// bisector runs from (1,0) in direction (0,2), which is the line x=1. The second runs from
        /// (1,1) in direction (-2,-2), which is the line y=x. They meet at center (1,1), and the
        /// radius is √2.
        /// </summary>
        public static void FindCircle(PointF p1, PointF p2, PointF p3, out PointF center, out float radius)
        {
            // Find the midpoints of two sides.
            float mx12 = (p1.X + p2.X) / 2;
            float my12 = (p1.Y + p2.Y) / 2;
            float mx23 = (p2.X + p3.X) / 2;
            float my23 = (p2.Y + p3.Y) / 2;

            // Get the slopes of two lines.
            float dx12 = (p2.X - p1.X);
            // Negating dy and swapping it with dx turns the side vector (dx, dy) into a
            // perpendicular one, which gives the bisector's direction.
            float dy12 = -(p2.Y - p1.Y);
            float dx23 = (p3.X - p2.X);
            float dy23 = -(p3.Y - p2.Y);

            // Solve the intersection.
            bool lines_intersect, segments_intersect;
            PointF intersection, close_p1, close_p2;
            FindIntersection(
                new PointF(mx12, my12), new PointF(mx12 + dy12, my12 + dx12),
                new PointF(mx23, my23), new PointF(mx23 + dy23, my23 + dx23),
                out lines_intersect, out segments_intersect,
                out center,
                out close_p1, out close_p2);

            // Parallel bisectors mean the points are collinear, so a zero circle is returned.
            if (!lines_intersect)
            {
                center = new PointF(0f, 0f);
                radius = 0f;
                return;
            }

            float dx = center.X - p1.X;
            float dy = center.Y - p1.Y;
            radius = (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Intersects the line through p1 and p2 (parameter t1) with the line through p3 and p4
        /// (parameter t2). FindCircle uses only lines_intersect and intersection; the segment flag
        /// and the closest points describe the bounded segments.
        /// </summary>
        private static void FindIntersection(PointF p1, PointF p2, PointF p3, PointF p4, out bool lines_intersect, out bool segments_intersect, out PointF intersection, out PointF close_p1, out PointF close_p2)
        {
            // Get the segments' parameters.
            float dx12 = p2.X - p1.X;
            float dy12 = p2.Y - p1.Y;
            float dx34 = p4.X - p3.X;
            float dy34 = p4.Y - p3.Y;

            // Solve for t1 and t2
            float denominator = (dy12 * dx34 - dx12 * dy34);
            // In float math, dividing by zero gives infinity or NaN rather than an exception, and
            // t1 is not used when the denominator is zero.
            float t1 = ((p1.X - p3.X) * dy34 + (p3.Y - p1.Y) * dx34) / denominator;
            // Parallel lines (or a side with no length, when a point repeats) give a zero
            // denominator, which means there is no intersection.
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

            // The denominator for t2 is the same quantity with its sign reversed.
            denominator = (dx12 * dy34 - dy12 * dx34);
            float t2 = ((p3.X - p1.X) * dy12 + (p1.Y - p3.Y) * dx12) / denominator;
            intersection = new PointF(p1.X + dx12 * t1, p1.Y + dy12 * t1);

            // Find the close points.
            segments_intersect = ((t1 >= 0f) && (t1 <= 1f) && (t2 >= 0f) && (t2 <= 1f));

            // Find the close point on the first segment.
            if (t1 < 0f)
                t1 = 0f;
            else if (t1 > 1f)
                t1 = 1f;

            if (t2 < 0f)
                t2 = 0f;
            else if (t2 > 1f)
                t2 = 1f;

            // The closest points are computed from the clamped parameters, so each lies on its own
            // segment, at an endpoint when clamped.
            close_p1 = new PointF(p1.X + dx12 * t1, p1.Y + dy12 * t1);
            close_p2 = new PointF(p3.X + dx34 * t2, p3.Y + dy34 * t2);
        }

        /// <summary>
        /// Draws a full circle as a polygon whose vertices are computed in data space, converting
        /// each segment to render space. The segment count equals the diameter, is at least 12, and
        /// is rounded down to a multiple of 4. Example: radius 25 gives 50 and then 48; radius 3
        /// gives 6, which is raised to 12.
        /// </summary>
        public static void RenderCircle(IRenderer renderer, PointF Position, float radius)
        {
            float diameter = radius * 2f;
            PointF _position = Position;

            float xcenter = _position.X - diameter / 2f;
            float ycenter = _position.Y - diameter / 2f;
            float right = _position.X + diameter / 2f;
            float bottom = _position.Y + diameter / 2f;
            float horizontal_seg_len = (right - xcenter) * 0.5f;
            float vertical_seg_len = (bottom - ycenter) * 0.5f;
            int numSegments = (int)(Math.Abs(horizontal_seg_len) + Math.Abs(vertical_seg_len));
            // Masking with ~0x03 clears the two low bits, which rounds the count down to a
            // multiple of 4.
            numSegments = Math.Max(numSegments, 12) & ~0x03;
            // After this shift, xcenter and ycenter hold the circle's center again, and the two
            // half-lengths act as the radii.
            xcenter += horizontal_seg_len;
            ycenter += vertical_seg_len;
            for (int i = 0; i < numSegments; i++)
            {
                float theta1 = -(i * 360f / numSegments) * DEG_TO_RAD;
                float theta2 = -((i + 1) * 360f / numSegments) * DEG_TO_RAD;

                PointF start = new PointF(
                    xcenter + (float)Math.Cos(theta1) * horizontal_seg_len,
                    ycenter - (float)Math.Sin(theta1) * vertical_seg_len);
                PointF end = new PointF(
                    xcenter + (float)Math.Cos(theta2) * horizontal_seg_len,
                    ycenter - (float)Math.Sin(theta2) * vertical_seg_len);
                PointF renderStart = Measurement.RenderPointFromDataPoint(start);
                PointF renderEnd = Measurement.RenderPointFromDataPoint(end);
                renderer.DrawLine(renderStart, renderEnd);
            }
        }

        /// <summary>
        /// Draws an arc as a polyline from a_start to a_end, both shifted by offset, using the
        /// degree-based Sin and Cos helpers; the center and radius are in data units. Segments is a
        /// float, so a fractional value adds no extra partial segment.
        /// </summary>
        public static void DrawArc(IRenderer renderer, float x, float y, float radius, float a_start, float a_end, float offset, float segments)
        {
            PointF start = new PointF(x + VerexListObject.Sin(a_start + offset) * radius, y - VerexListObject.Cos(a_start + offset) * radius);
            // Each of the segments covers an equal angle step.
            float angle = (a_end - a_start) / segments;

            for (int i = 1; i <= segments; i++)
            {
                PointF end = new PointF(x + VerexListObject.Sin(offset + a_start + (i * angle)) * radius, y - VerexListObject.Cos(offset + a_start + (i * angle)) * radius);

                renderer.DrawLine(Measurement.RenderPointFromDataPoint(start), Measurement.RenderPointFromDataPoint(end));
                // Each segment starts where the previous one ended, so the polyline is continuous.
                start = end;
            }
        }

        /// <summary>
        /// Repeats the sweep search from UpdateInternal at draw time, so the drawing does not
        /// depend on the cached _angle. The radius is recomputed in render pixels only to size the
        /// segments.
        /// </summary>
        public static void Draw(IRenderer renderer,
            List<PointF> _vertices, int _pickedIndex, PointF P0, PointF P1, PointF P2, PointF Position, float Radius,
            float LineWidth, Color CurrentLineColor, Color EdgeOverColor, Color EdgeColor
        )
        {
            renderer.LineWidth = LineWidth;
            renderer.Rotation = 0.0f;
            renderer.Scaling = new SizeF(1.0f, 1.0f);

            renderer.Color = CurrentLineColor;
            float angleA = 0f;
            float angleE = 0f;
            float angleS = 0f;
            float startAngle = 0f;
            PointF renderP0 = Measurement.RenderPointFromDataPoint(P0);
            PointF renderP1 = Measurement.RenderPointFromDataPoint(P1);
            PointF renderP2 = Measurement.RenderPointFromDataPoint(P2);
            PointF renderPosition = Measurement.RenderPointFromDataPoint(Position);
            float dx = renderP0.X - renderPosition.X;
            float dy = renderP0.Y - renderPosition.Y;
            float radius = (float)Math.Sqrt(dx * dx + dy * dy);
            // The render-space circumference sets the segment count: one segment per 8 pixels of
            // arc, with at least 8. Example: render radius 100 and a 90-degree sweep give 628.3 ×
            // 0.25 / 8 ≈ 19.6, so 19 segments.
            float fullCircumference = 2f * radius * (float)Math.PI;
            for (int j = 0; j <= 2; j++)
            {
                angleA = 0;
                angleE = (VerexListObject.getAngle(renderP1.Y - renderPosition.Y, renderP1.X - renderPosition.X) - (startAngle = VerexListObject.getAngle(renderP0.Y - renderPosition.Y, renderP0.X - renderPosition.X)));
                if (angleE < 0)
                    angleE += 360;
                angleS = (VerexListObject.getAngle(renderP2.Y - renderPosition.Y, renderP2.X - renderPosition.X) - startAngle);
                if (angleS < 0)
                    angleS += 360;

                if (!(angleA < angleE) || !(angleE > angleS))
                    break;
                renderP0 = Measurement.RenderPointFromDataPoint(P2);
                renderP1 = Measurement.RenderPointFromDataPoint(P1);
                renderP2 = Measurement.RenderPointFromDataPoint(P0);
            }

            dx = angleS - angleA;
            if (dx < 0)
                dx = 360f + dx;

            // The arc is drawn around the data-space center with the data radius, starting at P0's
            // render-space angle, startAngle.
            DrawArc(renderer, Position.X, Position.Y, Radius, angleA, angleS, startAngle, Math.Max(8, (float)Math.Floor((fullCircumference * (dx / 360) / 8))));

            renderer.Color = CurrentLineColor;
            renderer.Alpha = 0.5f;
            // Half-transparent dotted radii join each end point to the center.
            DrawDottedLine(renderer, renderP0, renderPosition);
            DrawDottedLine(renderer, renderP2, renderPosition);
            renderer.Alpha = 1f;

            for (int i = 0; i < _vertices.Count; i++)
            {
                // The picked vertex is drawn in EdgeOverColor and the others in EdgeColor;
                // RenderOverlay passes CurrentLineColor for the highlight.
                renderer.Color = (i == _pickedIndex) ? EdgeOverColor : EdgeColor;
                PointF renderPoint = Measurement.RenderPointFromDataPoint(_vertices[i]);
                renderer.DrawOval(renderPoint.X - 5f, renderPoint.Y - 5f, 10f, 10f);
            }

            renderer.Alpha = 0.5f;
            renderer.Color = EdgeColor;
            // A half-transparent marker shows the computed center.
            renderer.DrawOval(renderPosition.X - 5f, renderPosition.Y - 5f, 10f, 10f);
            renderer.Alpha = 1f;
        }

        public override void RenderOverlay(IRenderer renderer)
        {
            Draw(renderer, _vertices, _pickedIndex, P0, P1, P2, Position, _radius, LineWidth, CurrentLineColor, CurrentLineColor, EdgeColor);
        }

        /// <summary>
        /// Draws 4-pixel dashes every 8 pixels, starting at end and stepping along the direction
        /// given by getAngle. Example: length 20 gives dashes starting at 0, 8 and 16.
        /// </summary>
        private static void DrawDottedLine(IRenderer renderer, PointF start, PointF end)
        {
            float dx = end.X - start.X;
            float dy = end.Y - start.Y;
            float length = (float)Math.Sqrt(dx * dx + dy * dy);
            float theta = VerexListObject.getAngle(dy, dx);
            float sin = VerexListObject.Sin(theta);
            float cos = VerexListObject.Cos(theta);
            for (float i = 0; i < length; i += 8f)
            {
                float start_x = end.X - sin * i;
                float start_y = end.Y + cos * i;
                float end_x = end.X - sin * (i + 4f);
                float end_y = end.Y + cos * (i + 4f);
                renderer.DrawLine(start_x, start_y, end_x, end_y);
            }
        }
    }
}
