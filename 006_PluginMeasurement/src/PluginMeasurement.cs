/*
 * Connects the shared Measurement engine to a live image view. It builds the ribbon, turns
 * live-view mouse and key events into measurement objects, and draws the tool preview, magnifier
 * and scale bar over each rendered frame. Clicks collect data-space drop points in _dropPoints,
 * and the selected ITool turns them into an object. Drags in Select mode move either the whole
 * selection or a single point, and the change is pushed to the undo stack on mouse-up.
 * Calibration, unit, zoom and configuration choices all end in the selected configuration's Unit
 * and DotsPerUnit, after which every object is told its value changed. Object positions are stored
 * relative to DataSize before the device's format changes and restored afterwards, and view
 * rotations and flips are replayed on the objects.
 */
using Configuration;
using GraphicsGui;
using ImageSource;
using PluginInterface;
using Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BRARERIX.Image;
using UnitsNet;
using UnitsNet.Units;
using Util;

namespace PluginMeasurement
{
	public class PluginMeasurement : Plugin, IViewTransform, PluginInterface.IMeasurementController
	{
		#region Menu
		/// <summary>
		/// Ribbon tab and group names. The fields are static, so values written by
		/// InitializeComponent or by the ConfigTab and MeasurementTab setters are shared by every
		/// instance of the plugin.
		/// </summary>
		static class MENU
		{
			public static string TabConfig = "Configuration";
			public static string Tab = "Measurement";
			public static string TAB_HARDNESS = "Hardness Measurement";
			public static string GroupConfig = "ribbonBarMicroscopyConfig";
			public static string GroupSettings = "ribbonBarMicroscopySettings";
			public static string GroupTools = "Tools";
			public static string GroupView = "View";
			public static string GroupEdit = "Edit";
		}
		#endregion

		#region members

		/// <summary>
		/// Equals 180/π, the degrees in one radian.
		/// </summary>
		private const float RAD_TO_DEG = 57.29578f;
		private DataView _dataView;

		private IMenuContainer toolsContainer;
		private IMenuContainer filerContainer;
		private IMenuContainer settingsContainer;
		private IMenuContainer viewContainer;

		private IMenuContainer editContainer;
		private IMenuContainer configContainer;

		/// <summary>
		/// Mirrors the Control key on every live-view key down and key up, so it turns off as soon
		/// as Control is released.
		/// </summary>
		private volatile bool _multiSelectEnabled = false;
		private volatile bool _deviceInitializated = false;

		/// <summary>
		/// The view rotation and flips last applied to the objects; LiveView_TransformChanged
		/// compares the new view state with these to see what changed.
		/// </summary>
		private volatile int _viewAngle;
		private volatile bool _hFlip;
		private volatile bool _vFlip;

		private MyLabel _scalingLabel;
		private MyLabel _calibrationInfotext;
		private MyPanel _infoPanel;

		private bool _mouseIsDown;
		/// <summary>
		/// Window point of the last mouse-down. During a drag in Select mode UpdateObject moves it
		/// to the current position, so each move adds only the step since the previous event.
		/// </summary>
		private System.Drawing.Point _mouseDownPoint;
		/// <summary>
		/// Points collected by the current tool, in data (image) coordinates and rounded to whole
		/// pixels. The list is cleared when an object is created and whenever the tool changes.
		/// </summary>
		private List<System.Drawing.Point> _dropPoints = new List<System.Drawing.Point>();
		private ToolType _selectedToolType = ToolType.Select;
		private System.Drawing.Point _mousePosition = System.Drawing.Point.Empty;

		/// <summary>
		/// False while the cursor is outside the image's window rectangle; clicks are then ignored
		/// and drawing tools show the No cursor.
		/// </summary>
		private volatile bool _mousePositionValid = true;
		private volatile bool _objectsUpdated;
		private volatile bool _annotationsVisible = true;
		private volatile bool _showOverlay = true;

		/// <summary>
		/// The object under the cursor while no drag is running, used by the eraser and for cursor
		/// feedback.
		/// </summary>
		private BaseMeasurementObject _mouseOverObj;
		/// <summary>
		/// The object hit at mouse-down (pickObject with true); null means the press started on
		/// empty space, which begins a selection rectangle instead of a move.
		/// </summary>
		private BaseMeasurementObject _mouseDownObj;
		/// <summary>
		/// Result of pickObject with false at mouse-down. When it is not null, a drag moves only
		/// that object through Update instead of moving the whole selection.
		/// </summary>
		private BaseMeasurementObject _mousePickObj;
		private volatile bool _scalingVisible;
		private volatile bool _overlayEnabled = true;
		private volatile bool _calibrationIsRunning;

		/// <summary>
		/// Ends of the last accepted calibration line, stored as fractions of DataSize so the line
		/// can be placed again at the same relative spot after a resolution change.
		/// </summary>
		private System.Drawing.PointF _calibPoint0;
		private System.Drawing.PointF _calibPoint1;
		private bool _calibDefaultsInitalizated;
		/// <summary>
		/// Real length entered in the last accepted calibration; it also pre-fills the next
		/// calibration dialog.
		/// </summary>
		private float _lastCalibLength = 100.0f;

		/// <summary>
		/// Rubber-band rectangle in window coordinates. It can have a negative width or height
		/// until FixSelectionRectangle normalizes it.
		/// </summary>
		private System.Drawing.Rectangle SelectionRect = System.Drawing.Rectangle.Empty;
		private volatile bool SelectionRectEnabled;

		/// <summary>
		/// Mirrors the Shift key. While it is held, the magnifier is drawn and clicks drop points
		/// on the nearest detected edge.
		/// </summary>
		private volatile bool _snapToEdgeEnabled;
		/// <summary>
		/// Guards the snap state below, because it is written in UpdateSnapToEdge and read when the
		/// magnifier is drawn.
		/// </summary>
		private object _snapToEdgeLock = new object();
		private BRARERIX.Image.ImageDescriptor _DestCache;
		private System.Drawing.Point _snapToEdgeOffset;
		/// <summary>
		/// Snap point relative to _snapToEdgeOffset, or (-1,-1) when no edge was found.
		/// </summary>
		private System.Drawing.PointF _snapToEdgePoint;
		private List<Line> _snapToEdgeLines;

		/// <summary>
		/// Temporary object that exists only while the calibration dialog is open; its length in
		/// data pixels sets DotsPerUnit.
		/// </summary>
		private CalibObject _calibrationObject;
		private CalibrationDialog _calibDialog;

		private Object _lockObjects = new object();

		private ObjectPropertiesDialog _objPropertiesDlg;

		/// <summary>
		/// Set just before the data view changes the selection itself, so that
		/// Measurement_SelectedObjectsChanged does not push the same selection back into the grid.
		/// </summary>
		private bool skipByDataDialog = false;
		/// <summary>
		/// Set by the SelectedConfiguration setter while it moves the combo box in code, so that
		/// the combo's handler does not look up and apply the configuration a second time.
		/// </summary>
		private bool skip_ConfigSelectedIndexChanged = false;

		private bool _CustomConfigurationTabEnabled;
		private bool _CustomMeasureTabTabEnabled;

		/// <summary>
		/// The undo and redo buttons exist only if this is true when InitializeComponent runs, and
		/// every access to them checks the same flag.
		/// </summary>
		private volatile bool _InitUndoRedoButtons = true;

		#region ribbon items

		private IMenuButton _cmdUndo;
		private IMenuButton _cmdRedo;

		private IMenuButton _cmdSelect;
		private IMenuButton _cmdCalibration;
		private IMenuButton _cmdLine;
		private IMenuButton _cmdMultiline;
		private IMenuButton _cmdPolygon;
		private IMenuButton _cmdRectangle;
		private IMenuButton _cmdLinePointDistance;
		private IMenuButton _cmdCircle;
		private IMenuButton _cmd3PointCircle;
		private IMenuButton _cmdAngle;
		private IMenuButton _cmdArc;
		private IMenuButton _cmdArrow;
		private IMenuButton _cmdAnnotation;
		private IMenuButton _cmdEraser;
		private IMenuButton _cmdHardness;

		private IMenuButton _cmdLoadObjects;
		private IMenuButton _cmdSaveObjects;
		private IMenuButton _cmdClearObjects;

		private IMenuButton _cmdConfigurations;
		private IMenuButton _cmdAppearance;

		private IMenuButton _cmdShowDialog;
		private IMenuButton _cmdExportCSV;

		private IMenuComboBox _cboConfigurations;
		private IMenuComboBox _cboZoom;
		private IMenuComboBox _cboMeasurementUnit;

		private IMenuCheckBox _chkScale;
		private IMenuCheckBox _chkOverlay;
		private IMenuCheckBox _chkText;
		#endregion
		#endregion

		#region Config
		static string CONFIG_FILE = string.Empty;
		static string APPEARANCE_FILE = string.Empty;

		/// <summary>
		/// Moves a file of the given name from the program folder into the common application-data
		/// folder, but only when the application-data copy does not exist and the program-folder
		/// copy does.
		/// </summary>
		void RestoreFromAppdata(string filename)
		{
			string appdatafilename = Path.Combine(Context.CommonApplicationData, filename);
			if (!File.Exists(appdatafilename))
			{
				string oldFilename = Path.Combine(Context.ProgramPath, filename);
				if (File.Exists(oldFilename)) {
					File.Move(oldFilename, appdatafilename);
				}
			}
		}

		/// <summary>
		/// Resolved once and cached in a static field. The first read also moves a copy left in the
		/// program folder into application data before the path is used.
		/// </summary>
		public string ConfigFileName
		{
			get
			{

				if (String.IsNullOrEmpty(CONFIG_FILE))
				{
					CONFIG_FILE = Path.Combine(Context.CommonApplicationData, "measurement.xml");
					RestoreFromAppdata("measurement.xml");
				}
				return CONFIG_FILE;
			}
		}

		public string AppearanceFilename
		{
			get
			{
				if (String.IsNullOrEmpty(APPEARANCE_FILE))
				{
					APPEARANCE_FILE = Path.Combine(Context.CommonApplicationData, "measurement_annotations.xml");
					RestoreFromAppdata("measurement_annotations.xml");
				}
				return APPEARANCE_FILE;
			}
		}
		#endregion

		#region ctor
		/// <summary>
		/// The engine is initialised before the configuration and appearance files are loaded into
		/// it. Its undo-stack and selection events are then forwarded to this plugin for the
		/// lifetime of the object.
		/// </summary>
		public PluginMeasurement(IPluginContext ctx) : base(ctx)
		{
			Measurement.Init(this, 300f);
			Measurement.LoadConfiguration(ConfigFileName);
			Measurement.LoadAppearanceSettings(AppearanceFilename);
			Measurement.UndoRedoStackChanged += Measurement_UndoRedoStackChanged;
			Measurement.SelectedObjectsChanged += Measurement_SelectedObjectsChanged;
		}

		/// <summary>
		/// Reuses the properties window while it is open and creates a new one only when none
		/// exists or the last one was closed.
		/// </summary>
		private void _cmdObjProperties_Click(object sender, EventArgs e)
		{
			if (_objPropertiesDlg == null || !_objPropertiesDlg.Created)
			{
				_objPropertiesDlg = new ObjectPropertiesDialog(Measurement.SelectedObjects);
				_objPropertiesDlg.Show(Context.MainForm);
			}
			_objPropertiesDlg.Focus();
		}

		/// <summary>
		/// Keeps the properties window and the data grid in step with the engine's selection. When
		/// the change came from the grid itself, the grid update is skipped once and the flag is
		/// reset.
		/// </summary>
		private void Measurement_SelectedObjectsChanged(object sender, EventArgs e)
		{
			if (_objPropertiesDlg != null && _objPropertiesDlg.Created)
			{
				_objPropertiesDlg.SelectedObjects = Measurement.SelectedObjects;
				_objPropertiesDlg.Update();
			}
			if (!skipByDataDialog)
			{
				if((_dataView!=null) && _dataView.Visible)
				    _dataView.UpdateSelection();
			}
			skipByDataDialog = false;
		}

		#endregion

		#region Plugin Interface
		/// <summary>
		/// The ribbon is built before the overlay labels, and the live-view events are hooked after
		/// both. The current angle and flips are recorded so the first TransformChanged compares
		/// against real values. The ribbon tab stays disabled until Context_DeviceChanged sees a
		/// valid device.
		/// </summary>
		public override void OnLoad()
		{
			InitializeComponent();
			InitializeOverlay();

			Context.LiveViewRenderOverlay += LiveView_RenderOverlay;
			Context.LiveViewTransformChanged += LiveView_TransformChanged;
			Context.LiveViewKeyDown += LiveView_KeyDown;
			Context.DeviceChanged += Context_DeviceChanged;
			Context.DeviceChange += Context_DeviceChange;
			// LiveViewKeyDown gets a second handler here. LiveView_KeyDown handles Delete and
			// Backspace, while this one tracks Control and Shift and handles Ctrl+Z and Ctrl+Y.
			Context.LiveViewKeyDown += Context_LiveViewKeyDown;
			Context.LiveViewKeyUp += Context_LiveViewKeyUp;


			LiveViewMouseMove += LiveView_MouseMove;
			LiveViewMouseDown += LiveView_MouseDown;
			LiveViewMouseUp += LiveView_MouseUp;
			LiveViewMouseClick += LiveView_MouseClick;

			_viewAngle = (int)Context.LiveViewAngle;
			_hFlip = Context.LiveViewHFlip;
			_vFlip = Context.LiveViewVFlip;

			UpdateConfigurationComboBox();
			UpdateZoomComboBox();

			RibbonUiEnabled = false;
		}

		/// <summary>
		/// Converts a vector to a heading in [0, 360). Atan2 gives (-180, 180]; adding 450 makes
		/// the value positive and turns it by 90, and the modulo wraps it. For example, dx=1, dy=0
		/// gives 0+450=450, which becomes 90; dx=0, dy=-1 gives -90+450=360, which becomes 0.
		/// </summary>
		float getAngle(float dy, float dx)
		{
			return ((float)Math.Atan2(dy, dx) * RAD_TO_DEG + 450f) % 360f;
		}

		/// <summary>
		/// Forwards the engine's undo-stack event to IMeasurementController listeners, then sets
		/// the ribbon buttons from the engine's UndoEnabled and RedoEnabled.
		/// </summary>
		private void Measurement_UndoRedoStackChanged(object sender, EventArgs e)
		{
			if (UndoRedoStackChanged != null)
			{
				UndoRedoStackChanged(sender, e);
			}

			if (InitUndoRedoButtons)
			{
				_cmdUndo.Enabled = Measurement.UndoEnabled;
				_cmdRedo.Enabled = Measurement.RedoEnabled;
			}
		}
		private bool RibbonUiEnabled
		{
			set
			{
				this.Context.SetMenuEnabled(MENU.Tab, value);
			}
		}

		/// <summary>
		/// Runs after the device finishes a relative-overlay property change, or after a new valid
		/// device arrives. It maps the stored relative positions onto the new DataSize and turns
		/// overlay drawing back on.
		/// </summary>
		private void OnRestoreFromRelativeLocation()
		{
			Measurement.RestoreFromRelativeLocation(DataSize);
			// Lengths in pixels change with the frame size, so labels and table are refreshed.
			UpdateObjectValues();
			_overlayEnabled = true;

		}

		/// <summary>
		/// Runs before such a change. Annotations are hidden and overlay drawing is stopped, so
		/// nothing is drawn with stale coordinates, and positions are saved relative to the current
		/// DataSize.
		/// </summary>
		private void OnStoreRelavicePositions()
		{
			foreach (BaseMeasurementObject obj in Measurement.Objects)
			{
				obj.Annotation.Visible = false;

			}
			_overlayEnabled = false;

			Measurement.StoreRelativeLocation(DataSize);
		}

		public override bool HasOverlay
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Draws the objects into a bitmap only while the Overlay check box is on; annotations and
		/// the scale follow their own check boxes.
		/// </summary>
		public override void RenderOverlay(Bitmap image)
		{
			if (_showOverlay)
			{
				Measurement.RenderOverlayToBitmap(image, new Rectangle(0, 0, 1, 1), _annotationsVisible, _scalingVisible);
			}

		}

		/// <summary>
		/// Configuration and appearance are saved before the objects are cleared. A failure is only
		/// logged, so the data view is still disposed.
		/// </summary>
		public override void OnClose()
		{
			try
			{
				Measurement.SaveConfiguration(this.ConfigFileName);
				Measurement.SaveAppearanceSettings(this.AppearanceFilename);
				Measurement.ClearAll();
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
			}
			if ((_dataView != null) && _dataView.Created)
			{
				_dataView.Dispose();
			}
		}

		public override void SetLanguage(string lang)
		{
			LocalizationManager.Resource = Localization.ResourceManager;
			LocalizationManager.UpdateFields(this.GetType().Name, this);
		}

		private List<IMenuButton> _toolButtons = new List<IMenuButton>();
		#endregion

		#region public Properties
		/// <summary>
		/// The setter acts only on a real change. It checks the one tool button whose Tag equals
		/// the new tool and unchecks the rest, drops any half-drawn points, and raises
		/// SelectedToolTypeChanged.
		/// </summary>
		public ToolType SelectedToolType
		{
			get
			{
				return _selectedToolType;
			}
			set
			{
				if (_selectedToolType != value)
				{

					_selectedToolType = value;
					if (_toolButtons != null)
					{
						var button = _toolButtons.OfType<IMenuButton>().FirstOrDefault(i => i.Tag != null && (ToolType)i.Tag == value);
						if (button != null)
						{
							foreach (var b in _toolButtons)
							{
								b.Checked = b == button;
							}
						}
					}

					// ShowCalibrationDialog sets the tool back to Select at once, so Calibration
					// is never the resting tool. The dialog's own close handler turns the ribbon
					// back on.
					if (value == ToolType.Calibration)
					{
						RibbonUiEnabled = false;
						ShowCalibrationDialog();
					}

					if (_dropPoints != null && _dropPoints.Count > 0)
					{
						_dropPoints.Clear();
					}


					if (SelectedToolTypeChanged != null)
						SelectedToolTypeChanged(this, EventArgs.Empty);
				}
			}
		}
		
		[ExternalValue]
		public float CurrentDPI { 
			// Converts the calibrated pixels per unit into pixels per inch. For example, 10 per
			// millimetre with 1 mm = 0.03937 in gives about 254. Returns 0 when nothing is
			// calibrated.
			get {
				if (Measurement.Config.SelectedConfiguration != null && Measurement.Config.SelectedConfiguration.DotsPerUnit > 0)
				{
					if (Measurement.Config.SelectedConfiguration.Unit != LengthUnit.Inch)
					{
						return Measurement.Config.SelectedConfiguration.DotsPerUnit / (float)Length.From(1, Measurement.Config.SelectedConfiguration.Unit).As(LengthUnit.Inch);
					}
					else
					{
						return Measurement.Config.SelectedConfiguration.DotsPerUnit;
					}
				}
				return 0; 
			} }

		[ExternalValue]
		public string CurrentUnit
		{
			get
			{
				// Falls back to "Inch" when there is no selected configuration or it is not
				// calibrated (DotsPerUnit ≤ 0).
				if (Measurement.Config.SelectedConfiguration != null && Measurement.Config.SelectedConfiguration.DotsPerUnit > 0)
				{
					return Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
				}
				else
				{
					return "Inch";
				}
			}
		}

		[ExternalValue]
		public float CurrentDotsPerUnit
		{
			get
			{
				// Returns 0 for "not calibrated" instead of a negative or stale value.
				if (Measurement.Config.SelectedConfiguration != null && Measurement.Config.SelectedConfiguration.DotsPerUnit > 0)
				{
					return Measurement.Config.SelectedConfiguration.DotsPerUnit;
				}
				else
				{
					return 0;
				}
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// After the device applies OVERLAY_RELEASE_RELATIVE, objects are put back at their
		/// relative positions; Device_PropertyChange saved them beforehand.
		/// </summary>
		private void Device_PropertyChanged(object sender, ImageSource.PropertyUpdateEventArgs e)
		{
			var args = e as ImageSource.PropertyUpdateEventArgs;
			switch (args.PropertyID)
			{
				case ImageSource.PropertyID.OVERLAY_RELEASE_RELATIVE:
					OnRestoreFromRelativeLocation();
					break;
			}

		}

		/// <summary>
		/// Fires before the property changes, so positions are saved against the old DataSize.
		/// </summary>
		private void Device_PropertyChange(object sender, ImageSource.PropertyUpdateEventArgs e)
		{
			var args = e as ImageSource.PropertyUpdateEventArgs;
			switch (args.PropertyID)
			{
				case ImageSource.PropertyID.OVERLAY_RELEASE_RELATIVE:
					OnStoreRelavicePositions();
					break;
			} 
		}

		/// <summary>
		/// Saves relative positions before the device changes, but only if the old device is valid
		/// and has a size to measure against.
		/// </summary>
		private void Context_DeviceChange(object sender, EventArgs e)
		{
			if (Context.Device != null && Context.Device.DeviceValid)
			{
				OnStoreRelavicePositions();
			}
		}

		private void Context_LiveViewKeyUp(object sender, KeyEventArgs e)
		{
			_multiSelectEnabled = e.Control;
			_snapToEdgeEnabled = e.Shift;
		}

		/// <summary>
		/// Modifier state is taken from every key event, so Ctrl and Shift work whatever key is
		/// pressed with them.
		/// </summary>
		private void Context_LiveViewKeyDown(object sender, KeyEventArgs e)
		{
			_multiSelectEnabled = e.Control;
			_snapToEdgeEnabled = e.Shift;

			if (_multiSelectEnabled)
			{
				// KeyCode 90 is Z and 89 is Y, so with Control held these act as Ctrl+Z and
				// Ctrl+Y.
				if ((int)e.KeyCode == 90)
				{
					Undo();
					return;
				}
				else if ((int)e.KeyCode == 89)
				{
					Redo();
					return;
				}
			}
		}

		/// <summary>
		/// A valid device enables the ribbon and subscribes to its overlay property events, start
		/// and loss, then restores saved object positions. Losing the device disables the ribbon
		/// and deletes all objects.
		/// </summary>
		private void Context_DeviceChanged(object sender, EventArgs e)
		{
			if ((Context.Device != null) && Context.Device.DeviceValid)
			{
				_deviceInitializated = true;
				this.RibbonUiEnabled = true;

				Context.Device.PropertyBeforeChange += Device_PropertyChange;
				Context.Device.PropertyChanged += Device_PropertyChanged;
				Context.Device.LiveStarted += (s, ee) =>
				{
					this.RibbonUiEnabled = true;
				};
				Context.Device.DeviceLost += (s, ee) =>
				{
					this.RibbonUiEnabled = false;
					_deviceInitializated = false;
					Measurement.ClearAll();
				};
				OnRestoreFromRelativeLocation();
			}
			else
			{
				this.RibbonUiEnabled = false;
			}
		}

		private void _cmdRedo_Click(object sender, EventArgs e)
		{
			Redo();
		}


		private void _cmdUndo_Click(object sender, EventArgs e)
		{
			Undo();
		}

		private void _cmdAppearance_Click(object sender, EventArgs e)
		{
			ShowAppearanceDialog();
		}

		private void _cmdConfigurations_Click(object sender, EventArgs e)
		{
			ShowConfigurationsDialog();
		}

		private void _cmdClearObjects_Click(object sender, EventArgs e)
		{
			ClearAllObjects();
		}

		private void _chkOverlay_CheckedChanged(object sender, EventArgs e)
		{
			_showOverlay = _chkOverlay.Checked;
		}

		private void _cboMeasurementUnito_SelectedIndexChanged(object sender, EventArgs e)
		{
			var unit = (LengthUnit)_cboMeasurementUnit.SelectedItem;
			SetMeasurementUnit(unit);
		}


		/// <summary>
		/// The combo lists the selected configuration's ZoomValues in order, so the index maps
		/// straight onto that list. Values are refreshed because the scale depends on the zoom
		/// factor.
		/// </summary>
		private void _cboZoom_SelectedIndexChanged(object sender, EventArgs e)
		{
			Measurement.Config.SelectedConfiguration.SelectedZoomFactor = Measurement.Config.SelectedConfiguration.ZoomValues[_cboZoom.SelectedIndex];
			UpdateObjectValues();
		}

		/// <summary>
		/// A user choice applies the configuration of the same name, moves the unit combo to its
		/// unit and rebuilds the zoom list. ConfigurationChanged is raised in both cases, and the
		/// skip flag is cleared afterwards.
		/// </summary>
		private void _cboConfigurations_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!skip_ConfigSelectedIndexChanged)
			{
				Measurement.Config.SelectedConfiguration = Measurement.Config.Configurations.FirstOrDefault(config => config.Name == _cboConfigurations.SelectedItem.ToString());
				_cboMeasurementUnit.SelectedIndex = _cboMeasurementUnit.Items.OfType<LengthUnit>().ToList().FindIndex(u => u == Measurement.Config.SelectedConfiguration.Unit);
				UpdateZoomComboBox();
			}
			if (ConfigurationChanged != null)
			{
				ConfigurationChanged(this, EventArgs.Empty);
			}
			skip_ConfigSelectedIndexChanged = false;
		}

		private void chkScale_CheckedChanged(object sender, EventArgs e)
		{
			_scalingVisible = _chkScale.Checked;
		}

		private void _chkText_CheckedChanged(object sender, EventArgs e)
		{
			_annotationsVisible = _chkText.Checked;
		}

		/// <summary>
		/// With no objects, shows a message instead of opening the save dialog.
		/// </summary>
		private void _cmdExportCSV_Click(object sender, EventArgs e)
		{
			if (Measurement.Objects.Count > 0)
			{
				SaveCSV();
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(Localization.PluginMeasurement_ExportFailed);
			}
		}

		private void _cmdLoadObjects_Click(object sender, EventArgs e)
		{
			LoadObjects();
		}

		


		private void _cmdSaveObjects_Click(object sender, EventArgs e)
		{
			SaveObjects();
		}

		private void _cmdShowDialog_Click(object sender, EventArgs e)
		{
			ShowDataViewDialog();
		}
		#endregion

		#region LiveView Events

		private void LiveView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
			{
				DeleteSelectedObject();
			}
		}

		/// <summary>
		/// Does nothing until a device is initialised. The layout is updated first; then the
		/// rotation and each flip are compared with the last values, and only the changes are
		/// replayed on the objects.
		/// </summary>
		private void LiveView_TransformChanged(object sender, EventArgs e)
		{
			if (_deviceInitializated)
			{
				Measurement.UpdateLayout();
				int viewAngle = (int)Context.LiveViewAngle;
				if (this._viewAngle != viewAngle)
				{
					// Adding 360 keeps the difference non-negative before the modulo. A step of
					// +90 rotates the objects right, and any other change rotates them left once.
					// For example, 0→90 gives 90 (right), and 90→0 gives 270 (left). With exactly
					// one flip on, the view is mirrored, so a +90 step turns it left on screen.
					if (((viewAngle - this._viewAngle + 360) % 360 == 90) != (this._hFlip != this._vFlip))
					{
						Measurement.RotateRight();
					}
					else
					{
						Measurement.RotateLeft();
					}
					this._viewAngle = viewAngle;
				}

				// Each flip flag that changed mirrors the objects once, and the stored flag is
				// updated so the same flip is not applied twice.
				bool hFlip = Context.LiveViewHFlip;
				if (this._hFlip != hFlip)
				{
					Measurement.FlipHorizontal();
					this._hFlip = hFlip;
				}
				bool vFlip = Context.LiveViewVFlip;
				if (this._vFlip != vFlip)
				{
					Measurement.FlipVertical();
					this._vFlip = vFlip;
				}
			}
		}

		private void LiveView_MouseDown(object sender, MouseEventArgs e)
		{
			// workaround since we get the mousedown event multiple times
			if (!_mouseIsDown)
			{
				_mouseIsDown = true;
				_mouseDownPoint = e.Location;


				// In Select mode with the left button: clicking an unselected object selects it,
				// and Control adds it to the current selection. Clicking empty space without
				// Control clears the selection. Clicking an object that is already selected keeps
				// the whole selection, so it can be dragged.
				if ((this.SelectedToolType == ToolType.Select) && (e.Button == MouseButtons.Left))
				{
					_mousePickObj = Measurement.pickObject(e.X, e.Y, false);
					_mouseDownObj = Measurement.pickObject(e.X, e.Y, true);

					if (_mouseDownObj != null)
					{
						if (!Measurement.SelectedObjects.Contains(_mouseDownObj))
						{
							var selectedObjects = new List<BaseMeasurementObject>() { _mouseDownObj };
							if (_multiSelectEnabled)
							{
								if (Measurement.SelectedObjects.Count > 0)
								{
									selectedObjects.AddRange(Measurement.SelectedObjects.ToArray());
								}
							}
							Measurement.SelectedObjects = selectedObjects;
						}
					}
					else
					{
						if (!_multiSelectEnabled)
						{
							Measurement.SelectedObjects = new List<BaseMeasurementObject>();
						}
					}
				}

			}
		}

		/// <summary>
		/// Normalizes SelectionRect to a non-negative width and height by reordering its corners.
		/// For example, dragging from (100,100) to (40,60) gives Rect(100,100,-60,-40); both axes
		/// are reversed, so the corners swap, giving Rect(40,60,60,40).
		/// </summary>
		private void FixSelectionRectangle()
		{
			PointF p0 = new PointF(SelectionRect.Location.X, SelectionRect.Location.Y);
			PointF p1 = new PointF(SelectionRect.X + SelectionRect.Width, SelectionRect.Y + SelectionRect.Height);


			if (p0.X > p1.X)
			{
				if (p0.Y > p1.Y)
				{
					Swap(ref p0, ref p1);
				}
				else
				{
					float f = p0.X;
					p0.X = p1.X;
					p1.X = f;
				}
			}
			else
			{
				if (p0.Y > p1.Y)
				{
					float f = p0.Y;
					p0.Y = p1.Y;
					p1.Y = f;
				}
			}
			SelectionRect = new Rectangle() { X = (int)p0.X, Y = (int)p0.Y, Width = (int)p1.X - (int)p0.X, Height = (int)p1.Y - (int)p0.Y };
		}

		/// <summary>
		/// Left-up ends a rubber-band selection. Right-up finishes a multi-point tool once at least
		/// two points are down. Any drag that changed objects is pushed to the undo stack once
		/// here, not on every move, and the press state is reset in every case.
		/// </summary>
		private void LiveView_MouseUp(object sender, MouseEventArgs e)
		{
			if (_mouseIsDown)
			{
				if (e.Button == MouseButtons.Left)
				{
					if (SelectionRectEnabled)
					{
						ToolType tool = this.SelectedToolType;

						if (tool == ToolType.Select)
						{
							List<BaseMeasurementObject> selObjects = new List<BaseMeasurementObject>();
							foreach (var obj in Measurement.Objects)
							{

								// The rectangle is in window coordinates, so each vertex is mapped
								// from data to window space before the test. Objects already
								// selected are added again below only when Control is held;
								// otherwise they are dropped from the selection.
								FixSelectionRectangle();
								var selection = SelectionRect;
								var verexobj = (VerexListObject)obj;
								if (verexobj != null && verexobj.Vertices.Any(vtx => selection.IntersectsWith(MousePointFromDataPoint(vtx))))
								{
									if (!Measurement.SelectedObjects.Contains(obj))
									{
										selObjects.Add(obj);
									}
								}
							}
							if (_multiSelectEnabled)
							{
								if (Measurement.SelectedObjects.Count > 0)
								{
									selObjects.AddRange(Measurement.SelectedObjects.ToArray());
								}
							}
							Measurement.SelectedObjects = selObjects;

							SelectionRectEnabled = false;
						}
					}

				}
				else if (e.Button == MouseButtons.Right)
				{
					// create object
					if (_dropPoints.Count > 1)
					{
						// A right-up creates an object only from a multi-point tool. The new
						// object is selected, the grid is refreshed and the tool returns to
						// Select; a null result keeps the points for more clicks.
						ITool currentTool = ToolEnumerator.GetTool(this.SelectedToolType);
						if (currentTool != null)
						{
							if (currentTool.IsMultiPointTool)
							{
								var p = _dropPoints.Select(pt => new PointF(pt.X, pt.Y)).ToArray();
								var newObj = currentTool.CreateObject(p);
								if (newObj != null)
								{
									SelectObj(newObj);
									UpdateDataViewWindow();
									this.SelectedToolType = ToolType.Select;
									_dropPoints.Clear();
								}
							}
						}
					}
				}
			}

			if (_objectsUpdated)
			{
				_objectsUpdated = false;
				Measurement.SaveToStack(_mouseDownObj);
			}
			_mouseIsDown = false;
			_mouseDownObj = null;
		}

		/// <summary>
		/// Opens the non-modal calibration dialog once, or focuses it if calibration is already
		/// running. A calibration line is created and selected for the user to drag. Closing with
		/// OK turns the line's length into the new scale; closing either way removes the line and
		/// turns the ribbon back on.
		/// </summary>
		private CalibrationDialog ShowCalibrationDialog()
		{
			if (!_calibrationIsRunning)
			{
				_calibrationIsRunning = true;

				if (_calibrationInfotext != null)
				{
					_calibrationInfotext.Visible = true;
				}
				if (_calibDialog == null || _calibDialog.IsDisposed)
				{
					_calibDialog = new CalibrationDialog(_lastCalibLength);
					_calibDialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
					
					// The calibration line is placed where the last accepted one was, scaled to
					// the current size. Otherwise it spans 10% to 90% of the width at half height;
					// for example, 1920×1080 gives (192,540) to (1728,540).
					if (_calibDefaultsInitalizated)
					{
						_calibrationObject = Measurement.CreateCalibObject(new PointF(Measurement.DataSize.Width * _calibPoint0.X, Measurement.DataSize.Height * _calibPoint0.Y), new PointF(Measurement.DataSize.Width * _calibPoint1.X, Measurement.DataSize.Height * _calibPoint1.Y));
					}
					else
					{
						_calibrationObject = Measurement.CreateCalibObject(new PointF(Measurement.DataSize.Width * 0.1f, Measurement.DataSize.Height * 0.5f), new PointF(Measurement.DataSize.Width * 0.9f, Measurement.DataSize.Height * 0.5f));
					}
				}
				SelectObj(_calibrationObject);
				this.SelectedToolType = ToolType.Select;

				_calibDialog.FormClosed += (s, e) =>
				{
					_calibrationIsRunning = false;

					_calibrationInfotext.Visible = false;

					if (_calibrationObject != null)
					{
						// Calibration was hit by "OK-Button"
						if (_calibDialog.DialogResult == DialogResult.OK)
						{
							// Ends are stored as fractions of DataSize, so the next calibration
							// can place them on a different resolution.
							_calibPoint0 = new PointF(_calibrationObject.A.X / Measurement.DataSize.Width, _calibrationObject.A.Y / Measurement.DataSize.Height);
							_calibPoint1 = new PointF(_calibrationObject.B.X / Measurement.DataSize.Width, _calibrationObject.B.Y / Measurement.DataSize.Height);
							_lastCalibLength = _calibDialog.DeninedLength;
							_calibDefaultsInitalizated = true;

							Measurement.Config.SelectedConfiguration.Unit = _calibDialog.Unit;
							// Scale equals measured pixels divided by the real length; for
							// example, a 400-pixel line entered as 100 µm gives 4 pixels per µm.
							// The unit combo follows so the ribbon shows the new unit.
							Measurement.Config.SelectedConfiguration.DotsPerUnit = _calibrationObject.Length / _lastCalibLength; 
							_cboMeasurementUnit.SelectedIndex = _cboMeasurementUnit.Items.OfType<LengthUnit>().ToList().FindIndex(u => u == Measurement.Config.SelectedConfiguration.Unit);
							UpdateObjectValues();
						}
						Measurement.RemoveObject(_calibrationObject);
						_calibrationObject = null;
					}

					this.SelectedToolType = ToolType.Select;
					this.RibbonUiEnabled = true;
				};
				_calibDialog.Show(Context.MainForm);
			}
			else
			{
				this.SelectedToolType = ToolType.Select;
				_calibDialog.Focus();
			}
			return _calibDialog;
		}

		/// <summary>
		/// Handles clicks for every tool except Select. Left clicks add a drop point, snapped to a
		/// detected edge when Shift is held and an edge was found. The eraser removes the object
		/// under the cursor. Tools with a custom close, or single-step tools, are asked to create
		/// their object on every click.
		/// </summary>
		private void LiveView_MouseClick(object sender, MouseEventArgs e)
		{
			Context.LiveView.Focus();
			if (_mousePositionValid && SelectedToolType != ToolType.Select)
			{
				bool newObject = false;
				BaseMeasurementObject newObj = null;
				if (e.Button == MouseButtons.Left)
				{
					ITool currentTool = ToolEnumerator.GetTool(this.SelectedToolType);
					// Points are not added for the eraser, for calibration, or for tools that
					// close themselves, because those do not build objects from clicked points
					// here.
					if ((this.SelectedToolType != ToolType.Eraser) && this.SelectedToolType != ToolType.Calibration && !currentTool.CustomCloseEnabled)
					{
						if (_snapToEdgeEnabled && _snapToEdgePoint.X >= 0)
						{
							var dp = new PointF(_snapToEdgeOffset.X + _snapToEdgePoint.X, _snapToEdgeOffset.Y + _snapToEdgePoint.Y);
							_dropPoints.Add(dp.Round());
						}
						else
						{
							_dropPoints.Add(Context.DataPointFromWindowPoint(new PointF(e.X, e.Y)).Round());
						}
					}
					if (this.SelectedToolType == ToolType.Eraser)
					{
						if (_mouseOverObj != null)
						{
							Measurement.RemoveObject(_mouseOverObj);
							UpdateDataViewWindow();
							_mouseOverObj = null;
						}
					}
					else
					{
						if (currentTool != null)
						{
							// Multi-point tools without a custom close are finished by a right-up
							// in LiveView_MouseUp instead. A null result means more points are
							// needed, and the collected points stay.
							if (currentTool.CustomCloseEnabled || !currentTool.IsMultiPointTool)
							{
								var p = _dropPoints.Select(pt => new PointF(pt.X, pt.Y)).ToList();
								newObj = currentTool.CreateObject(p.ToArray());
								if (newObj != null)
								{
									newObject = true;

									// An annotation's text box is attached to the live view so it
									// can be edited in place.
									if (newObj is AnnotationObject)
									{
										(newObj as AnnotationObject).InitTextBox(Context.LiveView);
									}
								}
							}
						}
					}

				}
				if (newObject)
				{
					UpdateDataViewWindow();
					SelectObj(newObj);
					_dropPoints.Clear();
					this.SelectedToolType = ToolType.Select;
				}
			}
		}

		/// <summary>
		/// Makes the object the only selected one. Except for annotations and arrows, it also hooks
		/// a double-click on its label that opens the appearance dialog on the main form's thread
		/// through Invoke.
		/// </summary>
		private void SelectObj(BaseMeasurementObject newObj)
		{
			if (newObj != null)
			{
				if (!(newObj is AnnotationObject) && !(newObj is ArrowObject))
				{
					newObj.AnnotationDoubleClick += (s, args) =>
					{
						Context.MainForm.Invoke(new MethodInvoker(() =>
						{
							ShowAppearanceDialog();
						}));
					};
				}
				Measurement.SelectedObjects = new List<BaseMeasurementObject>() { newObj };
			}
		}

		/// <summary>
		/// Drawing tools show the No cursor outside the image. In Select mode the move cursor
		/// appears over an object; while calibration runs it appears only over the calibration
		/// line.
		/// </summary>
		private void UpdateCursor()
		{
			if (SelectedToolType != ToolType.Select)
			{
				if (!_mousePositionValid)
				{
					Cursor.Current = Cursors.No;
				}
				else
				{
					Cursor.Current = Cursors.Default;
				}
			}
			else
			{
				bool objHitCalibObj = _mouseOverObj is CalibObject;
				if ((_calibrationIsRunning && objHitCalibObj)|| !_calibrationIsRunning)
				{
					if (_mouseOverObj != null)
					{
						Cursor.Current = Cursors.SizeAll;
					}
				}

			}
		}

		/// <summary>
		/// The cursor position and its validity are updated before anything else, because snapping,
		/// picking and dragging below all read _mousePosition.
		/// </summary>
		private void LiveView_MouseMove(object sender, MouseEventArgs e)
		{
			_mousePosition = e.Location;
			_mousePositionValid = PointIsValid(_mousePosition);
			UpdateCursor();
			if (_snapToEdgeEnabled)
			{
				UpdateSnapToEdge();
			}

			ITool currentTool = ToolEnumerator.GetTool(this.SelectedToolType);
			if (currentTool != null)
			{
				// With the eraser, holding the left button while moving erases each object passed
				// over.
				if ((e.Button == MouseButtons.Left) && (this.SelectedToolType == ToolType.Eraser))
				{
					if (_mouseOverObj != null)
					{
						if (_mouseOverObj != null)
						{
							Measurement.RemoveObject(_mouseOverObj);
							UpdateDataViewWindow();
							_mouseOverObj = null;
						}
					}
				}

				if (currentTool.IsPickTool)
				{
					// A left drag in Select mode either draws a selection rectangle (press on
					// empty space, no GUI drag, no calibration) or moves objects. Without a drag,
					// only the hover object is updated.
					if ((ToolType.Select == this.SelectedToolType) && _mouseIsDown && (e.Button == MouseButtons.Left))
					{
						if (!MyGui.IsDragging && _mouseDownObj == null && !_calibrationIsRunning)
						{
							Point p0 = _mouseDownPoint;
							Point p1 = e.Location;
							SelectionRect = new Rectangle(p0.X, p0.Y, p1.X - p0.X, p1.Y - p0.Y);
							SelectionRectEnabled = true;
						}
						else if(_mouseDownObj!=null)
						{
							UpdateObject();
						}
					}
					else
					{
						this._mouseOverObj = Measurement.pickObject(e.X, e.Y, true);
					}
				}

				// Every tool gets the move, even when picking is handled above, so it can update
				// its own preview state from the drop points.
				currentTool.MouseMove(e, _dropPoints);
			}
		}

		/// <summary>
		/// Looks for straight edges in the transformed image within the magnifier (256 data pixels
		/// across) around the cursor and snaps to the nearest point on the nearest one;
		/// _snapToEdgePoint is relative to _snapToEdgeOffset, or (-1,-1) when there is no edge.
		/// </summary>
		private void UpdateSnapToEdge()
		{
			lock (_snapToEdgeLock)
			{
				_DestCache = Context.GetTransformedImage();
				PointF cursor = DataPointFromWindowPoint(_mousePosition);
				Point center = cursor.Round();
				// The 256×256 window centred on the cursor is clipped to the image; near a border
				// the window shrinks. For example, a cursor at (50,50) gives (-78,-78,256,256),
				// which becomes (0,0,178,178) with offset (0,0).
				var window = Rectangle.Intersect(new Rectangle(center.X - 128, center.Y - 128, 256, 256), new Rectangle(0, 0, _DestCache.Width, _DestCache.Height));
				_snapToEdgeOffset = window.Location;
				_snapToEdgePoint = new PointF(-1, -1);
				if (window.Width <= 0 || window.Height <= 0)
				{
					return;
				}
				var grey = new byte[window.Width * window.Height];
				for (int y = 0; y < window.Height; y++)
				{
					for (int x = 0; x < window.Width; x++)
					{
						int i = (window.Y + y) * _DestCache.Stride + (window.X + x) * 4;
						// The 4-byte step per pixel and the row stride locate each pixel. The
						// weights 29, 150 and 77 sum to 256, so the shift by 8 keeps the grey
						// value within 0–255.
						grey[y * window.Width + x] = (byte)((_DestCache.Data[i] * 29 + _DestCache.Data[i + 1] * 150 + _DestCache.Data[i + 2] * 77) >> 8);
					}
				}
				_snapToEdgeLines = LineDetection.DetectLines(grey, window.Width, window.Height);
				var local = new PointF(cursor.X - window.X, cursor.Y - window.Y);
				if (_snapToEdgeLines.Count > 0)
				{
					// Distances are measured in window-local coordinates, the same space the
					// detected lines are in. The result is the point on the nearest line closest
					// to the cursor.
					var nearest = _snapToEdgeLines.OrderBy(l => l.distance(local)).First();
					_snapToEdgePoint = nearest.linePointIntersection(local.X, local.Y);
				}
			}
		}

		/// <summary>
		/// Runs under _lockObjects. When no single point was picked, the whole selection is moved
		/// by the data-space step since the last event. Otherwise only the picked object is updated
		/// at the cursor. Either way _objectsUpdated is set, so mouse-up saves one undo step.
		/// </summary>
		private void UpdateObject()
		{
			lock (_lockObjects)
			{
				// iterate selected objects and move objects
				if (_mousePickObj == null && Measurement.SelectedObjects.Count > 0)
				{
					PointF p = DataPointFromWindowPoint(_mousePosition);
					PointF oldp = DataPointFromWindowPoint(_mouseDownPoint);

					// During calibration the selection moves only when every selected object is a
					// CalibObject, so other objects stay fixed while the calibration line is
					// dragged.
					var def = Measurement.SelectedObjects.Any(o => !(o is CalibObject));
					if (!_calibrationIsRunning || !(_calibrationIsRunning && def))
					{
						Measurement.MoveObjects(Measurement.SelectedObjects, p.X - oldp.X, p.Y - oldp.Y);
					}

					_mouseDownPoint = _mousePosition;
					_objectsUpdated = true;
				}
				else
				{
					// iterate selected point and move points
					if (_mousePickObj != null)
					{
						// While calibrating, a picked point follows the mouse only when the cursor
						// is over the calibration line.
						bool objHitCalibObj = _mouseOverObj is CalibObject;
						if ((_calibrationIsRunning && objHitCalibObj) || !_calibrationIsRunning)
						{
							_mousePickObj.Update(Context.DataPointFromWindowPoint(new PointF(_mousePosition.X, _mousePosition.Y)), Point.Empty);

							_objectsUpdated = true;
						}

					}
				}
			}
		}
		#endregion

		#region LiveView RenderOverlay
		/// <summary>
		/// Draws nothing between storing and restoring relative positions. Renderer state is reset
		/// on every frame, because tools and objects change it while drawing.
		/// </summary>
		private void LiveView_RenderOverlay(object sender, RenderOverlayEventArgs e)
		{
			ITool currentTool = ToolEnumerator.GetTool(this.SelectedToolType);
			if (!_overlayEnabled)
				return;

			e.Renderer.Filter = FilterMode.Bilinear;
			e.Renderer.Blending = BlendMode.Premultiplied;
			e.Renderer.Color = Color.White;
			e.Renderer.Alpha = 1;
			e.Renderer.Scaling = new System.Drawing.SizeF(1f, 1f);
			e.Renderer.Rotation = 0;
			e.Renderer.Origin = Context.LiveViewOrigin;
			e.Renderer.Color = System.Drawing.Color.White;
			// In normal mode, draws the tool's own overlay and the objects first. On top comes the
			// selection rectangle, the red eraser highlight, or a live preview that ends at the
			// cursor. The cursor goes from window to data and back, so the preview uses the same
			// mapping as the drop points.
			if (_showOverlay && !_calibrationIsRunning)
			{

				if (currentTool != null)
				{
					currentTool.RenderOverlay(e.Renderer, _dropPoints);
				}
				Measurement.RenderOverlay(e.Renderer);

				if (SelectionRectEnabled)
				{
					e.Renderer.LineWidth = 1f;
					e.Renderer.Color = System.Drawing.Color.White;
					e.Renderer.Scaling = new SizeF(1f, 1f);
					// The selection rectangle is already in window coordinates, so the origin is
					// set to zero and the rectangle is not shifted by the view origin.
					e.Renderer.Origin = new PointF(0, 0);
					e.Renderer.DrawRectangle(new RectangleF(SelectionRect.X, SelectionRect.Y, SelectionRect.Width, SelectionRect.Height));

				}
				else if (this.SelectedToolType == ToolType.Eraser)
				{
					if (_mouseOverObj != null)
					{
						// The object is drawn in red while it is under the eraser; its own colours
						// are put back afterwards.
						var edgeColor = _mouseOverObj.EdgeColor;
						var lineColor = _mouseOverObj.LineColor;
						var edgeOverColor = _mouseOverObj.EdgeOverColor;
						_mouseOverObj.EdgeColor = System.Drawing.Color.Red;
						_mouseOverObj.LineColor = System.Drawing.Color.Red;
						_mouseOverObj.EdgeOverColor = System.Drawing.Color.Red;
						_mouseOverObj.RenderOverlay(e.Renderer);
						_mouseOverObj.EdgeColor = edgeColor;
						_mouseOverObj.LineColor = lineColor;
						_mouseOverObj.EdgeOverColor = edgeOverColor;
					}
				}
				else if (_dropPoints.Count > 0)
				{
					e.Renderer.LineWidth = 2f;
					e.Renderer.Color = System.Drawing.Color.Red;
					e.Renderer.Rotation = 0;
					e.Renderer.Scaling = new SizeF(1f, 1f);
					PointF mouseDataPoint = this.DataPointFromWindowPoint(_mousePosition);
					PointF mouseWindowPoint = this.WindowPointFromDataPoint(mouseDataPoint);

					switch (this.SelectedToolType)
					{
						case ToolType.Line:
						case ToolType.LinePointDistance:
						case ToolType.Polygon:
						case ToolType.Angle:
						case ToolType.Multiline:
						case ToolType.Calibration:
						case ToolType.Arrow:
							{
								var renderpoints = _dropPoints.Select(p => WindowPointFromDataPoint(p)).ToList();
								renderpoints.Add(mouseWindowPoint);
								e.Renderer.DrawPolygon(renderpoints);
							}
							break;

						case ToolType.Circle:
							// The first drop point is the centre, and the cursor sets the radius.
							e.Renderer.DrawCircle(WindowPointFromDataPoint(_dropPoints[0]), mouseWindowPoint);
							break;
						case ToolType.Circle3Point:
							e.Renderer.Color = System.Drawing.Color.Green;
							// Each placed point gets a green 10-pixel marker. Once two points
							// exist, the circle through both of them and the cursor is drawn as a
							// preview.
							foreach (var p in _dropPoints)
							{
								var rp = Measurement.RenderPointFromDataPoint(p);
								e.Renderer.DrawOval(rp.X - 5, rp.Y - 5, 10f, 10f);
							}
							e.Renderer.Color = System.Drawing.Color.Red;
							if (_dropPoints.Count > 1)
							{
								float r = 0; PointF o = new PointF();
								Circle3PointObject.FindCircle(_dropPoints[0], _dropPoints[1], mouseDataPoint, out o, out r);
								Circle3PointObject.RenderCircle(e.Renderer, o, r);
							}
							break;

						case ToolType.Arc3Point:
							{
								if (_dropPoints.Count > 1)
								{
									float r = 0; PointF o = new PointF();
									Circle3PointObject.FindCircle(_dropPoints[0], _dropPoints[1], mouseDataPoint, out o, out r);
									Arc3PointObject.Draw(e.Renderer, _dropPoints.Select(p => new PointF(p.X, p.Y)).ToList(), 0, _dropPoints[0], _dropPoints[1], mouseDataPoint, o, r, 2.0f, System.Drawing.Color.Red, System.Drawing.Color.Red, System.Drawing.Color.Red);
								}
							}
							break;

						case ToolType.Rectangle:
							{
								PointF wd0 = this.WindowPointFromDataPoint(_dropPoints[0]);
								float x0 = wd0.X;
								float y0 = wd0.Y;
								float x1 = mouseWindowPoint.X;
								float y1 = mouseWindowPoint.Y;
								// Corners are ordered so the rectangle has a positive size
								// whichever way the user dragged.
								if (x0 > x1)
								{
									PluginMeasurement.Swap(ref x0, ref x1);
								}
								if (y0 > y1)
								{
									PluginMeasurement.Swap(ref y0, ref y1);
								}
								e.Renderer.DrawRectangle(new RectangleF(x0, y0, x1 - x0, y1 - y0));
							}
							break;
						default:
							break;
					}
				}
			}
			else if (_calibrationIsRunning)
			{
				// While calibrating, only the point preview or the calibration line is drawn, so
				// other objects do not get in the way.
				if (_dropPoints.Count > 0)
				{
					PointF mouseDataPoint = this.DataPointFromWindowPoint(_mousePosition);
					PointF mouseWindowPoint = this.WindowPointFromDataPoint(mouseDataPoint);
					var renderpoints = _dropPoints.Select(p => WindowPointFromDataPoint(p)).ToList();
					renderpoints.Add(mouseWindowPoint);

					e.Renderer.LineWidth = 2f;
					e.Renderer.Color = System.Drawing.Color.Red;
					e.Renderer.Rotation = 0;
					e.Renderer.Scaling = new SizeF(1f, 1f);
					e.Renderer.DrawPolygon(renderpoints);

				}
				else
				{
					Measurement.RenderOverlay<CalibObject>(e.Renderer);
				}
			}

			// Label visibility is set again on every frame from the check boxes and the
			// calibration state; arrows are skipped.
			foreach (BaseMeasurementObject obj in Measurement.Objects)
			{
				if (!(obj is ArrowObject))
				{
					obj.Annotation.Visible = (_showOverlay && _annotationsVisible && !_calibrationIsRunning);
				}
			}

			// Center calibration inforText!
			if ((_calibrationInfotext != null) && _calibrationInfotext.Visible)
			{
				_calibrationInfotext.Location = new System.Drawing.Point(((Context.LiveView.Width / 2) - (_calibrationInfotext.Size.Width / 2)), 16);
			}

			// Draw Magnifier?
			if (_snapToEdgeEnabled && (currentTool!=null) && !_calibrationIsRunning &&  !currentTool.CustomCloseEnabled && !SelectionRectEnabled)
			{
				// The magnifier circle is 256 data pixels across at the current zoom, the same
				// area UpdateSnapToEdge searches. A green cross of ±5 data pixels marks the snap
				// point when one was found.
				lock (_snapToEdgeLock)
				{
					e.Renderer.LineWidth = 1f;
					e.Renderer.Blending = BlendMode.Premultiplied;
					e.Renderer.Color = System.Drawing.Color.Red;
					e.Renderer.Alpha = 0.575f;

					var dpoint = DataPointFromWindowPoint(_mousePosition);
					var ipos = RenderPointFromDataPoint(dpoint);
					e.Renderer.LineWidth = 1.5f;
					e.Renderer.Alpha = 0.175f;
					e.Renderer.Color = System.Drawing.Color.Yellow;
					var iZoom = Context.LiveViewZoomfactor;
					e.Renderer.DrawOval(ipos.X - (128 * iZoom), ipos.Y - (128 * iZoom), 256 * iZoom, 256 * iZoom);

					// draw cooss in center
					if (_snapToEdgePoint.X >= 0 && _snapToEdgePoint.Y >= 0)
					{
						e.Renderer.Color = System.Drawing.Color.Green;
						e.Renderer.Alpha = 1;

						var fromP0 = RenderPointFromDataPoint(new PointF(_snapToEdgeOffset.X + _snapToEdgePoint.X - 5, _snapToEdgeOffset.Y + _snapToEdgePoint.Y-5)); 
						var fromP1 = RenderPointFromDataPoint(new PointF(_snapToEdgeOffset.X + _snapToEdgePoint.X + 5, _snapToEdgeOffset.Y + _snapToEdgePoint.Y+5));
						e.Renderer.DrawLine(fromP0, fromP1);
						var from2P0 = RenderPointFromDataPoint(new PointF(_snapToEdgeOffset.X + _snapToEdgePoint.X - 5, _snapToEdgeOffset.Y + _snapToEdgePoint.Y + 5)); 
						var from2P1 = RenderPointFromDataPoint(new PointF(_snapToEdgeOffset.X + _snapToEdgePoint.X + 5, _snapToEdgeOffset.Y + _snapToEdgePoint.Y - 5));
						e.Renderer.DrawLine(from2P0, from2P1);
					}
				}
			}
			// Drawn last, so the scale bar sits above everything else.
			DrawScaling(e.Renderer);
		}

		#region Helper

		/// <summary>
		/// Exchanges two values in place; used to order corner coordinates.
		/// </summary>
		public static void Swap<T>(ref T lhs, ref T rhs)
		{
			T temp = lhs;
			lhs = rhs;
			rhs = temp;
		}
		#endregion

		#endregion

		#region IViewTransform Implementation

		/// <summary>
		/// Reads true only when both the overlay and the text annotations are on; setting it
		/// switches both.
		/// </summary>
		public bool OverlayVisible
		{
			get { return _showOverlay && _annotationsVisible; }
			set
			{
				_showOverlay = value;
				_annotationsVisible = value;
			}
		}

		/// <summary>
		/// Size of the image in data coordinates, with width and height swapped at 90° and 270° so
		/// it matches the rotated view. Without a valid device it is 256×256.
		/// </summary>
		public Size DataSize
		{
			get
			{
				if ((Context.Device != null) && (Context.Device.DeviceValid))
				{
					Size size = Context.Device.VideoFormatCurrrent;
					int angle = (int)Context.LiveViewAngle;

					if ((angle == 0) || (angle == 180))
					{
						return new Size(size.Width, size.Height);
					}
					return new Size(size.Height, size.Width);
				}
				return new Size(256, 256);
			}
		}

		public PointF RenderPointFromDataPoint(PointF p)
		{
			return WindowPointFromDataPoint(p);
		}

		public PointF MousePointFromDataPoint(PointF p)
		{
			return Context.WindowPointFromDataPoint(p);
		}

		public PointF DataPointFromWindowPoint(PointF p)
		{
			return Context.DataPointFromWindowPoint(p);
		}

		/// <summary>
		/// Maps the image's top-left, top-right and bottom-right corners to window points. Width
		/// comes from the top edge and height from the right edge. Returns an empty rectangle
		/// without a device.
		/// </summary>
		public System.Drawing.Rectangle ViewRectangle()
		{
			if (Context.Device == null) return Rectangle.Empty;

			var size = DataSize;
			var ptTopLeft = Measurement.MousePointFromDataPoint(new PointF(0, 0));
			var ptTopRight = Measurement.MousePointFromDataPoint(new PointF(size.Width, 0));
			var ptBottomRight = Measurement.MousePointFromDataPoint(new PointF(size.Width, size.Height));

			return new Rectangle(ptTopLeft.Round(), new Size((int)(ptTopRight.X - ptTopLeft.X), (int)(ptBottomRight.Y - ptTopRight.Y)));
		}

		/// <summary>
		/// Centres the zoomed image in the live view. For example, zoom 0.5, view width 800 and
		/// image width 1920 give winX = 0.5·p.X + 400 − 480; data x 0 maps to −80, 960 to the
		/// centre 400, and 1920 to 880.
		/// </summary>
		private PointF WindowPointFromDataPoint(PointF p)
		{
			float zf = Context.LiveViewZoomfactor;
			Size ds = this.DataSize;
			float imageX0 = ds.Width;
			float imageY0 = ds.Height;
			RectangleF x = new RectangleF(0, 0, Context.LiveViewSize.Width, Context.LiveViewSize.Height);
			float winX = (zf * p.X) + (x.Width / 2) - (imageX0 * zf) / 2;
			float winY = (zf * p.Y) + (x.Height / 2) - (imageY0 * zf) / 2;

			return new PointF(winX, winY);
		}
		#endregion

		#region Scaling
		/// <summary>
		/// Draws a scale bar whose length in pixels matches a length in real units. It also places
		/// the label that names that length, or hides the label when the overlay or scaling is off.
		/// </summary>
		void DrawScaling(IRenderer renderer)
		{
			renderer.LineWidth = 1f;
			if (_showOverlay && _scalingVisible)
			{

				var actLength = 1.0f;
				// Asks the engine for a bar width in screen pixels for the calibrated Dpi at the
				// current zoom; actLength receives the real length the bar stands for.
				float scaleWidth = Measurement.getScalingWidth(150, Measurement.Config.MaxScalingWidth, Measurement.Dpi * Context.LiveViewZoomfactor, 1.0f, ref actLength);

				int width = Context.LiveViewSize.Width;
				int height = Context.LiveViewSize.Height;

				// BottomLeft puts the box 11 pixels from the left edge, and any other alignment
				// puts it bottom-right. For example, view width 1000 and bar 100 give x =
				// 1000−11−105 = 884, so the box ends at 884+113 = 997.
				float x = width - 11 - (scaleWidth + 5);
				float y = height - 1 - 50;
				switch (ScalingAlignment)
				{
					case System.Drawing.ContentAlignment.BottomLeft:
						x = 11;
						y = height - 1 - 50;
						break;
					case System.Drawing.ContentAlignment.BottomRight:
					default:
						x = width - 11 - (scaleWidth + 5);
						y = height - 1 - 50;
						break;
				}

				renderer.Scaling = new SizeF(1f, 1f);
				renderer.Origin = new PointF(0f, 0f);
				renderer.Rotation = 0f;
				renderer.Color = System.Drawing.Color.Black;
				renderer.Alpha = .65f;
				// Outline of the box (42 pixels high) with a translucent white fill inside it.
				// Then come the bar's two end ticks and its horizontal line, drawn near the bottom
				// of the view.
				renderer.DrawFilledRectangle(x, y, scaleWidth + 13, 1);
				renderer.DrawFilledRectangle(x, y + 42, scaleWidth + 13, 1);
				renderer.DrawFilledRectangle(x, y, 1, 42);
				renderer.DrawFilledRectangle(x + scaleWidth + 13, y, 1, 43);
				renderer.Color = System.Drawing.Color.White;
				renderer.Alpha = .65f;
				renderer.DrawFilledRectangle(x + 1, y + 1, scaleWidth + 12, 40);
				renderer.Color = System.Drawing.Color.Black;
				renderer.Alpha = 1f;
				renderer.DrawFilledRectangle(x + 5, height - 10 - 15, 2, 10);
				renderer.DrawFilledRectangle(x + 5 + scaleWidth, height - 10 - 15, 2, 10);
				renderer.DrawFilledRectangle(x + 5, height - 10 - 15 + 4, scaleWidth, 2);

				_scalingLabel.Location = new System.Drawing.Point((int)x, (int)(y + 10));
				_scalingLabel.Size = new Size((int)(scaleWidth + 10) + 2, 52);
				_scalingLabel.Text = actLength.ToString() + " " + Length.GetAbbreviation(Measurement.Config.SelectedConfiguration.Unit);
			}
			_scalingLabel.Visible = _showOverlay && _scalingVisible;
		}
		#endregion

		#region private Methods
		/// <summary>
		/// Right and bottom edges are excluded, so a point exactly on them counts as outside.
		/// </summary>
		private bool PointIsValid(Point p)
		{
			var rect = Measurement.ViewRectangle();
			return (p.X >= rect.Left && p.X < rect.Right && p.Y >= rect.Top && p.Y < rect.Bottom);
		}
		#endregion

		#region IMeasurementController implementation
		public event EventHandler ConfigurationChanged;
		public event EventHandler SelectedToolTypeChanged;
		public event EventHandler UndoRedoStackChanged;

		public bool UndoEnabled
		{
			get { return Measurement.UndoEnabled; }
		}

		public bool RedoEnabled
		{
			get { return Measurement.RedoEnabled; }
		}

		/// <summary>
		/// The undo button's enabled state follows the result of the last Undo call, as long as the
		/// buttons were created.
		/// </summary>
		public bool Undo()
		{
			var result = Measurement.Undo();
			if (InitUndoRedoButtons)
			{
				_cmdUndo.Enabled = result;
			}
			return result;
		}

		public bool Redo()
		{
			var result = Measurement.Redo();
			if (InitUndoRedoButtons)
			{
				_cmdRedo.Enabled = result;
			}
			return result;
		}
		public List<string> Configurations
		{
			get { return Measurement.Config.Configurations.Select(c => c.Name).ToList(); }
		}

		public bool InitUndoRedoButtons
		{
			get
			{
				return this._InitUndoRedoButtons;
			}
			set
			{
				this._InitUndoRedoButtons = value;
			}
		}

		/// <summary>
		/// Creates the data view if needed. The selection is copied before the window is filled and
		/// shown and is put back afterwards, so filling the grid cannot lose it. If the window is
		/// already visible, it is only focused.
		/// </summary>
		public void ShowDataViewDialog()
		{
			var selobjs = Measurement.SelectedObjects.ToList();
			CreateDataViewDialog();

			if (!_dataView.Visible)
			{
				_dataView.UpdateData();
				_dataView.Show(Context.MainForm);
				_dataView.Activate();
				Measurement.SelectedObjects = selobjs;
				_dataView.UpdateSelection();
			}
			else
			{
				_dataView.Focus();
			}
		}

		/// <summary>
		/// A new window is created only when none exists or the last one was disposed, so its event
		/// handlers are hooked once per window. Closing the window clears the selection, and its
		/// delete and save requests go to DeleteSelectedObject and SaveCSV.
		/// </summary>
		private void CreateDataViewDialog()
		{
			if (_dataView == null || _dataView.IsDisposed)
			{
				_dataView = new DataView();

				_dataView.SelectedObjectChanged += (s, a) =>
				{
					// A row selected in code (UpdateSelection) belongs to an object that is already
					// selected: that keeps the whole selection.
					if (Measurement.SelectedObjects.Any(obj => obj.ID == _dataView.SelectedObjectID))
						return;
					skipByDataDialog = true;
					Measurement.SelectedObjects = Measurement.Objects.Where(obj => obj.ID == _dataView.SelectedObjectID).ToList();
				};

				_dataView.FormClosed += (s, a) =>
				{
					Measurement.SelectedObjects = new List<BaseMeasurementObject>();
				};

				_dataView.SelectedObjectRemoved += (s, a) =>
				{
					DeleteSelectedObject();
				};

				_dataView.SaveObjects += (s, a) =>
				{
					SaveCSV();
				};
			}
		}
		
		/// <summary>
		/// Updates the content of the configuration combo box.
		/// </summary>
		private void UpdateConfigurationComboBox()
		{
            _cboConfigurations.Items.Clear();
            _cboConfigurations.Items.AddRange(Measurement.Config.Configurations.Select(cm => cm.Name).ToArray());
			// Selects the entry that equals the current configuration object. The combos are
			// disabled when there are no configurations to choose from.
			_cboConfigurations.SelectedIndex = Measurement.Config.Configurations.FindIndex(m => m == (Measurement.Config.SelectedConfiguration));
			bool enabled = Measurement.Config.Configurations.Count() > 0;

			_cboConfigurations.Enabled = enabled;
			_cboZoom.Enabled = enabled;
			_cboMeasurementUnit.Enabled = enabled;
		}

		/// <summary>
		/// Updates the content of the zoom combo box.
		/// </summary>
		private void UpdateZoomComboBox()
		{
			_cboZoom.Items.Clear();
			_cboZoom.Items.AddRange(Measurement.Config.SelectedConfiguration.ZoomValues.ToArray());
			// The zoom list comes from the selected configuration and selects its current zoom
			// factor.
			_cboZoom.SelectedIndex = Measurement.Config.SelectedConfiguration.ZoomValues.FindIndex(m => m == (Measurement.Config.SelectedConfiguration.SelectedZoomFactor));
		}


		/// <summary>
		/// Loads objects from an XML file chosen by the user, starting in the Documents folder.
		/// Nothing happens if the dialog is cancelled.
		/// </summary>
		public void LoadObjects()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.DefaultExt = "xml";
			dlg.Filter = "XML (*.xml)|*.xml";
			dlg.AddExtension = true;
			dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			dlg.RestoreDirectory = true;
			dlg.Title = "Load Objects";
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				Measurement.LoadObjects(dlg.FileName);
			}
		}

		/// <summary>
		/// Saves all objects to an XML file chosen by the user; nothing happens if the dialog is
		/// cancelled.
		/// </summary>
		public void SaveObjects()
		{
			var dlg = new SaveFileDialog();
			dlg.DefaultExt = "xml";
			dlg.Filter = "XML (*.xml)|*.xml";
			dlg.AddExtension = true;
			dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			dlg.RestoreDirectory = true;
			dlg.Title = "Save Objects";
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				Measurement.SaveObjects(dlg.FileName);
			}
		}

		/// <summary>
		/// Writes a header row of column titles, then one row per grid row, as comma-separated
		/// quoted fields. A write failure shows a message and writes nothing more.
		/// </summary>
		public void SaveCSV()
		{
			var dlg = new SaveFileDialog();
			dlg.DefaultExt = "csv";
			dlg.Filter = "Text CSV (*.csv)|*.csv";
			dlg.AddExtension = true;
			dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			dlg.RestoreDirectory = true;
			dlg.Title = "Export To CSV ";

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				var filepath = dlg.FileName;
				// A separate DataView is filled just for the export, so the CSV does not depend on
				// whether the window is open. Every field is wrapped in quotes, a quote in it is
				// doubled, and a null cell value becomes "".
				using (DataView v = new DataView()) 
				{
					v.UpdateData();

					var lines = new System.Text.StringBuilder();
					var columnNames = v.DataGrid.Columns.Cast<DataGridViewColumn>();
					lines.AppendLine(string.Join(",", columnNames.Select(column => "\"" + column.HeaderText.Replace("\"", "\"\"") + "\"").ToArray()));

					foreach (DataGridViewRow row in v.DataGrid.Rows)
					{
						var cells = row.Cells.Cast<DataGridViewCell>();
						lines.AppendLine(string.Join(",", cells.Select(cell => "\"" + Convert.ToString(cell.Value).Replace("\"", "\"\"") + "\"").ToArray()));
					}
					
					try
					{
						using (StreamWriter sw = new StreamWriter(filepath))
						{
							sw.Write(lines.ToString());
						}

					}
					catch (Exception)
					{
						System.Windows.Forms.MessageBox.Show(Localization.PluginMeasurement_FailedToSave);
					}
				}
			}
		}


		/// <summary>
		/// Opens the appearance dialog modally. On OK the chosen colours, width and font become the
		/// defaults for new objects and are also applied to every existing object.
		/// </summary>
		public void ShowAppearanceDialog()
		{
			AppearanceDialog dlg = new AppearanceDialog();
			dlg.StartPosition = FormStartPosition.CenterParent;
			if (dlg.ShowDialog(this.Context.MainForm) == System.Windows.Forms.DialogResult.OK)
			{

				Measurement.Appearance.LineColor = dlg.LineColor;
				Measurement.Appearance.EdgeColor = dlg.EdgeColor;
				Measurement.Appearance.LineWidth = dlg.LineWidth;
				Measurement.Appearance.AnnotationFont = dlg.SelectedFont;
				Measurement.Appearance.AnnotationBackColor = dlg.BackgroundColor;
				Measurement.Appearance.AnnotationBorderColor = dlg.BorderColor;
				Measurement.Appearance.AnnotationTextColor = dlg.TextColor;
				foreach (BaseMeasurementObject obj in Measurement.Objects)
				{
					obj.LineColor = dlg.LineColor;
					obj.EdgeColor = dlg.EdgeColor;
					obj.LineWidth = dlg.LineWidth;
					obj.Annotation.Font = dlg.SelectedFont;
					obj.Annotation.BackColor = dlg.BackgroundColor;
					obj.AnnotationBorder = dlg.BorderColor;
					obj.Annotation.BorderColor = dlg.BorderColor;
					obj.Annotation.Color = dlg.TextColor;
				}
			}
		}

		/// <summary>
		/// Opens the configuration dialog modally and then rebuilds both combos, whatever result it
		/// returned, since configurations or zoom values may have been edited.
		/// </summary>
		public void ShowConfigurationsDialog()
		{
			ConfigurationDialog dlg = new ConfigurationDialog(true, ShowMagnificationConfigControls, Measurement.Config.SelectedConfiguration);
			dlg.StartPosition = FormStartPosition.CenterParent;
			dlg.ShowDialog(this.Context.MainForm);
			UpdateConfigurationComboBox();
			UpdateZoomComboBox();
		}

		/// <summary>
		/// Sets the measurement unit and and adjusts the pixel count per unit accordingly.
		/// </summary>
		/// <param name="unit"></param>
		private void SetMeasurementUnit(LengthUnit unit)
		{
			// Keeps the same physical scale in the new unit by dividing by how many new units make
			// one old unit. For example, 10 pixels per mm changed to µm gives factor 1000 and 0.01
			// pixels per µm.
			var previousUnit = Measurement.Config.SelectedConfiguration.Unit;
			var dpu = Measurement.Config.SelectedConfiguration.DotsPerUnit;
			var length = Length.From(1, previousUnit);
			var factor = length.As(unit);
			Measurement.Config.SelectedConfiguration.DotsPerUnit = dpu * (float)(1f / factor);
			Measurement.Config.SelectedConfiguration.Unit = unit;

			UpdateObjectValues();
			UpdateDataViewWindow();
		}

		/// <summary>
		/// Refreshes every object's label and table values after the scale changed.
		/// </summary>
		private void UpdateObjectValues()
		{
			Measurement.Objects.ForEach(obj => obj.NotifyValueChanged());
		}

		#region MEMBERS
		/// <summary>
		/// Returns the calibrated DotsPerUnit of the selected configuration.
		/// </summary>
		public float DotsPerPixel
		{
			get
			{
				return Measurement.Config.SelectedConfiguration.DotsPerUnit;
			}
		}

		public LengthUnit Unit
		{
			get { return Measurement.Config.SelectedConfiguration.Unit; }
			set { SetMeasurementUnit(value);	}
		}

		public bool AnnotationsVisible
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public bool ScalingVisible
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Default alignment for the scale bar; DrawScaling treats every value other than
		/// BottomLeft as bottom-right.
		/// </summary>
		System.Drawing.ContentAlignment _scalingAlignment = System.Drawing.ContentAlignment.BottomLeft;
		public System.Drawing.ContentAlignment ScalingAlignment
		{
			get
			{
				return _scalingAlignment;
			}
			set
			{
				_scalingAlignment = value;
			}
		}

		public bool CustomConfigurationTabEnabled
		{
			get
			{
				return _CustomConfigurationTabEnabled;
			}
			set
			{
				_CustomConfigurationTabEnabled = value;
			}
		}

		public bool CustomMeasureTabTabEnabled
		{
			get
			{
				return _CustomMeasureTabTabEnabled;
			}
			set
			{
				_CustomMeasureTabTabEnabled = value;
			}
		}

		/// <summary>
		/// Reading and writing go straight to the shared MENU fields, and InitializeComponent reads
		/// them when the ribbon is built.
		/// </summary>
		public string ConfigTab 
		{
			get 
			{ 
				return MENU.TabConfig;
			}
			set
			{
				MENU.TabConfig = value;
			}
		}

		public string MeasurementTab
		{
			get
			{
				return MENU.Tab;
			}
			set
			{
				MENU.Tab = value;
			}
		}

		#endregion
		#endregion

		#region Clear

		/// <summary>
		/// Removes every object and refreshes the grid if it is open.
		/// </summary>
		public void ClearAllObjects()
		{
			Measurement.ClearAll();
			UpdateDataViewWindow();
		}

		/// <summary>
		/// Throws ArgumentNullException for a null list; the selection is emptied inside the loop
		/// and the grid is refreshed once at the end.
		/// </summary>
		private void ClearObjects(List<BaseMeasurementObject> objects)
		{
			if (objects == null)
			{
				throw new ArgumentNullException();
			}
			foreach (BaseMeasurementObject obj in objects)
			{
				if (Measurement.SelectedObjects.Contains(obj))
				{
					Measurement.RemoveObject(obj);
				}
				Measurement.SelectedObjects = new List<BaseMeasurementObject>();
			}
			UpdateDataViewWindow();
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Refreshes the grid through BeginInvoke, so the update runs later on the window's own
		/// thread and does not block the caller.
		/// </summary>
		private void UpdateDataViewWindow()
		{
			if ((_dataView != null) && _dataView.Created)
			{
				_dataView.BeginInvoke(new MethodInvoker(() =>
				{
					_dataView.UpdateData();
				}));
			}
		}

		/// <summary>
		/// Ignored while calibrating. Deletes every selected object. With nothing selected, it
		/// deletes an annotation whose text box has focus but is not being edited.
		/// </summary>
		public void DeleteSelectedObject()
		{
			if (!_calibrationIsRunning)
			{
				if (Measurement.SelectedObjects.Count > 0)
				{
					foreach (BaseMeasurementObject obj in Measurement.SelectedObjects)
					{
						Measurement.RemoveObject(obj);
					}
					Measurement.SelectedObjects = new List<BaseMeasurementObject>();
					UpdateDataViewWindow();
				}
				else if (Measurement.Objects.Any(obj => obj.Annotation.Focus == true))
				{
					var objfocus = Measurement.Objects.FirstOrDefault(obj => obj.Annotation.Focus == true);
					if (objfocus != null && objfocus is AnnotationObject && (objfocus as AnnotationObject).IsEdit == false)
					{
						Measurement.SelectedObjects = new List<BaseMeasurementObject>();
						Measurement.RemoveObject(objfocus);
					}
				}
			}
		}

		/// <summary>
		/// Builds the overlay labels on a large panel that serves as their parent. The scale label
		/// has a transparent background and ignores the mouse. The calibration hint is scaled for
		/// DPI, centred horizontally 16 pixels from the top, and re-centred on every frame.
		/// </summary>
		private void InitializeOverlay()
		{
			_infoPanel = new MyPanel();
			_infoPanel.Location = new System.Drawing.Point(0, 0);
			_infoPanel.Size = new Size(5000, 5000);
			_infoPanel.Layer = 0;
			_infoPanel.Visible = true;
			_infoPanel.Alpha = 1;

			// Init scaling label
			_scalingLabel = new MyLabel(String.Empty);
			_scalingLabel.Dragable = false;
			_scalingLabel.MouseEventsEnabled = false;
			_scalingLabel.Visible = true;
			_scalingLabel.Enabled = true;
			_scalingLabel.BorderEnabled = false;
			_scalingLabel.BackColor = Color.FromArgb(0, 0, 0, 0);
			_scalingLabel.Color = System.Drawing.Color.Black;
			_scalingLabel.TextAlign = ContentAlignment.TopCenter;
			_scalingLabel.AutoSize = false;
			_scalingLabel.Font = new Font("arial", 12);
			_scalingLabel.Parent = _infoPanel;

			//Init Calibration infotext;
			_calibrationInfotext = new MyLabel(Localization.PluginMeasurement_Calib);
			_calibrationInfotext.Visible = false;
			_calibrationInfotext.BackColor = System.Drawing.Color.FromArgb(150, 50, 50, 50);
			_calibrationInfotext.Color = System.Drawing.Color.White;
			_calibrationInfotext.BorderEnabled = true;
			_calibrationInfotext.BorderColor = System.Drawing.Color.FromArgb(150, 225, 225, 225);
			_calibrationInfotext.BorderWidth = 1;
			_calibrationInfotext.AutoSize = true;
			_calibrationInfotext.Font = new Font("Arial", 14.0f * DPI.ScalingFactor, FontStyle.Bold);
			_calibrationInfotext.TextAlign = ContentAlignment.MiddleCenter;
			_calibrationInfotext.Alpha = 1;
			_calibrationInfotext.Padding = new Padding((int)3);
			_calibrationInfotext.Size = new Size((int)(431 * DPI.ScalingFactor), (int)(81 * DPI.ScalingFactor));
			_calibrationInfotext.Location = new System.Drawing.Point(((Context.LiveView.Width / 2) - (_calibrationInfotext.Size.Width / 2)), 16);
			_calibrationInfotext.Parent = _infoPanel;
		}
		#endregion

		#region Deserialization Stub Classes
		/// <summary>
		/// ToString returns Name, so a list control shows the unit's name.
		/// </summary>
		public class UnitItem
		{
			public string Name { get; set; }
			public LengthUnit Unit { get; set; }

			public override string ToString() { return Name; }
		}
		#endregion

		#region IMeasurementController

		public List<string> ConfigZoomFactors
		{
			get
			{
				return Measurement.Config.SelectedConfiguration.ZoomValues.Select(v => v.Name).ToList();
			}
		}

		public string SelectedConfiguration
		{
			get
			{
				return Measurement.Config.SelectedConfiguration.Name;
			}
			set
			{
				// An unknown name is ignored. Otherwise the configuration is applied, and the unit
				// and configuration combos are moved in code with the skip flag set, so the combo
				// handler only raises ConfigurationChanged.
				var newConfig = Measurement.Config.Configurations.FirstOrDefault(c => c.Name == value);
				if (newConfig != null)
				{
					skip_ConfigSelectedIndexChanged = true;
					
					Measurement.Config.SelectedConfiguration = newConfig;

					var index_Unit = _cboMeasurementUnit.Items.OfType<LengthUnit>().ToList().FindIndex(u => u == Measurement.Config.SelectedConfiguration.Unit);
					if (index_Unit != _cboMeasurementUnit.SelectedIndex)
					{
						_cboMeasurementUnit.SelectedIndex = index_Unit;
					}

					var i = _cboConfigurations.Items.OfType<string>().ToList().FindIndex(u => u == newConfig.Name);
					if (i != _cboConfigurations.SelectedIndex)
					{
						_cboConfigurations.SelectedIndex = i;
					}
					skip_ConfigSelectedIndexChanged = false;
				}
			}
		}

		private bool _showMagnificationConfigControls = true;
		public bool ShowMagnificationConfigControls
		{
			get
			{
				return _showMagnificationConfigControls;
			}
			set
			{
				_showMagnificationConfigControls = value;
			}
		}
		
		private volatile bool _HardnessAvailable = true;
		/// <summary>
		/// Also switches the engine's microscopy measurement. The hardness button exists only when
		/// this is true as InitializeComponent runs.
		/// </summary>
		public bool HardnessAvailable
		{
			get
			{
				return _HardnessAvailable;
			}
			set
			{
				_HardnessAvailable = value;
				Measurement.MicroscopyMeasureEnabled = value;
			}
		}
		
		/// <summary>
		/// Unknown names are ignored; the zoom combo is not changed here.
		/// </summary>
		public string SelectedZoomFactor
		{
			get
			{
				return Measurement.Config.SelectedConfiguration.SelectedZoomFactor.Name;
			}
			set
			{
				var z = Measurement.Config.SelectedConfiguration.ZoomValues.FirstOrDefault(zv => zv.Name == value);
				if (z != null)
				{
					Measurement.Config.SelectedConfiguration.SelectedZoomFactor = z;
				}
			}
		}
		#endregion

		/// <summary>
		/// Builds the ribbon. Tab and group names come from localization, or from MeasurementTab
		/// when a custom tab is enabled. The calibration button goes on the configuration tab but
		/// also joins _toolButtons, so it takes part in tool selection. Every tool button's click
		/// unchecks the others and sets SelectedToolType from its Tag. Undo and redo are built only
		/// when InitUndoRedoButtons is set. An exception stops the build at that point and is
		/// logged.
		/// </summary>
		public void InitializeComponent()
		{
			#region menu and ribbon
			MENU.TabConfig = Localization.PluginMeasurement_TabConfig;
			MENU.Tab = CustomMeasureTabTabEnabled ? MeasurementTab : Localization.PluginMeasurement_Tab;
			MENU.GroupTools = Localization.PluginMeasurement_GroupTools;
			MENU.GroupView = Localization.PluginMeasurement_GroupView;
			MENU.GroupEdit = Localization.PluginMeasurement_GroupEdit;
			try
			{
				var configTab = this.ConfigTab;

				#region containers
				if (InitUndoRedoButtons)
				{
					editContainer = Context.AddMenuContainer(MENU.Tab, MENU.GroupEdit, "Edit");
					editContainer.VerticalLayout = false;
					editContainer.CenterAlignmentEnabled = true;
				}

				configContainer = Context.AddMenuContainer(configTab, MENU.GroupConfig, "ConfigContainer");
				configContainer.VerticalLayout = true;
				configContainer.CenterAlignmentEnabled = true;

				toolsContainer = Context.AddMenuContainer(MENU.Tab, MENU.GroupTools, "Tools");
				toolsContainer.VerticalLayout = false;


				filerContainer = Context.AddMenuContainer(MENU.Tab, MENU.GroupView, "File");

				settingsContainer = Context.AddMenuContainer(MENU.Tab, MENU.GroupView, "Settings");

				viewContainer = Context.AddMenuContainer(MENU.Tab, MENU.GroupView, "View");
				#endregion

				#region view/file
				_cmdLoadObjects = Context.AddMenuButton(MENU.Tab, MENU.GroupView, "Load Objects");
				_cmdLoadObjects.Image = new System.Drawing.Bitmap(this.GetType(), "images.load.png");
				_cmdLoadObjects.ButtonImagePosition = ImagePosition.TextOnly;
				_cmdLoadObjects.Text = "Load Objects";
				_cmdLoadObjects.Click += _cmdLoadObjects_Click;

				_cmdSaveObjects = Context.AddMenuButton(MENU.Tab, MENU.GroupView, "Save Objects");
				_cmdSaveObjects.Image = new System.Drawing.Bitmap(this.GetType(), "images.save.png");
				_cmdSaveObjects.ButtonImagePosition = ImagePosition.TextOnly;
				_cmdSaveObjects.Text = "Save Objects";
				_cmdSaveObjects.Click += _cmdSaveObjects_Click;

				_cmdClearObjects = Context.AddMenuButton(MENU.Tab, MENU.GroupView, "Delete Objects");
				_cmdClearObjects.Image = new System.Drawing.Bitmap(this.GetType(), "images.delete.png");
				_cmdClearObjects.ButtonImagePosition = ImagePosition.TextOnly;
				_cmdClearObjects.Text = "Delete Objects";
				_cmdClearObjects.Click += _cmdClearObjects_Click;

				filerContainer.AddItem(this._cmdLoadObjects);
				filerContainer.AddItem(this._cmdSaveObjects);
				filerContainer.AddItem(this._cmdClearObjects);

				// Settings

				_cmdAppearance = Context.AddMenuButton(MENU.Tab, MENU.GroupTools, "Appearance");
				_cmdAppearance.Image = new System.Drawing.Bitmap(this.GetType(), "images.appearance2.png");
				_cmdAppearance.Text = "Appearance";
				_cmdAppearance.ButtonImagePosition = ImagePosition.TextOnly;
				_cmdAppearance.Click += _cmdAppearance_Click;

				_cmdShowDialog = Context.AddMenuButton(MENU.Tab, MENU.GroupTools, "Measured Values");
				_cmdShowDialog.Image = new System.Drawing.Bitmap(this.GetType(), "images.table2.png");
				_cmdShowDialog.Text = "Measured Values";
				_cmdShowDialog.ButtonImagePosition = ImagePosition.TextOnly;
				_cmdShowDialog.Click += _cmdShowDialog_Click;

				_cmdExportCSV  = Context.AddMenuButton(MENU.Tab, MENU.GroupTools, "Export .CSV");
				_cmdExportCSV.Image = new System.Drawing.Bitmap(this.GetType(), "images.csv.png");
				_cmdExportCSV.Text = "Export .CSV";
				_cmdExportCSV.ButtonImagePosition = ImagePosition.TextOnly;
				_cmdExportCSV.Click += _cmdExportCSV_Click;

				settingsContainer.AddItem(this._cmdAppearance);
				settingsContainer.AddItem(this._cmdShowDialog);
				settingsContainer.AddItem(this._cmdExportCSV);

				// view tab
				_chkOverlay = Context.AddMenuCheckBox(MENU.Tab, MENU.GroupView, "Overlay");
				_chkOverlay.Checked = true;
				_chkOverlay.CheckedChanged += _chkOverlay_CheckedChanged;

				_chkScale = Context.AddMenuCheckBox(MENU.Tab, MENU.GroupView, "Scaling");
				_chkScale.Checked = false;
				_chkScale.CheckedChanged += chkScale_CheckedChanged;

				_chkText = Context.AddMenuCheckBox(MENU.Tab, MENU.GroupView, "Text Annotations");
				_chkText.Checked = true;
				_chkText.CheckedChanged += _chkText_CheckedChanged;

				viewContainer.AddItem(this._chkOverlay);
				viewContainer.AddItem(this._chkScale);
				viewContainer.AddItem(this._chkText);

				// configuration tab
				_cboConfigurations = Context.AddMenuComboBox(configTab, MENU.GroupConfig, "Configurations");
				_cboConfigurations.SelectedIndexChanged += _cboConfigurations_SelectedIndexChanged;

				_cboZoom = Context.AddMenuComboBox(configTab, MENU.GroupConfig, "Zoom");
				_cboZoom.SelectedIndexChanged += _cboZoom_SelectedIndexChanged;

				_cboMeasurementUnit = Context.AddMenuComboBox(configTab, MENU.GroupConfig, "Unit of Measurement");
				_cboMeasurementUnit.Items.AddRange(Enum.GetValues(typeof(LengthUnit)).OfType<object>().ToArray());
				_cboMeasurementUnit.SelectedIndexChanged += _cboMeasurementUnito_SelectedIndexChanged;

				_cmdConfigurations = Context.AddMenuButton(configTab, "test", "Configuration");
				_cmdConfigurations.Image = new System.Drawing.Bitmap(this.GetType(), "images.config.png");
				_cmdConfigurations.ButtonImagePosition = ImagePosition.ImageOnly;
				_cmdConfigurations.Text = "Configuration";
				_cmdConfigurations.Click += _cmdConfigurations_Click;

				_cmdCalibration = Context.AddMenuButton(configTab, "test", "Calibration");
				_cmdCalibration.Image = new System.Drawing.Bitmap(this.GetType(), "images.calib.png");
				_cmdCalibration.ButtonImagePosition = ImagePosition.ImageOnly;
				_cmdCalibration.Text = "Calibration";
				_cmdCalibration.AutoCheckOnClick = true;
				_cmdCalibration.Tag = ToolType.Calibration;
				_toolButtons.Add(_cmdCalibration);

				configContainer.AddItem(this._cboConfigurations);
				configContainer.AddItem(this._cboZoom);
				configContainer.AddItem(this._cboMeasurementUnit);

		#region Messurement Ribbonbar
		_cmdSelect = CreateToolButton("Select", "images.select.png", ToolType.Select);

		_cmdLine = CreateToolButton("Line", "images.ruler1.png", ToolType.Line);
		_cmdMultiline = CreateToolButton("Multiline", "images.kruler.png", ToolType.Multiline);

		_cmdPolygon = CreateToolButton("Polygon", "images.polygon.png", ToolType.Polygon);
		_cmdRectangle = CreateToolButton("Rectangle", "images.rectangle.png", ToolType.Rectangle);
		_cmdLinePointDistance = CreateToolButton("Line-Point", "images.line_point.png", ToolType.LinePointDistance);

		_cmdCircle = CreateToolButton("Circle", "images.circle.png", ToolType.Circle);
		_cmd3PointCircle = CreateToolButton("3-Point-Circle", "images.circle2.png", ToolType.Circle3Point);

		_cmdAngle = CreateToolButton("Angle", "images.angle.png", ToolType.Angle);
		_cmdArc = CreateToolButton("3-Point-Arc", "images.arc.png", ToolType.Arc3Point);

		if (this.HardnessAvailable)
		{
			_cmdHardness = CreateToolButton("Hardness", "images.hardness.png", ToolType.Hardness);
		}

		_cmdArrow = CreateToolButton("Arrow", "images.arrow.png", ToolType.Arrow);
		_cmdAnnotation = CreateToolButton("Annotation", "images.annotation.png", ToolType.Annotation);
		_cmdEraser = CreateToolButton("Eraser", "images.eraser.png", ToolType.Eraser);


		foreach (var button in _toolButtons)
		{
			if (button != _cmdCalibration)
			{
				toolsContainer.AddItem(button);
			}
			button.Click += (s, e) =>
			{
				foreach (var b in _toolButtons)
				{
					b.Checked = false;
				}
				button.Checked = true;
				SelectedToolType = (ToolType)button.Tag;
			};
		}
		toolsContainer.CenterAlignmentEnabled = true;
		#endregion

		if (InitUndoRedoButtons)
		{
			_cmdUndo = Context.AddMenuButton(MENU.Tab, MENU.GroupEdit, "Undo");
			_cmdUndo.Image = new System.Drawing.Bitmap(this.GetType(), "images.undo.png");
			_cmdUndo.Click += _cmdUndo_Click;
			_cmdUndo.Enabled = false;

			_cmdRedo = Context.AddMenuButton(MENU.Tab, MENU.GroupEdit, "Redo");
			_cmdRedo.Image = new System.Drawing.Bitmap(this.GetType(), "images.redo.png");
			_cmdRedo.Click += _cmdRedo_Click;
			_cmdRedo.Enabled = false;

			editContainer.AddItem(this._cmdUndo);
			editContainer.AddItem(this._cmdRedo);
		}
				#endregion
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
			}
			#endregion
		}

		/// <summary>
		/// Creates an image-only tool button in the tools group. Its Tag holds the ToolType, which
		/// the click handler and the SelectedToolType setter rely on, and it is added to
		/// _toolButtons so the check states stay in step.
		/// </summary>
		private IMenuButton CreateToolButton(string name, string image, ToolType tooltype)
		{
			IMenuButton button = Context.AddMenuButton(MENU.Tab, MENU.GroupTools, name);
			button.Image = new System.Drawing.Bitmap(this.GetType(), image);
			button.AutoCheckOnClick = true;
			button.Tag = tooltype;
			button.ButtonImagePosition = ImagePosition.ImageOnly;
			_toolButtons.Add(button);
			return button;
		}

	}
}
