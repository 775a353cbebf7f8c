/*
 * A form filled by a docked property grid that edits the given measurement objects together.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace PluginMeasurement
{
    /// <summary>
    /// Shows the properties of the given measurement objects in a property grid.
    /// </summary>
    public class ObjectPropertiesDialog : Form
    {
        private PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };
        private List<BaseMeasurementObject> _selectedObjects;

        public ObjectPropertiesDialog(List<BaseMeasurementObject> objects)
        {
            Controls.Add(grid);
            SelectedObjects = objects;
        }

        public List<BaseMeasurementObject> SelectedObjects
        {
            get { return _selectedObjects; }
            // The grid gets an array copy of the list, so objects added to the list later show
            // only after SelectedObjects is set again; with several objects the grid shows the
            // properties they share.
            set { _selectedObjects = value; grid.SelectedObjects = value.ToArray(); }
        }
    }
}
