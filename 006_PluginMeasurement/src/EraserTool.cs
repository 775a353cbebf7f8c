/*
 * Pick tool under ToolType.Eraser. Its MinimumPoints of -1 makes BaseTool.CreateObject return null
 * for any input, so it never creates an object.
 */
using PluginInterface;
using System;
using Rendering;

namespace PluginMeasurement
{
    public class EraserTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return -1; }
        }

        public override bool IsPickTool
        {
            get { return true; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.Eraser; }
        }

        public override Type ObjectType
        {
            get { return typeof(Object); }
        }
    }
}
