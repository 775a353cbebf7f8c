/*
 * Default behaviour shared by the drawing tools. Subclasses supply the point count, the tool type
 * and the object type to build. The pick, multi-point and custom-close flags default to false, and
 * the mouse-move and overlay hooks do nothing unless a tool overrides them.
 */
using PluginInterface;
using System;
using System.Collections.Generic;
using System.Drawing;
using Rendering;
using System.Windows.Forms;

namespace PluginMeasurement
{
    public abstract class BaseTool : ITool
    {
        public abstract int MinimumPoints { get; }
        public abstract ToolType ToolType { get; }
        public abstract Type ObjectType { get; }

        public virtual bool IsPickTool
        {
            get { return false; }
        }

        public virtual bool IsMultiPointTool
        {
            get { return false; }
        }

        public virtual bool CustomCloseEnabled
        {
            get { return false; }
        }


        public virtual void MouseMove(MouseEventArgs e, List<Point> points)
        {  }

        public virtual void RenderOverlay(IRenderer r, List<Point> points)
        { }

        public virtual BaseMeasurementObject CreateObject(params PointF[] points)
        {
            // Builds ObjectType through its PointF[] constructor, passing the whole array as one
            // argument, registers it with Measurement.AddObject and returns that call's result. A
            // non-positive MinimumPoints, a null array or too few points give null. Example:
            // LineTool given three points builds a LineObject from all three.
            if (MinimumPoints > 0 && points != null && points.Length >= MinimumPoints)
            {
                return Measurement.AddObject((BaseMeasurementObject)Activator.CreateInstance(ObjectType, new object[] { points }));
            }
            return null;
        }
    }
}
