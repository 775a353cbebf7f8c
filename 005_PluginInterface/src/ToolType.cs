/*
 * Tool kinds a measurement controller can select through SelectedToolType. Values run from Line =
 * 0 to Hardness = 14, and the aliases reuse those values. For example, ChooseObject equals Select
 * (9), so ToString on such a value may give either name.
 */
namespace PluginInterface
{
    public enum ToolType
    {
        Line,
        LinePointDistance,
        Polygon,
        Rectangle,
        Circle,
        Circle3Point,
        Angle,
        Arc,
        Multiline,
        Select,
        Eraser,
        Calib,
        Arrow,
        Annotation,
        Hardness,

        // Names the measurement plug-in uses for the same tools.
        ChooseObject = Select,
        PointPickLine = LinePointDistance,
        CircleShape = Circle,
        CircleShape3Point = Circle3Point,
        HardnessTest = Hardness,
        Calibration = Calib,
        Arc3Point = Arc
    }
}
