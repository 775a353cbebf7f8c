/*
 * Menu text box wrapper with a size and a text-change event.
 */
using System;
using System.Drawing;

namespace PluginInterface
{
    public interface IMenuTextBox : IMenuBaseItem
    {
        event EventHandler TextChanged;
        Size Size { get; set; }
    }
}
