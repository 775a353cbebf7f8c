/*
 * Menu combo box wrapper whose Items uses the WinForms ComboBox.ObjectCollection type, with
 * selection by item or by index.
 */
using System;
using System.Windows.Forms;

namespace PluginInterface
{
    public interface IMenuComboBox : IMenuBaseItem
    {
        event EventHandler SelectedIndexChanged;
        ComboBox.ObjectCollection Items { get; }

        object SelectedItem { get; set; }
        int SelectedIndex { get; set; }
        object Tag { get; set; }
    }
}
