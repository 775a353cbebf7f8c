namespace PluginMeasurement
{
	partial class CalibrationDialog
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblLength = new System.Windows.Forms.Label();
			this.lblUnitTxt = new System.Windows.Forms.Label();
			this.txtLength = new System.Windows.Forms.MaskedTextBox();
			this.lblUnit = new System.Windows.Forms.Label();
			this.cboUnit = new System.Windows.Forms.ComboBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblLength
			// 
			this.lblLength.Location = new System.Drawing.Point(5, 19);
			this.lblLength.Name = "lblLength";
			this.lblLength.Size = new System.Drawing.Size(64, 13);
			this.lblLength.TabIndex = 0;
			this.lblLength.Text = "Length:";
			this.lblLength.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblUnitTxt
			// 
			this.lblUnitTxt.Location = new System.Drawing.Point(12, 51);
			this.lblUnitTxt.Name = "lblUnitTxt";
			this.lblUnitTxt.Size = new System.Drawing.Size(57, 13);
			this.lblUnitTxt.TabIndex = 1;
			this.lblUnitTxt.Text = "Unit:";
			this.lblUnitTxt.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtLength
			// 
			this.txtLength.Location = new System.Drawing.Point(75, 16);
			this.txtLength.Name = "txtLength";
			this.txtLength.Size = new System.Drawing.Size(161, 20);
			this.txtLength.TabIndex = 2;
			this.txtLength.TextChanged += new System.EventHandler(this.txtLength_TextChanged);
			// 
			// lblUnit
			// 
			this.lblUnit.AutoSize = true;
			this.lblUnit.Location = new System.Drawing.Point(242, 19);
			this.lblUnit.Name = "lblUnit";
			this.lblUnit.Size = new System.Drawing.Size(23, 13);
			this.lblUnit.TabIndex = 3;
			this.lblUnit.Text = "mm";
			// 
			// cboUnit
			// 
			this.cboUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboUnit.FormattingEnabled = true;
			this.cboUnit.Location = new System.Drawing.Point(75, 48);
			this.cboUnit.Name = "cboUnit";
			this.cboUnit.Size = new System.Drawing.Size(161, 21);
			this.cboUnit.TabIndex = 4;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(109, 97);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 5;
			this.cmdOK.Text = "OK";
			this.cmdOK.UseVisualStyleBackColor = true;
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(190, 97);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 6;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// CalibrationDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(277, 132);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cboUnit);
			this.Controls.Add(this.lblUnit);
			this.Controls.Add(this.txtLength);
			this.Controls.Add(this.lblUnitTxt);
			this.Controls.Add(this.lblLength);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CalibrationDialog";
			this.Text = "Calibration";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lblLength;
		private System.Windows.Forms.Label lblUnitTxt;
		private System.Windows.Forms.MaskedTextBox txtLength;
		private System.Windows.Forms.Label lblUnit;
		private System.Windows.Forms.ComboBox cboUnit;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
	}
}
