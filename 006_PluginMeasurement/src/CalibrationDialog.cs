/*
 * Asks the user for a reference length and a unit. The constructor fills the length box and
 * preselects the configured unit. The text box handler enables OK only for a positive number. The
 * caller reads DeninedLength and Unit after the dialog closes with OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Rendering;

using UnitsNet;
using UnitsNet.Units;

using Util;

namespace PluginMeasurement
{
	public partial class CalibrationDialog : Form
	{
		public CalibrationDialog(float length)
		{
			InitializeComponent();

			LocalizationManager.Resource = Localization.ResourceManager;
			LocalizationManager.UpdateControl(this);

			cboUnit.DataSource = Enum.GetValues(typeof(LengthUnit));
			// Keeps the unit label beside the length box in step with the chosen unit.
			cboUnit.SelectedIndexChanged += (s,e) => {
				lblUnit.Text = ((LengthUnit)cboUnit.SelectedItem).ToFriendlyString();
			};
			cboUnit.SelectedIndex = cboUnit.Items.OfType<LengthUnit>().ToList().FindIndex(i => i.ToFriendlyString() == Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString());
			// Set directly because assigning SelectedIndex raises no change event when the index
			// is already the one that data binding selected.
			lblUnit.Text = ((LengthUnit)cboUnit.SelectedItem).ToFriendlyString();
			txtLength.Text = length.ToString();
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		public float DeninedLength
		{
			get 
			{
				return Convert.ToSingle(txtLength.Text);
			}
		}

		public LengthUnit Unit
		{
			get
			{
				return (LengthUnit)cboUnit.SelectedItem;
			}
		}

		private void txtLength_TextChanged(object sender, EventArgs e)
		{
			try
			{
				if (float.Parse(txtLength.Text) <= 0)
					throw new Exception();

				txtLength.BackColor = Color.White;
				cmdOK.Enabled = true;
			}
			catch
			{
				txtLength.BackColor = Color.Red;
				cmdOK.Enabled = false;
			}
		}
	}
}
