/*
 * Tool under ToolType.PointPickLine: two points are needed before BaseTool.CreateObject builds a
 * LinePointDistanceObject from them.
 */
using System;
using PluginInterface;
using Rendering;

namespace PluginMeasurement
{
    public class LinePointDistanceTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 2; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.PointPickLine; }
        }

        public override Type ObjectType
        {
            get { return typeof(LinePointDistanceObject); }
        }

    }
}
