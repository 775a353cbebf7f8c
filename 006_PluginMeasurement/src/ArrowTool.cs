/*
 * Two-point arrow tool under ToolType.Arrow: BaseTool.CreateObject builds an ArrowObject once two
 * points exist.
 */
using System;
using PluginInterface;
using Rendering;

namespace PluginMeasurement
{
    public class ArrowTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 2; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.Arrow; }
        }

        public override Type ObjectType
        {
            get { return typeof(ArrowObject); }
        }
    }
}
