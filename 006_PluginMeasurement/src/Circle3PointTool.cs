/*
 * Circle tool under ToolType.CircleShape3Point: three points make BaseTool.CreateObject build a
 * Circle3PointObject from them.
 */
using System;
using PluginInterface;
using Rendering;

namespace PluginMeasurement
{
    public class Circle3PointTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 3; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.CircleShape3Point; }
        }

        public override Type ObjectType
        {
            get { return typeof(Circle3PointObject); }
        }
    }
}
