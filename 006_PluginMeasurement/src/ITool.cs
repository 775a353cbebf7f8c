/*
 * Declares the tool contract, the marker and value interfaces through which measurement objects
 * expose their measured quantities, and a transform between window, data, render and mouse
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Rendering;

namespace PluginMeasurement
{
    /// <summary>
    /// ToolEnumerator keeps one instance per ToolType, so any state a tool holds is shared by every
    /// use of that tool. PolygonTool's close flag is one example.
    /// </summary>
    public interface ITool
    {
        int MinimumPoints { get; }
        PluginInterface.ToolType ToolType { get; }
        Type ObjectType { get; }
        BaseMeasurementObject CreateObject(params PointF[] points);
        void MouseMove(MouseEventArgs e, List<Point> points);
        bool IsMultiPointTool { get; }
        bool CustomCloseEnabled { get; }
        bool IsPickTool { get; }
        void RenderOverlay(IRenderer r, List<Point> points);
    }

    /// <summary>
    /// Marks the interfaces whose properties are measured values.
    /// </summary>
    public interface IMeasurand
    {
    }

    /// <summary>
    /// Marks values given in square units. Not a measurand itself: it has no values to list.
    /// </summary>
    public interface IAreaValue
    {
    }

    /// <summary>
    /// Area values carry both markers: IAreaValue for square units and IMeasurand for listing as a
    /// measured value.
    /// </summary>
    public interface IAreaMeasurand : IAreaValue, IMeasurand
    {
        float Area { get; }
    }

    public interface IAngleMeasurand : IMeasurand
    {
        float Angle { get; }
    }

    /// <summary>
    /// IArcLength and ILengthMeasurand both declare a property named Length. A class implementing
    /// both satisfies both with one Length unless it implements one of them explicitly.
    /// </summary>
    public interface IArcLength : IMeasurand
    {
        float Length { get; }
    }

    public interface IDiameterMeasurand : IMeasurand
    {
        float Diameter { get; }
    }

    public interface IHardnessMeasurandX : IMeasurand
    {
        float X { get; }
    }
    public interface IHardnessMeasurandY : IMeasurand
    {
        float Y { get; }
    }

    public interface ILengthMeasurand : IMeasurand
    {
        float Length { get; }
    }

    public interface IPerimeterMeasurand : IMeasurand
    {
        float Perimeter { get; }
    }

    public interface IRadiusMeasurand : IMeasurand
    {
        float Radius { get; }
    }

    public interface IRectMeasurand : IMeasurand
    {
        float Width { get; }
        float Height { get; }
    }

    /// <summary>
    /// Converts points from window to data coordinates and from data to render or mouse
    /// coordinates, and reports the visible rectangle and the data extent.
    /// </summary>
    public interface IViewTransform
    {
        PointF DataPointFromWindowPoint(PointF p);
        PointF RenderPointFromDataPoint(PointF p);
        PointF MousePointFromDataPoint(PointF p);
        Rectangle ViewRectangle();
        Size DataSize { get; }
    }
}
