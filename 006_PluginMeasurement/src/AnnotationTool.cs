/*
 * Single-point tool under ToolType.Annotation: one point is enough for BaseTool.CreateObject to
 * build an AnnotationObject.
 */
using System;
using PluginInterface;
using Rendering;

namespace PluginMeasurement
{
    public class AnnotationTool : BaseTool
    {
        public override int MinimumPoints
        {
            get { return 1; }
        }

        public override  ToolType ToolType
        {
            get { return ToolType.Annotation; }
        }

        public override Type ObjectType
        {
            get { return typeof(AnnotationObject); }
        }
    }
}
