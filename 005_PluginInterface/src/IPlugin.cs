using System;
using System.Drawing;
using System.Windows.Forms;

namespace PluginInterface
{
	public delegate void RenderOverlayEventHandler(object sender, RenderOverlayEventArgs e);

	/// <summary>
	/// Contract the host calls on each add-on. Plugin forwards the mouse calls as LiveView events.
	/// </summary>
	public interface IPlugin
	{
		void OnLoad();
		void OnClose();

		IPluginContext Context { get; }
		void UpdateContext(IPluginContext context);

		bool HasOverlay { get; }

		event EventHandler<MouseEventArgs> LiveViewMouseMove;
		event EventHandler<MouseEventArgs> LiveViewMouseClick;
		event EventHandler<MouseEventArgs> LiveViewMouseDoubleClick;
		event EventHandler<MouseEventArgs> LiveViewMouseDown;
		event EventHandler<MouseEventArgs> LiveViewMouseUp;

		// event triggers
		void OnMouseMove(MouseEventArgs e);
		void OnMouseClick(MouseEventArgs e);
		void OnMouseDoubleClick(MouseEventArgs e);
		void OnMouseDown(MouseEventArgs e);
		void OnMouseUp(MouseEventArgs e);

		// external value set/get
		void SetExternalValue(string name, object value);
		/// <summary>
		/// Plugin prefixes names with its short type name before calling the context.
		/// </summary>
		object GetExternalValue(string name);

		// rendering
		void RenderOverlay(Bitmap image);

		// language
		void SetLanguage(string lang);
	}
}
