/*
 * A list box filled once with every installed font family, each shown by its Name.
 * SelectedFontFamily selects an entry by family name, and SelectedFontFamilyChanged is raised on
 * every change of the selected index.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FontDialog
{
    /// <summary>
    /// List of the installed font families.
    /// </summary>
    public class FontList : ListBox
    {
        public event EventHandler SelectedFontFamilyChanged;

        public FontList()
        {
            DisplayMember = "Name";
            Items.AddRange(FontFamily.Families);
        }

        public FontFamily SelectedFontFamily
        {
            get { return SelectedItem as FontFamily; }
            set
            {
                // Matching by Name lets a FontFamily instance other than the listed one select its
                // entry; null or an unlisted name sets the selection to null.
                SelectedItem = value == null ? null : Items.OfType<FontFamily>().FirstOrDefault(f => f.Name == value.Name);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            SelectedFontFamilyChanged?.Invoke(this, e);
        }
    }
}
