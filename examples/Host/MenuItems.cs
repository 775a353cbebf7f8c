/*
 * Wraps WinForms controls so they can serve as the menu items of the plug-in contract. MenuItem<T>
 * owns one control and forwards Enabled, Text and Name straight to it. Each subclass builds its
 * own control (a CheckBox drawn as a button, a plain CheckBox, a drop-down ComboBox or a
 * FlowLayoutPanel) and re-raises that control's events with the wrapper as sender. MenuContainer
 * places an item by taking its View through IControlItem.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PluginInterface;

namespace Host
{
    /// <summary>
    /// A menu item shown by a WinForms control.
    /// </summary>
    interface IControlItem
    {
        /// <summary>
        /// Typed as plain Control so MenuContainer can add any item's control without knowing that
        /// item's T.
        /// </summary>
        Control View { get; }
    }

    /// <summary>
    /// Menu items of the plug-in contract on plain WinForms controls.
    /// </summary>
    class MenuItem<T> : IMenuBaseItem, IControlItem where T : Control
    {
        public MenuItem(T control, string name)
        {
            // Name and Text both start as name, so an item shows its name as its caption until
            // Text is set.
            Control = control;
            Control.Name = name;
            Control.Text = name;
        }

        public T Control { get; private set; }
        public Control View { get { return Control; } }
        public bool Enabled { get { return Control.Enabled; } set { Control.Enabled = value; } }
        public string Text { get { return Control.Text; } set { Control.Text = value; } }
        public string Name { get { return Control.Name; } set { Control.Name = value; } }
    }

    class MenuButton : MenuItem<CheckBox>, IMenuButton
    {
        private Image _image;
        private ImagePosition _position;

        /// <summary>
        /// AutoCheck is off so a click never toggles the box by itself; the Click handler below
        /// decides whether it does.
        /// </summary>
        public MenuButton(string name) : base(new CheckBox { Appearance = Appearance.Button, AutoCheck = false, AutoSize = true }, name)
        {
            Control.Click += (s, e) =>
            {
                // The toggle runs before Click is raised, so handlers read the new state: with
                // Checked false and AutoCheckOnClick on, Checked is already true inside Click.
                if (AutoCheckOnClick)
                    Checked = !Checked;
                Click?.Invoke(this, e);
            };
        }

        public event EventHandler Click;
        /// <summary>
        /// Image and ButtonImagePosition both re-run ShowImage, so setting them in either order
        /// gives the same look.
        /// </summary>
        public Image Image { get { return _image; } set { _image = value; ShowImage(); } }
        public object Tag { get; set; }
        public bool AutoCheckOnClick { get; set; }
        public bool Checked { get { return Control.Checked; } set { Control.Checked = value; } }
        public ImagePosition ButtonImagePosition { get { return _position; } set { _position = value; ShowImage(); } }

        /// <summary>
        /// The text is always shown, also for ImageOnly, since the plug-in's images are blank
        /// placeholders.
        /// </summary>
        private void ShowImage()
        {
            Control.Image = _position == ImagePosition.TextOnly ? null : _image;
            // Any position not named here, ImageOnly included, gives ImageBeforeText; Top gives
            // ImageAboveText with the image kept, while TextOnly also gives ImageBeforeText but
            // with Image already cleared.
            Control.TextImageRelation = _position == ImagePosition.Right ? TextImageRelation.TextBeforeImage
                : _position == ImagePosition.Top ? TextImageRelation.ImageAboveText
                : _position == ImagePosition.Bottom ? TextImageRelation.TextAboveImage
                : TextImageRelation.ImageBeforeText;
        }
    }

    class MenuCheckBox : MenuItem<CheckBox>, IMenuCheckBox
    {
        public MenuCheckBox(string name) : base(new CheckBox { AutoSize = true }, name)
        {
            // CheckBox raises CheckedChanged for changes made in code as well as by clicks, so
            // setting Checked here also fires this event.
            Control.CheckedChanged += (s, e) => CheckedChanged?.Invoke(this, e);
        }

        public event EventHandler CheckedChanged;
        public bool Checked { get { return Control.Checked; } set { Control.Checked = value; } }
    }

    class MenuComboBox : MenuItem<ComboBox>, IMenuComboBox
    {
        /// <summary>
        /// DropDownList lets the user only pick from Items, not type text.
        /// </summary>
        public MenuComboBox(string name) : base(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140 }, name)
        {
            // Raised only when the selection moves to an item, not when it is cleared.
            Control.SelectedIndexChanged += (s, e) =>
            {
                // Setting SelectedIndex to -1 clears the selection; the control still raises its
                // event, and it stops here.
                if (Control.SelectedIndex >= 0)
                    SelectedIndexChanged?.Invoke(this, e);
            };
        }

        public event EventHandler SelectedIndexChanged;
        public ComboBox.ObjectCollection Items { get { return Control.Items; } }
        public object SelectedItem { get { return Control.SelectedItem; } set { Control.SelectedItem = value; } }
        public int SelectedIndex { get { return Control.SelectedIndex; } set { Control.SelectedIndex = value; } }
        public object Tag { get; set; }
    }

    class MenuContainer : MenuItem<FlowLayoutPanel>, IMenuContainer
    {
        public MenuContainer(string name) : base(new FlowLayoutPanel { AutoSize = true, WrapContents = false, BorderStyle = BorderStyle.FixedSingle }, name)
        {
        }

        public void AddItem(IMenuBaseItem item)
        {
            // The cast throws InvalidCastException for an item that does not implement
            // IControlItem; a view that already has a parent control moves into this panel.
            Control.Controls.Add(((IControlItem)item).View);
        }

        // Members the measurement plug-in does not use.
        public void AddItems(IMenuBaseItem[] items) { throw new NotSupportedException(); }
        public void RemoveItem(IMenuBaseItem item) { throw new NotSupportedException(); }
        public void ClearItems() { throw new NotSupportedException(); }

        public bool VerticalLayout
        {
            get { return Control.FlowDirection == FlowDirection.TopDown; }
            set { Control.FlowDirection = value ? FlowDirection.TopDown : FlowDirection.LeftToRight; }
        }

        public bool CenterAlignmentEnabled { get; set; }
    }
}
