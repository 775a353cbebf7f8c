namespace PluginInterface
{
    /// <summary>
    /// Measurement and editing tools that can be selected.
    /// </summary>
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
        Hardness
    }
}
