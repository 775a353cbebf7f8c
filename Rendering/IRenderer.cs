/*
 * Declares the drawing contract used by the host and the GUI code. A renderer is bound to a window
 * handle, a control or a bitmap and is told of size changes. On each paint it is used as Cls, then
 * draw calls, then Flip, as HostForm and the GraphicsGui example do. State such as Origin, Color,
 * Alpha, Scaling and Rotation sits in settable properties, which HostForm resets before it draws a
 * frame. Textures, fonts and effects are created through the renderer and handed back as the small
 * interfaces below.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rendering
{
    /// <summary>
    /// Draws 2D primitives, text and textures into a back buffer and shows it.
    /// </summary>
    public interface IRenderer : IDisposable
    {
        void Init(IntPtr window);
        void Init(Control window);
        void Init(Bitmap image);
        /// <summary>
        /// HostForm calls this only when the live view's client size differs from the size it
        /// passed last.
        /// </summary>
        void NotifyResize(Size size);
        bool DeviceValid { get; }
        bool Reset();

        PointF Origin { get; set; }
        PointF Handle { get; set; }
        Color Color { get; set; }
        float Alpha { get; set; }
        SizeF Scaling { get; set; }
        float Rotation { get; set; }
        float LineWidth { get; set; }
        BlendMode Blending { get; set; }
        FilterMode Filter { get; set; }
        Color ClearColor { get; set; }
        IEffect Effect { get; set; }

        void DrawLine(float x0, float y0, float x1, float y1);
        void DrawLine(PointF p1, PointF p2);
        void DrawRectangle(RectangleF rect);
        void DrawFilledRectangle(float x, float y, float width, float height);
        void DrawOval(float x, float y, float width, float height);
        void DrawPolygon(PointF[] points);
        void DrawFilledPolygon(PointF[] points);
        void DrawText(string text, float x, float y, IFont font);
        SizeF MeasureString(string text, IFont font);
        IFont LoadFont(string fontfamily, float size, FontStyle style);

        ITexture LoadTexture(Type type, string filename, bool automidhandle);
        ITexture LoadTexture(string filename, bool automidhandle);
        /// <summary>
        /// HostForm uploads each view bitmap it paints with automidhandle false and draws it at 0,
        /// 0.
        /// </summary>
        ITexture CreateTexture(Bitmap bmp, bool automidhandle);
        ITexture CreateTexture(int width, int height, bool automidhandle);
        ITexture CreateTexture(int width, int height, eTexturePool pool, eTextureUsage usage);
        ITexture CreateTexture(int width, int height, eTextureFlags flags);
        ITexture3D CreateTexture3D(int width, int height, int depth);
        IEffect LoadEffect(string filename);
        void DrawTexture(ITexture tex, float x, float y);
        void DrawTexture(ITexture tex, float x, float y, float width, float height);
        void DrawTexture(ITexture tex, float x, float y, float rotation, float sx, float sy);
        void DrawTexture(ITexture tex, float x, float y, float rotation, float sx, float sy, PointF[] coords);
        void DrawTextureExt(ITexture tex, float x, float y, float width, float height, PointF[] coords);

        void Cls();
        /// <summary>
        /// Takes the PaintEventArgs of the control's Paint handler; both callers in this document
        /// call it last, after Cls and all drawing.
        /// </summary>
        void Flip(PaintEventArgs pe);
    }

    /// <summary>
    /// Image data that a renderer can draw.
    /// </summary>
    public interface ITexture
    {
        void Free();
        void UpdateContent(Bitmap image);
        void UpdateContent(IntPtr ptr, Size size, int stride);
        void ReleaseBitmap();
        Size Size { get; }
        PointF Handle { get; set; }
    }

    /// <summary>
    /// A volume texture.
    /// </summary>
    public interface ITexture3D
    {
    }

    /// <summary>
    /// A shader effect.
    /// </summary>
    public interface IEffect
    {
    }

    /// <summary>
    /// A font loaded by a renderer.
    /// </summary>
    public interface IFont
    {
        FontStyle Style { get; }
        float Size { get; }
        int Height { get; }
        string FontFamily { get; }
    }

    public enum BlendMode
    {
        Normal,
        Alpha,
        Mask,
        Solid,
        Premultiplied
    }

    public enum FilterMode
    {
        Point,
        Linear,
        Bilinear
    }

    public enum eTextureFlags
    {
        Clamp
    }

    public enum eTexturePool
    {
    }

    public enum eTextureUsage
    {
    }
}
