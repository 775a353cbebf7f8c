using Rendering;
using System.Collections.Generic;
using System.Drawing;

namespace PluginInterface
{
	/// <summary>
	/// Wraps a System.Drawing Font as an IFont. Height stays 0 in both constructors.
	/// </summary>
	public class GDIFont : IFont
	{
		/// <summary>
		/// GDI font for rendering
		/// </summary>
		public Font Font { get; private set; }

		/// <summary>
		/// Keeps a reference to the caller's Font, so disposing it elsewhere affects this wrapper.
		/// </summary>
		public GDIFont(Font f)
		{
			Size = f.Size;
			Height = 0;
			FontFamily = f.FontFamily.Name;
			Font = f;
		}

		public GDIFont(string fontfamily, float size, FontStyle style)
		{
			Size = size;
			Height = 0;
			FontFamily = fontfamily;
			// The size is in points because of GraphicsUnit.Point.
			Font = new Font(fontfamily, size, style, GraphicsUnit.Point);
		}

		/// <summary>
		/// Font style
		/// </summary>
		public FontStyle Style { get { return Font.Style; } }

		/// <summary>
		/// Font size in points
		/// </summary>
		public float Size { get; private set; }

		/// <summary>
		/// Font height
		/// </summary>
		public int Height { get; private set; }

		/// <summary>
		/// Font family name
		/// </summary>
		public string FontFamily { get; private set; }

		private static Dictionary<string, Font> _fonts = new Dictionary<string, Font>();
	}
}
