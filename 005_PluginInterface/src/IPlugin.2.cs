using System;
using System.Drawing;
using System.Windows.Forms;

namespace PluginInterface
{
    /// <summary>
    /// Add-in contract; the manager calls OnLoad and then SetLanguage, and OnClose also runs when a
    /// preload filter rejects the instance.
    /// </summary>
    public interface IPlugin
    {
        event EventHandler<MouseEventArgs> LiveViewMouseMove;
        event EventHandler<MouseEventArgs> LiveViewMouseClick;
        event EventHandler<MouseEventArgs> LiveViewMouseDoubleClick;
        event EventHandler<MouseEventArgs> LiveViewMouseDown;
        event EventHandler<MouseEventArgs> LiveViewMouseUp;

        void OnMouseMove(MouseEventArgs e);
        void OnMouseClick(MouseEventArgs e);
        void OnMouseDoubleClick(MouseEventArgs e);
        void OnMouseDown(MouseEventArgs e);
        void OnMouseUp(MouseEventArgs e);

        void UpdateContext(IPluginContext context);
        void OnLoad();
        /// <summary>
        /// Called when this plugin shuts down.
        /// </summary>
        void OnClose(); //해당 플러그인 종료시
        void SetLanguage(string lang);
        bool HasOverlay { get; }

        /// <summary>
        /// Draws onto the given bitmap.
        /// </summary>
        void RenderOverlay(Bitmap image);

        void SetExternalValue(string name, object value);

        object GetExternalValue(string name);
    }
}
