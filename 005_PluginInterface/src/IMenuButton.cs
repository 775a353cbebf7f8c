/*
 * Clickable menu button with an image and its placement, a tag, and a checked state that can
 * toggle on click.
 */
using System;
using System.Drawing;

namespace PluginInterface
{
    public interface IMenuButton : IMenuBaseItem
    {
        event EventHandler Click;

        Image Image { get; set; }
        object Tag { get; set; }
        bool AutoCheckOnClick { get; set; }
        bool Checked { get; set; }
        ImagePosition ButtonImagePosition { get; set; }
    }
}
