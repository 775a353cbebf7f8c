/*
 * Polygon drawing tool with a close-to-start cue. MouseMove sets a flag when the cursor is near
 * the first placed point, and CustomCloseEnabled exposes that flag. RenderOverlay draws a ring
 * around that point while the flag is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PluginInterface;
using Rendering;
using System.Windows.Forms;

namespace PluginMeasurement
{
    public class PolygonTool : BaseTool
    {
        /// <summary>
        /// Written by MouseMove and read through CustomCloseEnabled. ToolEnumerator keeps a single
        /// PolygonTool, so this flag is shared by every use.
        /// </summary>
        private volatile bool _customCloseEnabled = false;
        public override int MinimumPoints
        {
            get { return 3; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.Polygon; }
        }

        public override Type ObjectType
        {
            get { return typeof(PolygonObject); }
        }

        public override bool IsMultiPointTool
        {
            get { return true; }
        }

        public override bool CustomCloseEnabled
        {
            get { return _customCloseEnabled; }
        }

        public override void MouseMove(MouseEventArgs e, List<Point> points)
        {
            bool isClose = false;
            if (points.Count > 1)
            {
                // The first point is in data coordinates, so it is converted to mouse coordinates
                // before comparing with the cursor. A distance under 10, for example 6, counts as
                // close. With fewer than two points the flag is cleared.
                PointF p0f = Measurement.MousePointFromDataPoint.Invoke(points[0]);
                Point mouseLocation = e.Location;
                const int neardroppad = 10;
                isClose = p0f.Distance(mouseLocation) < neardroppad;                
            }
            _customCloseEnabled = isClose;
        }

        public override void RenderOverlay(IRenderer r, List<Point> points)
        {
            if (points != null && points.Count > 1 && CustomCloseEnabled)
            {
                PointF p = Measurement.RenderPointFromDataPoint(points[0]);
                r.Color = Color.LightGray;
                r.Alpha = 0.5f;
                // Draws a 20 by 20 oval centred on the first point in render coordinates at half
                // alpha, then restores alpha to 1.
                r.DrawOval(p.X - 10, p.Y - 10, 20, 20);
                r.Alpha = 1.0f;
            }
        }

    }
}
