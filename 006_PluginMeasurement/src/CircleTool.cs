/*
 * Two-point circle tool under ToolType.CircleShape: BaseTool.CreateObject builds a CircleObject
 * once two points exist.
 */
using System;
using PluginInterface;
using Rendering;

namespace PluginMeasurement
{
    public class CircleTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 2; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.CircleShape; }
        }

        public override Type ObjectType
        {
            get { return typeof(CircleObject); }
        }
    }
}
