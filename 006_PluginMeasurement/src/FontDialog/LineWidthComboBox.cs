/*
 * A fixed drop-down of consecutive integers from MinimumLineWidth to MaximumLineWidth. Changing
 * either bound rebuilds the items and reselects the stored width, and picking an entry updates
 * LineWidth and raises LineWidthChanged.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace FontDialog
{
    /// <summary>
    /// Drop-down list of the whole line widths from MinimumLineWidth to MaximumLineWidth.
    /// </summary>
    public class LineWidthComboBox : ComboBox
    {
        private int _minimum = 1;
        private int _maximum = 5;
        private int _lineWidth = 1;

        public event EventHandler LineWidthChanged;

        public LineWidthComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            FillItems();
        }

        public int MinimumLineWidth
        {
            get { return _minimum; }
            set { _minimum = value; FillItems(); }
        }

        public int MaximumLineWidth
        {
            get { return _maximum; }
            set { _maximum = value; FillItems(); }
        }

        public int LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                // The width is stored even when it is not in the list, and then the selection is
                // cleared; boxed ints compare by value, so Contains finds 3 among the items.
                SelectedItem = Items.Contains(value) ? (object)value : null;
            }
        }

        private void FillItems()
        {
            Items.Clear();
            // The count is clamped at zero, so a maximum below the minimum leaves the list empty;
            // with 1 and 5 the items are 1, 2, 3, 4, 5.
            Items.AddRange(Enumerable.Range(_minimum, Math.Max(0, _maximum - _minimum + 1)).Cast<object>().ToArray());
            LineWidth = _lineWidth;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // A cleared selection, as after Items.Clear or an out-of-range LineWidth, keeps the
            // stored width and raises no event.
            if (SelectedItem != null)
            {
                _lineWidth = (int)SelectedItem;
                LineWidthChanged?.Invoke(this, e);
            }
        }
    }
}
