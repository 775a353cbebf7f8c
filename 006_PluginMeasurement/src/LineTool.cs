/*
 * Two-point line tool under ToolType.Line: BaseTool.CreateObject builds a LineObject once at least
 * two points exist.
 */
using System;
using PluginInterface;
using Rendering;

namespace PluginMeasurement
{
    public class LineTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 2; }
        }

        public override ToolType ToolType
        {
            get { return ToolType.Line; }
        }

        public override Type ObjectType
        {
            get { return typeof(LineObject); }
        }

    }
}
