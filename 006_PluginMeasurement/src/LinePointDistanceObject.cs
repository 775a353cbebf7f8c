/*
 * Measures the distance from a point A to a reference line using four vertices: A, B, and the
 * reference line's ends LP0 and LP1. The constructor centres the reference line on the first
 * point, turned 90 from the A-to-B angle. Update keeps that geometry when a vertex is dragged:
 * moving A or B re-aims the reference line, and moving a reference end re-places A and B. Length
 * is the A-B distance over Measurement.Dpi, rounded. RenderOverlay draws both lines plus a dashed
 * copy of the reference line offset by the A-B length.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rendering;

namespace PluginMeasurement
{
    public class LinePointDistanceObject : VerexListObject, ILengthMeasurand
    {
        public PointF A { get { return _vertices[0]; } set { _vertices[0] = value; } }
        public PointF B { get { return _vertices[1]; } set { _vertices[1] = value; } }
        public PointF LP0 { get { return _vertices[2]; } set { _vertices[2] = value; } }
        public PointF LP1 { get { return _vertices[3]; } set { _vertices[3] = value; } }

        public float Length
        {
            get { return Measurement.Round(A.Distance(B) / Measurement.Dpi); }
        }

        public LinePointDistanceObject(params PointF[] points)
            : base("Line-Point-Distance", points)
        {
            // The base constructor received every point, but the list is rebuilt from only the
            // first two and then given to Create as four vertices. points therefore needs at least
            // two entries, and any extra ones are ignored.
            _vertices.Clear();
            PointF cp = points[0];
            PointF pJ = points[1];
            float dx = cp.X - pJ.X;
            float dy = cp.Y - pJ.Y;
            // Each half of the reference line equals the distance between the two points. Points
            // (0,0) and (0,30) give a 60-unit reference line centred on the first point.
            float lReference = (float)Math.Sqrt(dx * dx + dy * dy);
            float dl = getAngle(dy, dx);
            dl += 90;
            PointF lp0 = new PointF();
            lp0.X = cp.X + Sin(dl) * lReference;
            lp0.Y = cp.Y - Cos(dl) * lReference;
            PointF lp1 = new PointF();
            lp1.X = cp.X - Sin(dl) * lReference;
            lp1.Y = cp.Y + Cos(dl) * lReference;
            this.Create(new List<PointF>() { cp, pJ, lp0, lp1 });
        }

        public LinePointDistanceObject()
            : base("Line-Point-Distance", new PointF[] { PointF.Empty, PointF.Empty, PointF.Empty, PointF.Empty })
        {
        }

        public override void RenderOverlay(IRenderer renderer)
        {
            PointF dataPointA = Measurement.RenderPointFromDataPoint(A);
            PointF dataPointB = Measurement.RenderPointFromDataPoint(B);
            PointF lp0 = Measurement.RenderPointFromDataPoint(LP0);
            PointF lp1 = Measurement.RenderPointFromDataPoint(LP1);

            // Line width, rotation, scale and colour are set first because they are renderer state
            // that earlier draws may have changed.
            renderer.LineWidth = LineWidth;
            renderer.Rotation = 0;
            renderer.Scaling = new SizeF(1f, 1f);
            renderer.Color = CurrentLineColor;

            renderer.DrawLine(dataPointA, dataPointB);
            renderer.DrawLine(lp0, lp1);

            // lReference is the full reference line length in render space and bounds how far the
            // dashes run.
            float dx = lp0.X - lp1.X;
            float dy = lp0.Y - lp1.Y;
            float lReference = (float)Math.Sqrt(dx * dx + dy * dy);
            float dl = getAngle(dy, dx);

            dx = dataPointA.X - dataPointB.X;
            dy = dataPointA.Y - dataPointB.Y;
            float lLine = (float)Math.Sqrt(dx * dx + dy * dy);
            float da = getAngle(dy, dx);
            // ap0 and ap1 are the reference ends shifted by the A-B length along the A-B angle,
            // giving the copy of the reference line that is drawn dashed.
            PointF ap0 = new PointF(lp0.X - lLine * Sin(da), lp0.Y + lLine * Cos(da));
            PointF ap1 = new PointF(lp1.X - lLine * Sin(da), lp1.Y + lLine * Cos(da));

            dx = ap0.X - ap1.X;
            dy = ap0.Y - ap1.Y;
            da = getAngle(dy, dx);
            float p0 = Sin(da);
            float p1 = Cos(da);
            float t = 0;
            // Dashes are 4 units long on an 8-unit step. With lReference 20, t takes 0, 8 and 16,
            // and the last dash ends at 20. The last dash may run up to 4 units past lReference.
            while (t < lReference)
            {
                float x0 = ap0.X - p0 * t;
                float y0 = ap0.Y + p1 * t;
                float x1 = ap0.X - p0 * (t + 4);
                float y1 = ap0.Y + p1 * (t + 4);
                renderer.DrawLine(x0, y0, x1, y1);
                t += 8.0f;
            }

            DrawEdges(renderer);
        }

        public override void DrawEdges(IRenderer renderer)
        {
            for (int i = 0; i < _vertices.Count; i++)
            {
                // Every vertex, including the reference line's ends, gets a tick, with the picked
                // one in EdgeOverColor.
                renderer.Color = _pickedIndex == i ? EdgeOverColor : EdgeColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(_vertices[i]));
            }
        }

        public override void Update(PointF p, Point pickOffset)
        {
            // Indices 4 and above move nothing, but the annotation is still repositioned and the
            // change still raised.
            if (_pickedIndex < 4)
            {
                PointF newPoint = FixLocation(p);
                int j = _pickedIndex;
                switch (j)
                {
                    case 0:
                    case 1:
                        // Distances from A to each reference end are taken before the move, so the
                        // reference line keeps its two arm lengths around A.
                        float dx = A.X - LP0.X;
                        float dy = A.Y - LP0.Y;
                        float l0 = (float)Math.Sqrt(dx * dx + dy * dy);

                        float dx1 = A.X - LP1.X;
                        float dy1 = A.Y - LP1.Y;
                        float l1 = (float)Math.Sqrt(dx1 * dx1 + dy1 * dy1);

                        _vertices[_pickedIndex] = newPoint;

                        float dx3 = A.X - B.X;
                        float dy3 = A.Y - B.Y;
                        // After A or B moves, the reference ends are rebuilt around the current A
                        // at the new A-B angle plus 90, as in the constructor. Moving B therefore
                        // rotates the reference line about A.
                        float dl3 = getAngle(dy3, dx3) + 90;

                        float x1 = A.X + Sin(dl3) * l0;
                        float y1 = A.Y - Cos(dl3) * l0;

                        float x2 = A.X - Sin(dl3) * l1;
                        float y2 = A.Y + Cos(dl3) * l1;

                        LP0 = new PointF(x1, y1);
                        LP1 = new PointF(x2, y2);
                        break;
                    case 2:
                        // Dragging LP0: l5 is the distance from A to the fixed end LP1 and l6 the
                        // A-B length, both taken before the move. l3 is the new reference length
                        // and dl3 its angle.
                        PointF DataPoint = _vertices[3];
                        float dx5 = A.X - DataPoint.X;
                        float dy5 = A.Y - DataPoint.Y;
                        float l5 = (float)Math.Sqrt(dx5 * dx5 + dy5 * dy5);
                        _vertices[_pickedIndex] = newPoint;
                        float dx6 = B.X - A.X;
                        float dy6 = B.Y - A.Y;
                        float l6 = (float)Math.Sqrt(dx6 * dx6 + dy6 * dy6);
                        dx3 = LP0.X - LP1.X;
                        dy3 = LP0.Y - LP1.Y;
                        float l3 = (float)Math.Sqrt(dx3 * dx3 + dy3 * dy3);
                        dl3 = getAngle(dy3, dx3);
                        // If the new reference line is no longer than l5, A is put on the dragged
                        // end. Otherwise A goes l5 along the reference line from the fixed end. B
                        // is then rebuilt l6 from A at the reference angle plus 90.
                        if (l3 <= l5)
                            A = newPoint;
                        else
                        {
                            A = new PointF(DataPoint.X + Sin(dl3) * l5, DataPoint.Y - Cos(dl3) * l5);
                        }
                        B = new PointF(A.X + Sin(dl3 + 90) * l6, A.Y - Cos(dl3 + 90) * l6);
                        break;
                    case 3:
                        // Same steps as for LP0 with the ends swapped, so A is placed from LP0
                        // with the opposite sign.
                        DataPoint = _vertices[2];
                        dx5 = A.X - DataPoint.X;
                        dy5 = A.Y - DataPoint.Y;
                        l5 = (float)Math.Sqrt(dx5 * dx5 + dy5 * dy5);
                        _vertices[_pickedIndex] = newPoint;
                        dx6 = B.X - A.X;
                        dy6 = B.Y - A.Y;
                        l6 = (float)Math.Sqrt(dx6 * dx6 + dy6 * dy6);
                        dx3 = LP0.X - LP1.X;
                        dy3 = LP0.Y - LP1.Y;
                        l3 = (float)Math.Sqrt(dx3 * dx3 + dy3 * dy3);
                        dl3 = getAngle(dy3, dx3);
                        if (l3 <= l5)
                            A = newPoint;
                        else
                        {
                            A = new PointF(DataPoint.X - Sin(dl3) * l5, DataPoint.Y + Cos(dl3) * l5);
                        }
                        B = new PointF(A.X + Sin(dl3 + 90) * l6, A.Y - Cos(dl3 + 90) * l6);
                        break;
                }
            }
            // Runs after every drag, including picks beyond index 3, then raises a property change
            // named ValueChanged.
            FixAnnotationLocation();
            OnPropertyChanged("ValueChanged");
        }
    }
}
