using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PluginInterface
{
	public abstract class Plugin : IPlugin
	{
		public IPluginContext Context { get; protected set; }
		public event EventHandler<MouseEventArgs> LiveViewMouseMove;
		public event EventHandler<MouseEventArgs> LiveViewMouseClick;
		public event EventHandler<MouseEventArgs> LiveViewMouseDoubleClick;
		public event EventHandler<MouseEventArgs> LiveViewMouseDown;
		public event EventHandler<MouseEventArgs> LiveViewMouseUp;

		public Plugin(IPluginContext ctx)
		{
			// This runs before the derived constructor body, so an overriding UpdateContext sees
			// fields that are not yet initialised.
			UpdateContext(ctx);
			var type = GetType();

			// Preregister ExternalValue attributes. These implementation should
			// be enough for all purposes.
			var longNameInterfaceProperties =
				from prop in type.GetProperties()
				where prop.IsDefined(typeof(ExternalValueAttribute), false)
				select prop;

			foreach (var i in longNameInterfaceProperties)
			{
				// For example, property Length on class Ruler is registered as "Ruler.Length",
				// without the namespace.
				var name = type.Name + "." + i.Name;
				// Passes the PropertyInfo and this instance, not a value, so the context can reach
				// the live property.
				ctx.SetExternalValue(name, i, this);
			}
		}

		public virtual void UpdateContext(IPluginContext context)
		{
			Context = context;
		}

		public void OnMouseMove(MouseEventArgs e)
		{
			// Subscribers receive the host's main form as sender, not the plugin.
			if (LiveViewMouseMove != null)
				LiveViewMouseMove(Context.MainForm, e);
		}

		public void OnMouseClick(MouseEventArgs e)
		{
			if (LiveViewMouseClick != null)
				LiveViewMouseClick(Context.MainForm, e);
		}

		public void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (LiveViewMouseDoubleClick != null)
				LiveViewMouseDoubleClick(Context.MainForm, e);
		}

		public void OnMouseDown(MouseEventArgs e)
		{
			if (LiveViewMouseDown != null)
				LiveViewMouseDown(Context.MainForm, e);
		}

		public void OnMouseUp(MouseEventArgs e)
		{
			if (LiveViewMouseUp != null)
				LiveViewMouseUp(Context.MainForm, e);
		}

		/// <summary>
		/// Get's short name of the plugin and appends it to given name.
		/// Only calls the Context version.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void SetExternalValue(string name, object value)
		{
			// GetType() is the runtime type, so subclasses use their own name and match the keys
			// registered in the constructor.
			Context.SetExternalValue(GetType().Name + "." + name, value);
		}

		/// <summary>
		/// Get's short name of the plugin and appends it to given name.
		/// Only calls the Context version.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public object GetExternalValue(string name)
		{
			return Context.GetExternalValue(GetType().Name + "." + name);
		}

		public virtual void OnLoad() { }
		public virtual void OnClose() { }

		public virtual bool HasOverlay { get { return false; } }

		public virtual void SetLanguage(string lang) { }

		public virtual void RenderOverlay(Bitmap image) { }
	}
}
