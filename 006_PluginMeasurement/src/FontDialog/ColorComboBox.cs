/*
 * Shows opaque, non-system known colours in a drop-down that draws each item as a 20-pixel swatch
 * followed by a name or hex ARGB text. SelectedColor matches by ARGB value rather than by Color
 * equality. SelectedColorChanged is raised after the base selection event.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FontDialog
{
    /// <summary>
    /// Drop-down list of named colours, each drawn with a swatch. A colour set from code that is
    /// not in the list is added to it.
    /// </summary>
    public class ColorComboBox : ComboBox
    {
        public event EventHandler SelectedColorChanged;

        public ColorComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
            {
                Color color = Color.FromKnownColor(known);
                // Drops system colours and any with alpha below 255, so Transparent, whose alpha
                // is 0, is left out.
                if (!color.IsSystemColor && color.A == 255)
                    Items.Add(color);
            }
        }

        public Color SelectedColor
        {
            get { return SelectedItem is Color ? (Color)SelectedItem : Color.Empty; }
            set
            {
                // Color.FromArgb(255, 255, 0, 0) differs from Color.Red under Equals but matches
                // it here, so the named entry is selected. Where two names share one value, the
                // first in enum order wins.
                object item = Items.Cast<object>().FirstOrDefault(i => ((Color)i).ToArgb() == value.ToArgb());
                if (item == null)
                    Items.Add(item = value);
                SelectedItem = item;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            SelectedColorChanged?.Invoke(this, e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                Color color = (Color)Items[e.Index];
                using (var brush = new SolidBrush(color))
                    e.Graphics.FillRectangle(brush, e.Bounds.X + 2, e.Bounds.Y + 2, 20, e.Bounds.Height - 4);
                // A colour added from an unnamed value shows as eight hex digits, e.g.
                // "#FF123456", with X8 padding to eight.
                TextRenderer.DrawText(e.Graphics, color.IsNamedColor ? color.Name : "#" + color.ToArgb().ToString("X8"), e.Font, new Point(e.Bounds.X + 26, e.Bounds.Y), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }
    }
}
