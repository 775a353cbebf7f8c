/*
 * Contract for a placed measurement shape: store and restore its position relative to a size,
 * rotate and flip it, hit-test it, drag or move it, and draw it.
 */
using Rendering;
using System.Drawing;

namespace PluginMeasurement
{
    public interface IMeasurementObject
    {
        void StoreRelativeLocation(Size s);
        void RestoreFromRelativeLocation(Size s);

        void RotateRight();
        void RotateLeft();
        void FlipVertical();
        void FlipHorizontal();

        bool checkMouseOver(float x, float y, bool linePick);
        void Update(PointF p, Point pickOffset);
        void Move(float dx, float dy);

        void RenderOverlay(IRenderer renderer);
        
    }
}
