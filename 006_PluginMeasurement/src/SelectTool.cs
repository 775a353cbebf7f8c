/*
 * Pick tool under ToolType.ChooseObject. Its MinimumPoints of -1 makes BaseTool.CreateObject
 * return null for any input, so it never creates an object.
 */
using System;
using PluginInterface;
using Rendering;

namespace PluginMeasurement
{
    public class SelectTool : BaseTool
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
            get { return ToolType.ChooseObject; }
        }

        public override Type ObjectType
        {
            get { return typeof(Object); }
        }
    }
}
