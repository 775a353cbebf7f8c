/*
 * A two-vertex measurement line whose Length is the vertex distance divided by Measurement.Dpi and
 * rounded by Measurement.Round. Its end points are drawn as short ticks, and the picked vertex is
 * drawn in EdgeOverColor.
 */
using System.Drawing;
using Rendering;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace PluginMeasurement
{
    public class LineObject : VerexListObject, ILengthMeasurand
    {

        public PointF A { get { return _vertices[0]; } set { _vertices[0] = value; } }
        public PointF B { get { return _vertices[1]; } set { _vertices[1] = value; } }

        /// <summary>
        /// The points become the vertices. A and B read indices 0 and 1, so at least two are
        /// needed.
        /// </summary>
        public LineObject(params PointF[] points)
            : base("Line", points)
        {
        }

        public LineObject()
            : base("Line",new PointF[] { PointF.Empty, PointF.Empty })
        {
        }

        public float Length
        {
            get { return Measurement.Round(A.Distance(B) / Measurement.Dpi); }
        }

        public override void RenderEdge(IRenderer renderer, PointF p)
        {
            // The tick's direction is the A-to-B angle from getAngle plus 90. The tick reaches 10
            // units to each side of p, so it is 20 long.
            float dx = A.X - B.X;
            float dy = A.Y - B.Y;
            float angle = getAngle(dy, dx);
            angle += 90;
            PointF DataPointA = Measurement.RenderPointFromDataPoint(A);
            PointF DataPointB = Measurement.RenderPointFromDataPoint(B);
            PointF p0 = new PointF();
            p0.X = p.X + Sin(angle) * 10.0f;
            p0.Y = p.Y - Cos(angle) * 10.0f;
            PointF p1 = new PointF();
            p1.X = p.X + Sin(angle) * -10.0f;
            p1.Y = p.Y - Cos(angle) * -10.0f;
            renderer.DrawLine(p0, p1);
        }

        public override void DrawEdges(IRenderer renderer)
        {
            // _pickedIndex 0 highlights A and 1 highlights B. Any other value draws both ends in
            // CurrentLineColor. The renderer keeps the last colour set here.
            if (_pickedIndex == 0)
            {
                renderer.Color = EdgeOverColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(A));
                renderer.Color = CurrentLineColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(B));
            }
            else if (_pickedIndex == 1)
            {
                renderer.Color = CurrentLineColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(A));
                renderer.Color = EdgeOverColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(B));
            }
            else
            {
                renderer.Color = CurrentLineColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(A));
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(B));
            }
        }
    }
}
