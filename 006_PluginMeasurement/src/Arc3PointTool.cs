/*
 * Arc tool under ToolType.Arc: three points are required before BaseTool.CreateObject builds an
 * Arc3PointObject from them.
 */
using System;
using PluginInterface;
using Rendering;

namespace PluginMeasurement
{
    public class Arc3PointTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 3; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.Arc; }
        }

        public override Type ObjectType
        {
            get { return typeof(Arc3PointObject); }
        }
    }
}
