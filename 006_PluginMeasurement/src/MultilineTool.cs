/*
 * Multi-point polyline tool: IsMultiPointTool is true, and once two or more points exist
 * BaseTool.CreateObject builds a MultilineObject from all of them.
 */
using PluginInterface;
using System;
using Rendering;

namespace PluginMeasurement
{
    public class MultilineTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 2; }
        }

        public override bool IsMultiPointTool
        {
            get { return true; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.Multiline; }
        }

        public override Type ObjectType
        {
            get { return typeof(MultilineObject); }
        }
    }
}
