/*
 * Two-point rectangle tool: the two points are opposite corners that RectangleObject expands into
 * four vertices. It is not a multi-point tool and reports no custom close.
 */
using PluginInterface;
using System;
using System.Collections.Generic;
using System.Drawing;
using Rendering;
using System.Windows.Forms;

namespace PluginMeasurement
{
    public class RectangleTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 2; }
        }

        public override bool IsMultiPointTool
        {
            get { return false; }
        }

        public override bool CustomCloseEnabled
        {
            get { return false; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.Rectangle; }
        }

        public override Type ObjectType
        {
            get { return typeof(RectangleObject); }
        }

        public override void MouseMove(MouseEventArgs e, List<Point> points)
        {
            if (points.Count > 1)
            {
                PointF p0f = Measurement.MousePointFromDataPoint.Invoke(points[0]);
                Point mouseLocation = e.Location;
                p0f.Distance(mouseLocation);
            }
        }

        public override void RenderOverlay(IRenderer r, List<Point> points)
        {
            // Draws a half-transparent 20 by 20 light-gray ring around the first point. It does so
            // only when at least two points exist and CustomCloseEnabled is true; alpha is reset
            // to 1 afterwards.
            if (points != null && points.Count > 1 && CustomCloseEnabled)
            {
                PointF p = Measurement.RenderPointFromDataPoint(points[0]);
                r.Color = Color.LightGray;
                r.Alpha = 0.5f;
                r.DrawOval(p.X - 10, p.Y - 10, 20, 20);
                r.Alpha = 1.0f;
            }
        }

    }
}
