/*
 * Keeps the line color, edge color and line width for measurement objects, storing each in a field
 * and showing it in its combo box. Setting a property writes both the field and the combo. When
 * the user changes a combo, only the field is updated, so the getters return the latest of the
 * two. The designer starts the combos at red, red and width 1, while the fields start at white,
 * green and 2; Load copies the field values into the combos.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PluginMeasurement
{
    public partial class ObjectAppearanceCtrl : UserControl
    {
        private Color _lineColor = Color.White;
        private Color _edgeColor = Color.Green;
        /// <summary>
        /// The designer limits the width combo to the range 1 to 5.
        /// </summary>
        private int _lineWidth = 2;

        public ObjectAppearanceCtrl()
        {
            this.InitializeComponent();


            // apply localization
            Util.LocalizationManager.Resource = Localization.ResourceManager;
            // Replaces the designer's texts with localized ones after the controls are created.
            Util.LocalizationManager.UpdateControl(this);
        }

        private void ObjectAppearanceCtrl_Load(object sender, EventArgs e)
        {
            // Values set before Load survive, because they are stored in the fields.
            this.LineColor = _lineColor;
            this.EdgeColor = _edgeColor;
            this.LineWidth = _lineWidth;
        }

        #region Properties
        #region PlotColors

        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                // The field is written first, so the value holds even before the combo shows it.
                _lineColor = value;
                this.cboLineColor.SelectedColor = _lineColor;
            }
        }
        public Color EdgeColor
        {
            get { return _edgeColor; }
            set
            {
                _edgeColor = value;
                this.cboEdgeColor.SelectedColor = _edgeColor;
            }
        }
        #endregion
        public int LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                this.cboLineWidth.LineWidth = _lineWidth;
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// A user choice updates only the field; the combo already shows it.
        /// </summary>
        private void cboEdgeColor_SelectedColorChanged(object sender, EventArgs e)
        {
            _edgeColor = cboEdgeColor.SelectedColor;
        }
        private void cboLineColor_SelectedColorChanged(object sender, EventArgs e)
        {
            _lineColor = cboLineColor.SelectedColor;
        }

        private void cboLineWidth_LineWidthChanged(object sender, EventArgs e)
        {
            _lineWidth = cboLineWidth.LineWidth;
        }
        #endregion
    }
}
