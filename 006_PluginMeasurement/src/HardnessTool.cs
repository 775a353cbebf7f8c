/*
 * Single-point tool under ToolType.HardnessTest: one point is enough for BaseTool.CreateObject to
 * build a HardnessObject.
 */
using System;
using PluginInterface;
using Rendering;

namespace PluginMeasurement
{
    public class HardnessTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 1; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.HardnessTest; }
        }

        public override Type ObjectType
        {
            get { return typeof(HardnessObject); }
        }
    }
}
