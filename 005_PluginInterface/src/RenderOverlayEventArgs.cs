using Rendering;
using System;

namespace PluginInterface
{
	/// <summary>
	/// Event argument passed to a Plugin when doing overlay rendering
	/// </summary>
	public class RenderOverlayEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the renderer that an overlay handler draws with, for example through
		/// DrawPolygon.
		/// </summary>
		public RenderOverlayEventArgs(IRenderer renderer)
		{
			Renderer = renderer;
		}

		public IRenderer Renderer { get; private set; }
	}
}
