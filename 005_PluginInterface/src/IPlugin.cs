using System;
using System.Drawing;
using System.Windows.Forms;

namespace PluginInterface
{
	public delegate void RenderOverlayEventHandler(object sender, RenderOverlayEventArgs e);

	/// <summary>
	/// Contract the host calls on each add-on. Plugin forwards the mouse calls as LiveView events.
	/// Add-in contract; the manager calls OnLoad and then SetLanguage, and OnClose also runs when a
	/// preload filter rejects the instance.
	/// </summary>
	public interface IPlugin
	{
		void OnLoad();
		/// <summary>
		/// Called when this plugin shuts down.
		/// </summary>
		void OnClose(); //해당 플러그인 종료시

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
		/// <summary>
		/// Draws onto the given bitmap.
		/// </summary>
		void RenderOverlay(Bitmap image);

		// language
		void SetLanguage(string lang);
	}
}
