/*
 * A WinForms control where the user picks a font family, size, bold and italic, and a border,
 * background and text color, with a live preview drawn on a sample label. Each handler for a child
 * control stores its value in one backing field. When the font is affected, it rebuilds the cached
 * font through UpdateFont. It then invalidates the preview label, whose Paint handler redraws from
 * the fields. The public properties push values into the child controls, whose change events feed
 * the same fields, so a host and the user change the state by the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Util;

namespace PluginMeasurement
{
    public class AnnotationConfigCtrl : UserControl
    {
        public AnnotationConfigCtrl()
        {
            InitializeComponent();
            // The resource manager is assigned before UpdateControl runs, so the update draws on
            // this assembly's Localization resources.
            LocalizationManager.Resource = Localization.ResourceManager;
            LocalizationManager.UpdateControl(this);
        }

        #region Properties/Variables

        bool _bold = false;
        bool _italic = false;
        /// <summary>
        /// Cached font built by UpdateFont; it stays null until the first build, and SelectedFont
        /// builds it on demand.
        /// </summary>
        System.Drawing.Font _font;
        System.Drawing.FontFamily _fontFamilly = new System.Drawing.FontFamily("Arial");
        /// <summary>
        /// Size in points, since the Font constructor used in UpdateFont measures size in points by
        /// default.
        /// </summary>
        int _fontSize = 12;
       

        /// <summary>
        /// Defaults for the three colors; the designer gives every color combo box Red, and Load
        /// replaces that with these fields.
        /// </summary>
        System.Drawing.Color _borderColor = System.Drawing.Color.Black;
        System.Drawing.Color _backColor = System.Drawing.Color.White;
        System.Drawing.Color _textColor = System.Drawing.Color.Black; 

        #endregion

        #region UI Related Methods

        /// <summary>
        /// Pushes the field values into the combo boxes, so they show black, white and black unless
        /// a host assigned other colors before Load.
        /// </summary>
        private void AnnotationConfigCtrl_Load(object sender, EventArgs e)
        {
            BorderColor = _borderColor;
            BackgroundColor = _backColor;
            TextColor = _textColor;
        }

        /// <summary>
        /// Combines the two flags into one FontStyle, for example bold and italic both set gives
        /// Bold | Italic, and rebuilds the cached font from the family, size and style. Any change
        /// to those fields must be followed by this call, or SelectedFont and the preview keep the
        /// old font.
        /// </summary>
        private void UpdateFont()
        {
            System.Drawing.FontStyle fs = System.Drawing.FontStyle.Regular;

            if ((_bold == true) && (_italic == true))
            {
                fs = System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic;
            }
            else if (_bold == true)
            {
                fs = System.Drawing.FontStyle.Bold;
            }
            else if (_italic == true)
            {
                fs = System.Drawing.FontStyle.Italic;
            }


            _font = new System.Drawing.Font(_fontFamilly, _fontSize, fs);
        }

        private void fontList1_SelectedFontFamilyChanged(object sender, EventArgs e)
        {
            _fontFamilly = fontList1.SelectedFontFamily;
            UpdateFont();
            lblSampleText.Invalidate();
        }

        private void lstSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the selection is cleared, as when the SelectedFont setter assigns -1,
            // SelectedItem is null; returning here keeps the previous size.
            if (lstSize.SelectedItem == null)
            {
                return;
            }
            // List items are strings such as "14"; the chosen size is mirrored into txtSize.
            _fontSize = Convert.ToInt32(lstSize.SelectedItem.ToString());
            txtSize.Text = _fontSize.ToString();
            UpdateFont();
            lblSampleText.Invalidate();
        }

        private void chbBold_CheckedChanged(object sender, EventArgs e)
        {
            _bold = chbBold.Checked;
            UpdateFont();
            lblSampleText.Invalidate();
        }

        private void chbItalic_CheckedChanged(object sender, EventArgs e)
        {
            _italic = chbItalic.Checked;
            UpdateFont();
            lblSampleText.Invalidate();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// The getter builds the font lazily. The setter drives the controls, whose change events
        /// update the fields. The final UpdateFont covers values that were already selected and so
        /// raise no event. Size is truncated for the lookup, so 10.5 selects "10", while 13 matches
        /// no item, gives index -1 and leaves the stored size unchanged.
        /// </summary>
        public System.Drawing.Font SelectedFont
        {
            get
            {
                if (_font == null)
                {
                    UpdateFont();
                }
                return _font;
            }
            set
            {
                fontList1.SelectedFontFamily = value.FontFamily; 
                lstSize.SelectedIndex = lstSize.Items.OfType<string>().ToList<string>().FindIndex(D => Convert.ToInt32(D) == (int)value.Size);
                chbItalic.Checked = value.Italic;
                chbBold.Checked = value.Bold;
                UpdateFont();
            }
        }

        public System.Drawing.Color BorderColor
        {
            get { return _borderColor; }
            // The combo box's SelectedColorChanged handler writes the same value back and repaints
            // the preview.
            set { _borderColor = value; cboBorderColor.SelectedColor = _borderColor; }
        }

        public System.Drawing.Color BackgroundColor
        {
            get { return _backColor; }
            set { _backColor = value; cboBackColor.SelectedColor = _backColor; }
        }

        public System.Drawing.Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; cboTextColor.SelectedColor = _textColor; }
        }
        #endregion

        #region Color Handling
        private void cboBorderColor_SelectedColorChanged(object sender, EventArgs e)
        {
            _borderColor = cboBorderColor.SelectedColor;
            lblSampleText.Invalidate();
        }

        private void cboBackColor_SelectedColorChanged(object sender, EventArgs e)
        {
            _backColor = cboBackColor.SelectedColor;
            lblSampleText.Invalidate();
        }

        private void cboTextColor_SelectedColorChanged(object sender, EventArgs e)
        {
            _textColor = cboTextColor.SelectedColor;
            lblSampleText.Invalidate();
        }
        #endregion

        #region Sample Paint
        /// <summary>
        /// Centers the sample text in the label and frames it. For a 262x136 label and a measured
        /// text of 120x20, the text starts at (131-60, 68-10) = (71, 58). The box is (69, 56, 124,
        /// 24), which leaves 2 pixels of padding on each side.
        /// </summary>
        private void lblSampleText_Paint(object sender, PaintEventArgs e)
        {
            System.Drawing.Graphics g = e.Graphics;
            string SampleText = "AaBbCcXxYyZz";
            System.Drawing.Font f = SelectedFont;
            System.Drawing.SizeF s = g.MeasureString(SampleText, f);

            System.Drawing.Point pnt = new System.Drawing.Point(lblSampleText.Size.Width / 2 - (int)(s.Width / 2), lblSampleText.Size.Height / 2 - (int)(s.Height / 2));

            System.Drawing.Rectangle r = new System.Drawing.Rectangle(pnt.X - 2, pnt.Y - 2, (int)s.Width + 4, (int)s.Height + 4);

            // Clearing wipes the label's own rendering of its Text property, so only this drawing
            // remains visible.
            g.Clear(this.BackColor);
            using (var backBrush = new System.Drawing.SolidBrush(_backColor))
                g.FillRectangle(backBrush, r);
            using (var borderPen = new System.Drawing.Pen(_borderColor))
                g.DrawRectangle(borderPen, r);
            using (var textBrush = new System.Drawing.SolidBrush(_textColor))
                g.DrawString(SampleText, SelectedFont, textBrush, pnt);

        }
        #endregion

        #region Generated UI
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.fontList1 = new FontDialog.FontList();
            this.grpEffects = new System.Windows.Forms.GroupBox();
            this.cboTextColor = new FontDialog.ColorComboBox();
            this.cboBackColor = new FontDialog.ColorComboBox();
            this.cboBorderColor = new FontDialog.ColorComboBox();
            this.lblTextColor = new System.Windows.Forms.Label();
            this.lblBackColor = new System.Windows.Forms.Label();
            this.lblBorderColor = new System.Windows.Forms.Label();
            this.grpFontStyle = new System.Windows.Forms.GroupBox();
            this.chbBold = new System.Windows.Forms.CheckBox();
            this.chbItalic = new System.Windows.Forms.CheckBox();
            this.txtSize = new System.Windows.Forms.TextBox();
            this.lstSize = new System.Windows.Forms.ListBox();
            this.lblSize = new System.Windows.Forms.Label();
            this.lblFont = new System.Windows.Forms.Label();
            this.grpPreview = new System.Windows.Forms.GroupBox();
            this.lblSampleText = new System.Windows.Forms.Label();
            this.grpEffects.SuspendLayout();
            this.grpFontStyle.SuspendLayout();
            this.grpPreview.SuspendLayout();
            this.SuspendLayout();
            // 
            // fontList1
            // 
            this.fontList1.Location = new System.Drawing.Point(3, 21);
            this.fontList1.Name = "fontList1";
            this.fontList1.SelectedFontFamily = null;
            this.fontList1.Size = new System.Drawing.Size(168, 156);
            this.fontList1.TabIndex = 26;
            this.fontList1.SelectedFontFamilyChanged += new System.EventHandler(this.fontList1_SelectedFontFamilyChanged);
            // 
            // grpEffects
            // 
            this.grpEffects.Controls.Add(this.cboTextColor);
            this.grpEffects.Controls.Add(this.cboBackColor);
            this.grpEffects.Controls.Add(this.cboBorderColor);
            this.grpEffects.Controls.Add(this.lblTextColor);
            this.grpEffects.Controls.Add(this.lblBackColor);
            this.grpEffects.Controls.Add(this.lblBorderColor);
            this.grpEffects.Location = new System.Drawing.Point(3, 180);
            this.grpEffects.Name = "grpEffects";
            this.grpEffects.Size = new System.Drawing.Size(178, 155);
            this.grpEffects.TabIndex = 25;
            this.grpEffects.TabStop = false;
            this.grpEffects.Text = "Effects";
            // 
            // cboTextColor
            // 
            this.cboTextColor.Location = new System.Drawing.Point(6, 124);
            this.cboTextColor.Name = "cboTextColor";
            this.cboTextColor.SelectedColor = System.Drawing.Color.Red;
            this.cboTextColor.Size = new System.Drawing.Size(164, 21);
            this.cboTextColor.TabIndex = 24;
            this.cboTextColor.SelectedColorChanged += new System.EventHandler(this.cboTextColor_SelectedColorChanged);
            // 
            // cboBackColor
            // 
            this.cboBackColor.Location = new System.Drawing.Point(6, 80);
            this.cboBackColor.Name = "cboBackColor";
            this.cboBackColor.SelectedColor = System.Drawing.Color.Red;
            this.cboBackColor.Size = new System.Drawing.Size(164, 21);
            this.cboBackColor.TabIndex = 23;
            this.cboBackColor.SelectedColorChanged += new System.EventHandler(this.cboBackColor_SelectedColorChanged);
            // 
            // cboBorderColor
            // 
            this.cboBorderColor.Location = new System.Drawing.Point(6, 36);
            this.cboBorderColor.Name = "cboBorderColor";
            this.cboBorderColor.SelectedColor = System.Drawing.Color.Red;
            this.cboBorderColor.Size = new System.Drawing.Size(164, 21);
            this.cboBorderColor.TabIndex = 22;
            this.cboBorderColor.SelectedColorChanged += new System.EventHandler(this.cboBorderColor_SelectedColorChanged);
            // 
            // lblTextColor
            // 
            this.lblTextColor.AutoSize = true;
            this.lblTextColor.Location = new System.Drawing.Point(6, 108);
            this.lblTextColor.Name = "lblTextColor";
            this.lblTextColor.Size = new System.Drawing.Size(58, 13);
            this.lblTextColor.TabIndex = 21;
            this.lblTextColor.Text = "Text Color:";
            // 
            // lblBackColor
            // 
            this.lblBackColor.AutoSize = true;
            this.lblBackColor.Location = new System.Drawing.Point(6, 64);
            this.lblBackColor.Name = "lblBackColor";
            this.lblBackColor.Size = new System.Drawing.Size(95, 13);
            this.lblBackColor.TabIndex = 20;
            this.lblBackColor.Text = "Background Color:";
            // 
            // lblBorderColor
            // 
            this.lblBorderColor.AutoSize = true;
            this.lblBorderColor.Location = new System.Drawing.Point(6, 20);
            this.lblBorderColor.Name = "lblBorderColor";
            this.lblBorderColor.Size = new System.Drawing.Size(68, 13);
            this.lblBorderColor.TabIndex = 19;
            this.lblBorderColor.Text = "Border Color:";
            // 
            // grpFontStyle
            // 
            this.grpFontStyle.Controls.Add(this.chbBold);
            this.grpFontStyle.Controls.Add(this.chbItalic);
            this.grpFontStyle.Location = new System.Drawing.Point(283, 5);
            this.grpFontStyle.Name = "grpFontStyle";
            this.grpFontStyle.Size = new System.Drawing.Size(178, 70);
            this.grpFontStyle.TabIndex = 24;
            this.grpFontStyle.TabStop = false;
            this.grpFontStyle.Text = "Font Style";
            // 
            // chbBold
            // 
            this.chbBold.AutoSize = true;
            this.chbBold.Location = new System.Drawing.Point(6, 20);
            this.chbBold.Name = "chbBold";
            this.chbBold.Size = new System.Drawing.Size(47, 17);
            this.chbBold.TabIndex = 6;
            this.chbBold.Text = "Bold";
            this.chbBold.UseVisualStyleBackColor = true;
            this.chbBold.CheckedChanged += new System.EventHandler(this.chbBold_CheckedChanged);
            // 
            // chbItalic
            // 
            this.chbItalic.AutoSize = true;
            this.chbItalic.Location = new System.Drawing.Point(6, 43);
            this.chbItalic.Name = "chbItalic";
            this.chbItalic.Size = new System.Drawing.Size(48, 17);
            this.chbItalic.TabIndex = 7;
            this.chbItalic.Text = "Italic";
            this.chbItalic.UseVisualStyleBackColor = true;
            this.chbItalic.CheckedChanged += new System.EventHandler(this.chbItalic_CheckedChanged);
            // 
            // txtSize
            // 
            this.txtSize.Location = new System.Drawing.Point(177, 21);
            this.txtSize.Name = "txtSize";
            this.txtSize.Size = new System.Drawing.Size(100, 20);
            this.txtSize.TabIndex = 23;
            // 
            // lstSize
            // 
            this.lstSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lstSize.FormattingEnabled = true;
            this.lstSize.Items.AddRange(new object[] {
            "8",
            "9",
            "10",
            "11",
            "12",
            "14",
            "16",
            "18",
            "20",
            "22",
            "24",
            "26",
            "28",
            "36",
            "48",
            "72"});
            this.lstSize.Location = new System.Drawing.Point(177, 42);
            this.lstSize.Name = "lstSize";
            this.lstSize.Size = new System.Drawing.Size(100, 119);
            this.lstSize.TabIndex = 22;
            this.lstSize.SelectedIndexChanged += new System.EventHandler(this.lstSize_SelectedIndexChanged);
            // 
            // lblSize
            // 
            this.lblSize.AutoSize = true;
            this.lblSize.Location = new System.Drawing.Point(174, 5);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(30, 13);
            this.lblSize.TabIndex = 21;
            this.lblSize.Text = "Size:";
            // 
            // lblFont
            // 
            this.lblFont.AutoSize = true;
            this.lblFont.Location = new System.Drawing.Point(0, 5);
            this.lblFont.Name = "lblFont";
            this.lblFont.Size = new System.Drawing.Size(31, 13);
            this.lblFont.TabIndex = 20;
            this.lblFont.Text = "Font:";
            // 
            // grpPreview
            // 
            this.grpPreview.Controls.Add(this.lblSampleText);
            this.grpPreview.Location = new System.Drawing.Point(187, 180);
            this.grpPreview.Name = "grpPreview";
            this.grpPreview.Size = new System.Drawing.Size(274, 155);
            this.grpPreview.TabIndex = 27;
            this.grpPreview.TabStop = false;
            this.grpPreview.Text = "Preview";
            // 
            // lblSampleText
            // 
            this.lblSampleText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSampleText.Location = new System.Drawing.Point(6, 16);
            this.lblSampleText.Name = "lblSampleText";
            this.lblSampleText.Size = new System.Drawing.Size(262, 136);
            this.lblSampleText.TabIndex = 0;
            this.lblSampleText.Text = "AaBbCcXxYyZz";
            this.lblSampleText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblSampleText.Paint += new System.Windows.Forms.PaintEventHandler(this.lblSampleText_Paint);
            // 
            // AnnotationConfigCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpPreview);
            this.Controls.Add(this.fontList1);
            this.Controls.Add(this.grpEffects);
            this.Controls.Add(this.grpFontStyle);
            this.Controls.Add(this.txtSize);
            this.Controls.Add(this.lstSize);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.lblFont);
            this.Name = "AnnotationConfigCtrl";
            this.Size = new System.Drawing.Size(464, 338);
            this.Load += new System.EventHandler(this.AnnotationConfigCtrl_Load);
            this.grpEffects.ResumeLayout(false);
            this.grpEffects.PerformLayout();
            this.grpFontStyle.ResumeLayout(false);
            this.grpFontStyle.PerformLayout();
            this.grpPreview.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private FontDialog.FontList fontList1;
        private System.Windows.Forms.GroupBox grpEffects;
        private FontDialog.ColorComboBox cboTextColor;
        private FontDialog.ColorComboBox cboBackColor;
        private FontDialog.ColorComboBox cboBorderColor;
        private System.Windows.Forms.Label lblTextColor;
        private System.Windows.Forms.Label lblBackColor;
        private System.Windows.Forms.Label lblBorderColor;
        private System.Windows.Forms.GroupBox grpFontStyle;
        private System.Windows.Forms.CheckBox chbBold;
        private System.Windows.Forms.CheckBox chbItalic;
        private System.Windows.Forms.TextBox txtSize;
        private System.Windows.Forms.ListBox lstSize;
        private System.Windows.Forms.Label lblSize;
        private System.Windows.Forms.Label lblFont;
        private System.Windows.Forms.GroupBox grpPreview;
        private System.Windows.Forms.Label lblSampleText;
        #endregion
    }
}
