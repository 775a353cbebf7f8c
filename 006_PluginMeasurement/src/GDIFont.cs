/*
 * Adapts a System.Drawing.Font to the IFont interface so GDIRenderer can draw and measure text
 * with it. It either adopts a ready font or builds one from a family name, a size in points and a
 * style, and copies the size and family name into the IFont properties.
 */
using System.Drawing;

using Rendering;

namespace PluginMeasurement
{
    /// <summary>
    /// wrapper class for a fonts
    /// </summary>
    public class GDIFont : IFont
    {
        public System.Drawing.Font Font { get; private set; }

        public GDIFont(Font f)
        {
            Size = f.Size;
            // Height is always 0; Style is the font's own.
            Height = 0;
            FontFamily = f.FontFamily.Name;

            Font = f;
        }

        public GDIFont(string fontfamily, float size, FontStyle style)
        {
            Size = size;
            Height = 0;
            FontFamily = fontfamily;

            Font = new Font(fontfamily, size, style, GraphicsUnit.Point);
        }

        public System.Drawing.FontStyle Style { get { return Font.Style; } }
        public float Size { get; private set; }
        public int Height { get; private set; }
        public string FontFamily { get; private set; }
    }
}
