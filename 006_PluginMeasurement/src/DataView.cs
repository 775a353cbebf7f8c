/*
 * Shows one grid row for each measurand property of each measurement object and keeps the rows
 * live through small view models. UpdateData rebuilds the shared binding source from
 * Measurement.Objects, and each view model listens to its object so that name and value cells
 * refresh on change. Selection runs both ways: a grid selection sets SelectedObjectID from the
 * row's ID and raises SelectedObjectChanged, while UpdateSelection selects the row of the first
 * object in Measurement.SelectedObjects. The Delete key and the context menu only raise
 * SelectedObjectRemoved and SaveObjects, so subscribers do the actual removal and saving. Escape
 * closes the form.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using System.Reflection;

using UnitsNet.Units;


namespace PluginMeasurement
{
    public partial class DataView : Form
    {

        //
        // basic idea for the implementation was taken from here:
        //
        // https://stackoverflow.com/questions/26247044/datagridview-updating-values-with-inotifypropertychanged
        //
        private class MeasurementObjViewModel: INotifyPropertyChanged
        {
            /// <summary>
            /// The object's own property that supplies Value; _obj is compared by reference in
            /// UpdateSelection to find this row.
            /// </summary>
            private PropertyInfo _pi;
            public object _obj;

            /// <summary>
            /// One view model per object and measurand property pair; unit is the display text
            /// shown in the Units column.
            /// </summary>
            public MeasurementObjViewModel(BaseMeasurementObject obj, PropertyInfo p, string unit)
            {
                _pi = p;
                _obj = obj;

                // add event listener to this measurement object
                //
                obj.PropertyChanged += (s, e) => 
                {
                    // Any change on the object re-reads both name and value, whichever property
                    // changed, and notifies so the bound cells repaint.
                    ObjectType = obj.Name;
                    OnPropertyChanged("ObjectType");

                    // Convert.ToString gives an empty string for a null value.
                    Value = Convert.ToString(_pi.GetValue(_obj));
                    OnPropertyChanged("Value");
                };

                ObjectType = obj.Name;
                Measurand  = p.Name;
                // Kept as text; OnSelectedObjectChanged parses it back with Convert.ToInt32.
                ID         = obj.ID.ToString();
                Value      = Convert.ToString(p.GetValue(obj));
                Units      = unit;
            }


            public string ObjectType { get; set; }
            public string Measurand { get; set; }
            public string ID { get; set; }
            public string Value { get; set; }
            public string Units { get; set; }


            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(PropertyChangedEventArgs e)
            {
                // The handler is copied to a local so the null check and the call see the same
                // delegate.
                var handler = PropertyChanged;
                if (null != handler)
                {
                    handler(this, e);
                }
            }
            protected void OnPropertyChanged(string propertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }



        /// <summary>
        /// Walks the rows with a counter equal to the row index and selects the first row whose
        /// object is, by reference, the first selected object. With MultiSelect off, this replaces
        /// any earlier selection. An empty selection list or an unbound row throws, and the empty
        /// catch leaves the grid as it was.
        /// </summary>
        public void UpdateSelection()
        {
            try
            {
                int a = 0;
                foreach (var r in this.dataGridView1.Rows)
                {
                    DataGridViewRow row = (r as DataGridViewRow);
                    MeasurementObjViewModel vm = row.DataBoundItem as MeasurementObjViewModel;

                    if (vm._obj == Measurement.SelectedObjects.First())
                    {
                        this.dataGridView1.Rows[a].Selected = true;
                        break;
                    }

                    a += 1;
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// -1 when no row is selected or the selected row is not bound to a view model.
        /// </summary>
        public int SelectedObjectID { get; private set; }

        /// <summary>
        /// Event is raised when a new object is selected in the datagridview
        /// </summary>
        public event EventHandler SelectedObjectChanged;
        /// <summary>
        /// Event is raised when an object selection should be removed.
        /// </summary>
        public event EventHandler SelectedObjectRemoved;

        public event EventHandler SaveObjects;

        /// <summary>
        /// Filled by UpdateData and set as the grid's data source there.
        /// </summary>
        BindingSource bindingSource1 = new BindingSource();

        public DataView()
        {
            InitializeComponent();

            // apply localization
            Util.LocalizationManager.Resource = Localization.ResourceManager;
            Util.LocalizationManager.UpdateControl(this);

            columnObjType.HeaderText = Localization.DataView_ObjectType;
            columnMeasurand.HeaderText = Localization.DataView_Measurand;
            columnID.HeaderText = Localization.DataView_ID;
            columnValue.HeaderText = Localization.DataView_Value;
            columnUnits.HeaderText = Localization.DataView_Units;

            // Users cannot edit cells; only code changes them.
            dataGridView1.EditMode = DataGridViewEditMode.EditProgrammatically;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.MultiSelect = false;

            // Also fires when UpdateSelection selects a row in code; the row's object is then
            // already selected, which listeners can tell.
            dataGridView1.SelectionChanged += (s, e) => { OnSelectedObjectChanged(); };
            // Only raises the event; subscribers decide what gets removed.
            dataGridView1.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Delete)
                {
                    if (SelectedObjectRemoved != null)
                        SelectedObjectRemoved(this, System.EventArgs.Empty);
                }
            };
        }

        private void DataView_Load(object sender, EventArgs e)
        {
            // Applies the current selection when the form first loads; if no rows are bound yet,
            // nothing is selected.
            UpdateSelection();
        }

        /// <summary>
        /// Escape closes the form; returning true marks the key as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }


        public DataGridView DataGrid
        {
            get 
            {
                return dataGridView1; 
            }
        }

        protected void OnSelectedObjectChanged()
        {
            // Reset first, so a missing row or a failed parse leaves -1; the event is still raised
            // afterwards.
            SelectedObjectID = -1;

            try
            {
                DataGridViewSelectedRowCollection ss = dataGridView1.SelectedRows;
                if (ss.Count > 0)
                {
                    // With MultiSelect off there is at most one selected row.
                    var fr = ss.OfType<DataGridViewRow>().First();
                
                    Console.WriteLine(fr.ToString() + " // " + fr.Selected.ToString());

                    var p = fr.DataBoundItem as MeasurementObjViewModel;

                    if (p != null)
                    {
                        this.SelectedObjectID = Convert.ToInt32(p.ID);
                    }
                }
            }
            catch {}

            if (SelectedObjectChanged != null)
                SelectedObjectChanged(this, System.EventArgs.Empty);
        }




        /// <summary>
        /// Clears and rebuilds every row. For each object and each measurand interface it
        /// implements, every property declared on that interface that the object's type also has
        /// becomes a row. GetProperties on an interface does not return properties of its base
        /// interfaces. Angle measurands get "°" and are checked first; area values get the unit
        /// plus "²", so a unit shown as "mm" becomes "mm²".
        /// </summary>
        public void UpdateData()
        {
            var displayMeasurands = BaseMeasurementObject.MeasurandTypes;
            string display_unit = Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();

            this.bindingSource1.Clear();

            foreach (var obj in Measurement.Objects)
            {
                var t = obj.GetType();

                foreach (var m in obj.ImplementedMeasurandTypes)
                {
                    var prop = m.GetProperties();

                    foreach (var mp in prop)
                    {
                        // The object's own PropertyInfo, matched by name, is kept so that GetValue
                        // runs against the concrete object.
                        var pi = obj.GetType().GetProperties().FirstOrDefault(pp => pp.Name == mp.Name);

                        if (pi != null)
                        {
                            if (typeof(IAngleMeasurand).IsAssignableFrom(m))
                            {
                                this.bindingSource1.Add(new MeasurementObjViewModel(obj, pi, "°"));
                            } 
                            else
                            {
                                this.bindingSource1.Add(new MeasurementObjViewModel(obj, pi, display_unit + (typeof(IAreaValue).IsAssignableFrom(m) ? "²" : string.Empty)));
                            }
                        }
                        
                    }
                    
                }
            }


            // Turned off before binding, so that only the five designer columns appear.
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.DataSource = bindingSource1;
        }

        private void dataGridView1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Saving is offered only when the grid has rows.
                this.saveToCSVToolStripMenuItem.Enabled = this.dataGridView1.RowCount > 0;
                this.contextMenuStrip1.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Only raises SaveObjects; writing the file is left to subscribers.
        /// </summary>
        private void saveToCSVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.SaveObjects != null)
                this.SaveObjects(this, System.EventArgs.Empty);
        }
    }
}
