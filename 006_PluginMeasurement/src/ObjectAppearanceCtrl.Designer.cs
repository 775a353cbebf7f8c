namespace PluginMeasurement
{
    partial class ObjectAppearanceCtrl
    {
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
            this.grpMeasuredObjects = new System.Windows.Forms.GroupBox();
            this.cboLineColor = new FontDialog.ColorComboBox();
            this.cboEdgeColor = new FontDialog.ColorComboBox();
            this.cboLineWidth = new FontDialog.LineWidthComboBox();
            this.lblLineWidth = new System.Windows.Forms.Label();
            this.lblEdgeColor = new System.Windows.Forms.Label();
            this.lblLineColor = new System.Windows.Forms.Label();
            this.grpMeasuredObjects.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpMeasuredObjects
            // 
            this.grpMeasuredObjects.Controls.Add(this.cboLineColor);
            this.grpMeasuredObjects.Controls.Add(this.cboEdgeColor);
            this.grpMeasuredObjects.Controls.Add(this.cboLineWidth);
            this.grpMeasuredObjects.Controls.Add(this.lblLineWidth);
            this.grpMeasuredObjects.Controls.Add(this.lblEdgeColor);
            this.grpMeasuredObjects.Controls.Add(this.lblLineColor);
            this.grpMeasuredObjects.Location = new System.Drawing.Point(3, 3);
            this.grpMeasuredObjects.Name = "grpMeasuredObjects";
            this.grpMeasuredObjects.Size = new System.Drawing.Size(458, 111);
            this.grpMeasuredObjects.TabIndex = 1;
            this.grpMeasuredObjects.TabStop = false;
            this.grpMeasuredObjects.Text = "Measurement Objects";
            // 
            // cboLineColor
            // 
            this.cboLineColor.Location = new System.Drawing.Point(288, 51);
            this.cboLineColor.Name = "cboLineColor";
            this.cboLineColor.SelectedColor = System.Drawing.Color.Red;
            this.cboLineColor.Size = new System.Drawing.Size(164, 21);
            this.cboLineColor.TabIndex = 2;
            this.cboLineColor.SelectedColorChanged += new System.EventHandler(this.cboLineColor_SelectedColorChanged);
            // 
            // cboEdgeColor
            // 
            this.cboEdgeColor.Location = new System.Drawing.Point(288, 24);
            this.cboEdgeColor.Name = "cboEdgeColor";
            this.cboEdgeColor.SelectedColor = System.Drawing.Color.Red;
            this.cboEdgeColor.Size = new System.Drawing.Size(164, 21);
            this.cboEdgeColor.TabIndex = 3;
            this.cboEdgeColor.SelectedColorChanged += new System.EventHandler(this.cboEdgeColor_SelectedColorChanged);
            // 
            // cboLineWidth
            // 
            this.cboLineWidth.LineWidth = 1;
            this.cboLineWidth.Location = new System.Drawing.Point(288, 78);
            this.cboLineWidth.MaximumLineWidth = 5;
            this.cboLineWidth.MinimumLineWidth = 1;
            this.cboLineWidth.Name = "cboLineWidth";
            this.cboLineWidth.Size = new System.Drawing.Size(164, 30);
            this.cboLineWidth.TabIndex = 4;
            this.cboLineWidth.LineWidthChanged += new System.EventHandler(this.cboLineWidth_LineWidthChanged);
            // 
            // lblLineWidth
            // 
            this.lblLineWidth.AutoSize = true;
            this.lblLineWidth.Location = new System.Drawing.Point(6, 78);
            this.lblLineWidth.Name = "lblLineWidth";
            this.lblLineWidth.Size = new System.Drawing.Size(61, 13);
            this.lblLineWidth.TabIndex = 2;
            this.lblLineWidth.Text = "Line Width:";
            // 
            // lblEdgeColor
            // 
            this.lblEdgeColor.AutoSize = true;
            this.lblEdgeColor.Location = new System.Drawing.Point(6, 24);
            this.lblEdgeColor.Name = "lblEdgeColor";
            this.lblEdgeColor.Size = new System.Drawing.Size(59, 13);
            this.lblEdgeColor.TabIndex = 1;
            this.lblEdgeColor.Text = "Edge Color";
            // 
            // lblLineColor
            // 
            this.lblLineColor.AutoSize = true;
            this.lblLineColor.Location = new System.Drawing.Point(6, 51);
            this.lblLineColor.Name = "lblLineColor";
            this.lblLineColor.Size = new System.Drawing.Size(57, 13);
            this.lblLineColor.TabIndex = 0;
            this.lblLineColor.Text = "Line Color:";
            // 
            // ObjectAppearanceCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpMeasuredObjects);
            this.Name = "ObjectAppearanceCtrl";
            this.Size = new System.Drawing.Size(464, 338);
            this.Load += new System.EventHandler(this.ObjectAppearanceCtrl_Load);
            this.grpMeasuredObjects.ResumeLayout(false);
            this.grpMeasuredObjects.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grpMeasuredObjects;
        private FontDialog.ColorComboBox cboLineColor;
        private FontDialog.ColorComboBox cboEdgeColor;
        private FontDialog.LineWidthComboBox cboLineWidth;
        private System.Windows.Forms.Label lblLineWidth;
        private System.Windows.Forms.Label lblEdgeColor;
        private System.Windows.Forms.Label lblLineColor;
    }
}
