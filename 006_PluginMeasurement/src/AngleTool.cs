/*
 * Angle tool under ToolType.Angle: BaseTool.CreateObject builds an AngularObject once at least
 * three points are given.
 */
using System;
using PluginInterface;
using Rendering;

namespace PluginMeasurement
{
    public class AngleTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 3; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.Angle; }
        }

        public override Type ObjectType
        {
            get { return typeof(AngularObject); }
        }
    }
}
