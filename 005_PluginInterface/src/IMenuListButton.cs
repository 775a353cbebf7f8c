/*
 * Menu button that carries an IItemCollection list, with single or multiple selection and
 * per-index checking through SetItemChecked. Selecting, checking and clicking items each raise
 * their own event, and UpdateCollection is a separate call on the button.
 */
using System;
using System.Windows.Forms;


namespace PluginInterface
{
    public interface IMenuListButton : IMenuButton
    {
        event EventHandler SelectedIndexChanged;
        event EventHandler ItemCheck;
        event EventHandler ItemClick;
        void SetItemChecked(int index, bool _checked);

        IItemCollection Items { get; }

        object SelectedItem { get; set; }
        int SelectedIndex { get; set; }

        void UpdateCollection();
        bool MultiSelectEnabled { get; set; }
    }
}
