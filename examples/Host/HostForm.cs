/*
 * Hosts the measurement plug-ins in a WinForms window and implements IPluginContext for them. The
 * constructor builds the host buttons and the live view, loads the plug-ins through PluginManager,
 * takes the renderer from a plug-in assembly and opens the image device. A timer then repaints the
 * view and refreshes the external values every 50 ms. Each paint draws the rotated and flipped
 * frame centred in the view, then lets plug-ins draw overlays through LiveViewRenderOverlay and
 * lets MyGui draw its gadgets. Mouse events go to every enabled plug-in, key events are raised as
 * context events, and the point conversions keep plug-in coordinates in frame pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRARERIX.Image;
using GraphicsGui;
using ImageSource;
using PluginInterface;
using Rendering;

namespace Host
{
    /// <summary>
    /// The host's part for the plug-ins: menus on tab pages, a live view of the camera stand-in's
    /// frame with rotate and flip, mouse and key forwarding, overlay rendering and a snapshot.
    /// </summary>
    public class HostForm : Form, IPluginContext
    {
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Top, Height = 190 };
        private readonly FlowLayoutPanel _hostBar = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        private readonly Label _externalValues = new Label { AutoSize = true, Padding = new Padding(6) };
        private readonly LiveViewControl _liveView = new LiveViewControl { Dock = DockStyle.Fill, BackColor = Color.Black };
        /// <summary>
        /// Tab pages are created on first use by TabPanel and are looked up here by tab name.
        /// </summary>
        private readonly Dictionary<string, FlowLayoutPanel> _tabPanels = new Dictionary<string, FlowLayoutPanel>();
        /// <summary>
        /// Getters registered through SetExternalValue and run on demand by GetExternalValue; a
        /// later registration under the same name replaces the earlier one.
        /// </summary>
        private readonly Dictionary<string, Func<object>> _externalValueGetters = new Dictionary<string, Func<object>>();
        private readonly Timer _timer = new Timer { Interval = 50 };
        private IRenderer _renderer;
        private Size _rendererSize;
        /// <summary>
        /// Always 0, 90, 180 or 270, because Rotate is its only writer; TransformedFrame uses it as
        /// an index into its rotation table, and DataSize swaps width and height at 90 and 270.
        /// </summary>
        private float _angle;
        private bool _hFlip, _vFlip;

        public HostForm(string imageFile, string commonApplicationData = null)
        {
            // Without an explicit folder, a MeasurementHost folder under the user's local
            // application data is used; CreateDirectory does nothing if the folder already exists.
            CommonApplicationData = commonApplicationData ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MeasurementHost");
            Directory.CreateDirectory(CommonApplicationData);

            Text = "Measurement host";
            ClientSize = new Size(900, 720);
            AddHostButton("Rotate left", () => Rotate(-90));
            AddHostButton("Rotate right", () => Rotate(90));
            AddHostButton("Flip H", () => { _hFlip = !_hFlip; TransformChanged(); });
            AddHostButton("Flip V", () => { _vFlip = !_vFlip; TransformChanged(); });
            AddHostButton("Save snapshot with overlay", SaveSnapshotWithDialog);
            AddHostButton("Open image…", OpenImageWithDialog);
            AddHostButton("Disconnect camera", () => Device.Lose());
            _hostBar.Controls.Add(_externalValues);
            // The Fill view is added before the docked tab strip and button bar, so it takes only
            // the space those two leave.
            Controls.Add(_liveView);
            Controls.Add(_tabs);
            Controls.Add(_hostBar);

            _liveView.Paint += LiveView_Paint;
            // Every mouse event goes to each enabled plug-in in turn, and ForEachPlugin then
            // invalidates the view so changes show at once.
            _liveView.MouseMove += (s, e) => ForEachPlugin(p => p.OnMouseMove(e));
            _liveView.MouseDown += (s, e) => ForEachPlugin(p => p.OnMouseDown(e));
            _liveView.MouseUp += (s, e) => ForEachPlugin(p => p.OnMouseUp(e));
            _liveView.MouseClick += (s, e) => ForEachPlugin(p => p.OnMouseClick(e));
            _liveView.MouseDoubleClick += (s, e) => ForEachPlugin(p => p.OnMouseDoubleClick(e));
            // Keys are not passed to plug-ins directly; a plug-in that needs them subscribes to
            // LiveViewKeyDown or LiveViewKeyUp.
            _liveView.KeyDown += (s, e) => LiveViewKeyDown?.Invoke(this, e);
            _liveView.KeyUp += (s, e) => LiveViewKeyUp?.Invoke(this, e);
            _timer.Tick += (s, e) => { _liveView.Invalidate(); ShowExternalValues(); };

            // Plug-ins are loaded before MyGui and the renderer are set up, because the renderer
            // type is looked up in the loaded plug-ins' assemblies.
            PluginManager.Init("en");
            PluginManager.OnLoad(this);
            MyGui.Init(_liveView);
            // The renderer is the plug-in's own GDI renderer.
            var rendererType = EnabledPlugins.Select(p => p.GetType().Assembly.GetType("PluginMeasurement.GDIRenderer")).FirstOrDefault(t => t != null);
            // If no enabled plug-in's assembly defines PluginMeasurement.GDIRenderer, rendererType
            // is null and CreateInstance throws.
            _renderer = (IRenderer)Activator.CreateInstance(rendererType);
            _renderer.Init(_liveView);

            // The device is in place before the timer starts, because each paint reads
            // Device.Frame.
            ChangeDevice(imageFile);
            _timer.Start();
        }

        /// <summary>
        /// Gives the plug-ins a camera stand-in that serves the image file (or a generated frame).
        /// </summary>
        public void ChangeDevice(string imageFile)
        {
            // DeviceChange is raised while the old device is still set, and DeviceChanged is
            // raised once the new one is, so subscribers can release the old device and then pick
            // up the new one.
            DeviceChange?.Invoke(this, EventArgs.Empty);
            Device = new VideoCaptureDevice(imageFile);
            DeviceChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AddHostButton(string text, Action action)
        {
            var button = new Button { Name = text, Text = text, AutoSize = true };
            button.Click += (s, e) => action();
            _hostBar.Controls.Add(button);
        }

        private void ForEachPlugin(Action<IPlugin> action)
        {
            EnabledPlugins.ForEach(action);
            _liveView.Invalidate();
        }

        private void Rotate(int degrees)
        {
            // Adding 360 keeps the sum non-negative before the modulo: from 0, rotating left gives
            // (0 - 90 + 360) % 360 = 270, and rotating right from 270 gives 720 % 360 = 0.
            _angle = ((int)_angle + degrees + 360) % 360;
            TransformChanged();
        }

        private void TransformChanged()
        {
            // The event runs before the repaint is queued, so subscribers have updated their state
            // by the time the next paint runs.
            LiveViewTransformChanged?.Invoke(this, EventArgs.Empty);
            _liveView.Invalidate();
        }

        private void ShowExternalValues()
        {
            // A name with no registered getter shows an empty value, since GetExternalValue
            // returns null for it.
            _externalValues.Text = string.Join("   ", new[] { "CurrentDPI", "CurrentUnit", "CurrentDotsPerUnit" }
                .Select(n => n + ": " + GetExternalValue("PluginMeasurement." + n)));
        }

        /// <summary>
        /// The camera frame rotated and flipped as the live view shows it.
        /// </summary>
        private Bitmap TransformedFrame()
        {
            // The clone leaves Device.Frame itself unchanged; the caller owns the returned bitmap
            // and must dispose it.
            var frame = (Bitmap)Device.Frame.Clone();
            RotateFlipType[] rotations = { RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate90FlipNone, RotateFlipType.Rotate180FlipNone, RotateFlipType.Rotate270FlipNone };
            // _angle / 90 maps 0, 90, 180 and 270 to indices 0 to 3; the flips are applied after
            // the rotation, so they act on the axes of the rotated image.
            frame.RotateFlip(rotations[(int)_angle / 90]);
            if (_hFlip)
                frame.RotateFlip(RotateFlipType.RotateNoneFlipX);
            if (_vFlip)
                frame.RotateFlip(RotateFlipType.RotateNoneFlipY);
            return frame;
        }

        private void LiveView_Paint(object sender, PaintEventArgs e)
        {
            // _rendererSize holds the size last passed to the renderer, and it also sizes the view
            // bitmap below.
            if (_liveView.ClientSize != _rendererSize)
                _renderer.NotifyResize(_rendererSize = _liveView.ClientSize);
            _renderer.Cls();
            // The frame is placed into a view-sized image first: Mono's GDI+ ignores the
            // renderer's translation when it draws a texture.
            using (var frame = TransformedFrame())
            using (var view = new Bitmap(_rendererSize.Width, _rendererSize.Height))
            {
                using (var g = Graphics.FromImage(view))
                {
                    // The frame's top-left data point maps to the offset that centres the frame in
                    // the view; for example, a 640×480 frame in an 800×500 view is drawn at (80,
                    // 10).
                    PointF topLeft = WindowPointFromDataPoint(PointF.Empty);
                    g.DrawImage(frame, topLeft.X, topLeft.Y, frame.Width * LiveViewZoomfactor, frame.Height * LiveViewZoomfactor);
                }
                // Renderer state is reset before the view texture is drawn, because overlay
                // handlers receive the renderer and may have changed it during an earlier paint.
                _renderer.Origin = PointF.Empty;
                _renderer.Handle = PointF.Empty;
                _renderer.Alpha = 1f;
                _renderer.Color = Color.White;
                _renderer.Scaling = new SizeF(1, 1);
                _renderer.Rotation = 0;
                _renderer.DrawTexture(_renderer.CreateTexture(view, false), 0, 0);
                // Plug-in overlays draw before MyGui, so the gadgets end up on top; Flip is the
                // last call on the renderer in each paint.
                LiveViewRenderOverlay?.Invoke(this, new RenderOverlayEventArgs(_renderer));
                MyGui.Render(_renderer);
                _renderer.Flip(e);
            }
        }

        /// <summary>
        /// Saves the shown frame with each plug-in's overlay drawn onto it, as PNG.
        /// </summary>
        public void SaveSnapshot(string filename)
        {
            using (var image = TransformedFrame())
            {
                // Only plug-ins with HasOverlay set draw, each onto the frame-sized image, so the
                // PNG carries neither the centring offset nor the MyGui gadgets.
                foreach (var plugin in EnabledPlugins.Where(p => p.HasOverlay))
                    plugin.RenderOverlay(image);
                image.Save(filename, ImageFormat.Png);
            }
        }

        private void SaveSnapshotWithDialog()
        {
            string filename = "snapshot.png";
            // ShowSaveImageDialog writes the chosen path back into filename, and SaveSnapshot runs
            // only on OK.
            if (ShowSaveImageDialog(ref filename) == DialogResult.OK)
                SaveSnapshot(filename);
        }

        private void OpenImageWithDialog()
        {
            using (var dlg = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    ChangeDevice(dlg.FileName);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The timer stops first, so no tick repaints the view or reads external values while
            // the plug-ins are being destroyed.
            _timer.Stop();
            PluginManager.DestroyInstances();
            base.OnFormClosed(e);
        }

        #region IPluginContext

        public List<IPlugin> EnabledPlugins { get { return PluginManager.EnabledPlugins; } }
        public event EventHandler LiveViewTransformChanged;
        public event EventHandler<RenderOverlayEventArgs> LiveViewRenderOverlay;
        public event EventHandler<KeyEventArgs> LiveViewKeyDown;
        public event EventHandler<KeyEventArgs> LiveViewKeyUp;
        public event EventHandler DeviceChange;
        public event EventHandler DeviceChanged;

        public Bitmap SnapImage()
        {
            // Returns a new bitmap on each call, which the caller must dispose.
            return TransformedFrame();
        }

        public float LiveViewAngle { get { return _angle; } }
        /// <summary>
        /// Fixed at a zoom of 1 with an empty origin, because the view never zooms or pans, so the
        /// conversions below reduce to the centring offset.
        /// </summary>
        public float LiveViewZoomfactor { get { return 1f; } }
        public bool LiveViewHFlip { get { return _hFlip; } }
        public bool LiveViewVFlip { get { return _vFlip; } }
        public Size LiveViewSize { get { return _liveView.ClientSize; } }
        public PointF LiveViewOrigin { get { return PointF.Empty; } }

        private SizeF DataSize
        {
            get
            {
                // Without a device the size is empty; at 90 or 270 degrees width and height swap,
                // so a 640×480 format gives 480×640.
                Size size = Device != null ? Device.VideoFormatCurrrent : Size.Empty;
                return _angle == 90 || _angle == 270 ? new SizeF(size.Height, size.Width) : size;
            }
        }

        public PointF WindowPointFromDataPoint(PointF p)
        {
            float zf = LiveViewZoomfactor;
            // Centres the data in the view: at zoom 1, a 480×640 data size in an 800×500 view
            // gives offsets (160, -70), so data point (0, 0) lands at window point (160, -70).
            return new PointF(zf * p.X + (LiveViewSize.Width - DataSize.Width * zf) / 2, zf * p.Y + (LiveViewSize.Height - DataSize.Height * zf) / 2);
        }

        public PointF DataPointFromWindowPoint(PointF p)
        {
            float zf = LiveViewZoomfactor;
            // Exact inverse of WindowPointFromDataPoint: it subtracts the same offsets and divides
            // by the zoom factor, so window point (160, -70) maps back to (0, 0) in that case.
            return new PointF((p.X - (LiveViewSize.Width - DataSize.Width * zf) / 2) / zf, (p.Y - (LiveViewSize.Height - DataSize.Height * zf) / 2) / zf);
        }

        private FlowLayoutPanel TabPanel(string tabName)
        {
            FlowLayoutPanel panel;
            // A name seen for the first time gets a new tab page holding a scrolling flow panel;
            // later calls with the same name return that panel.
            if (!_tabPanels.TryGetValue(tabName, out panel))
            {
                var page = new TabPage(tabName) { Name = tabName };
                panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
                page.Controls.Add(panel);
                _tabs.TabPages.Add(page);
                _tabPanels.Add(tabName, panel);
            }
            return panel;
        }

        private T AddMenuItem<T>(string tabName, T item) where T : IMenuBaseItem
        {
            // Each menu item type passed here must implement IControlItem, or the cast throws; its
            // View is the control placed in the tab.
            Control view = ((IControlItem)item).View;
            TabPanel(tabName).Controls.Add(view);
            // Once a button is used, the keys go to the live view again (Shift, Delete, Ctrl+Z),
            // unless its action gave the focus to a window of its own.
            if (view is ButtonBase)
                view.Click += (s, e) => { if (view.Focused) _liveView.Focus(); };
            return item;
        }

        public void SetMenuEnabled(string tabName, bool enabled)
        {
            // Enables or disables the whole tab's panel, and creates the tab if it does not exist
            // yet.
            TabPanel(tabName).Enabled = enabled;
        }

        public IMenuButton AddMenuButton(string tabName, string groupName, string controlName)
        {
            // groupName is not used, so every item of a tab goes into the tab's single flow panel
            // in call order.
            return AddMenuItem(tabName, new MenuButton(controlName));
        }

        public IMenuCheckBox AddMenuCheckBox(string tabName, string groupName, string controlName)
        {
            return AddMenuItem(tabName, new MenuCheckBox(controlName));
        }

        public IMenuComboBox AddMenuComboBox(string tabName, string groupName, string controlName)
        {
            return AddMenuItem(tabName, new MenuComboBox(controlName));
        }

        public IMenuContainer AddMenuContainer(string tabName, string groupName, string controlName)
        {
            return AddMenuItem(tabName, new MenuContainer(controlName));
        }

        // Menu kinds and members the measurement plug-in does not use.
        public IPlugin SetCapture(IPlugin plugin) { throw new NotSupportedException(); }
        public IPlugin CapturedPlugin { get { throw new NotSupportedException(); } }
        public void SaveImage(Bitmap img, string filename) { throw new NotSupportedException(); }
        public void SetMenuItemEnabled(string itemName, bool enabled) { throw new NotSupportedException(); }
        public void RemoveMenuItem(string itemName) { throw new NotSupportedException(); }
        public void ClearMenu(string tabName, string groupName) { throw new NotSupportedException(); }
        public IMenuTextBox AddMenuTextBox(string tabName, string groupName, string controlName) { throw new NotSupportedException(); }
        public IMenuLabel AddMenuLabel(string tabName, string groupName, string controlName) { throw new NotSupportedException(); }
        public IMenuSliderButton AddMenuButtonSlider(string tabName, string groupName, string controlName) { throw new NotSupportedException(); }
        public IMenuAbsSliderButton AddMenuButtonAbsoluteSlider(string tabName, string groupName, string controlName) { throw new NotSupportedException(); }
        public IMenuListButton AddMenuButtonList(string tabName, string groupName, string controlName) { throw new NotSupportedException(); }
        public Panel AddMenuPanel(string tabName, string groupName, string controlName) { throw new NotSupportedException(); }

        public VideoCaptureDevice Device { get; private set; }
        public string CommonApplicationData { get; private set; }
        public string ProgramName { get { return "Host"; } }
        public string ProgramPath { get { return Application.StartupPath; } }
        public Control MainForm { get { return this; } }
        public Control LiveView { get { return _liveView; } }

        public ImageDescriptor GetTransformedImage()
        {
            using (var frame = TransformedFrame())
            {
                // Locking as 32bpp ARGB gives four bytes per pixel whatever format the frame is
                // stored in, and the copy happens before UnlockBits while Scan0 is still valid.
                var bits = frame.LockBits(new Rectangle(Point.Empty, frame.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                // Data holds Stride × Height bytes with the rows as LockBits lays them out, so a
                // 3×2 frame gives 12 × 2 = 24 bytes.
                var image = new ImageDescriptor { Width = frame.Width, Height = frame.Height, Stride = bits.Stride, Data = new byte[bits.Stride * frame.Height] };
                System.Runtime.InteropServices.Marshal.Copy(bits.Scan0, image.Data, 0, image.Data.Length);
                frame.UnlockBits(bits);
                return image;
            }
        }

        public DialogResult ShowSaveImageDialog(ref string filename)
        {
            using (var dlg = new SaveFileDialog { FileName = filename, Filter = "PNG (*.png)|*.png" })
            {
                var result = dlg.ShowDialog(this);
                // filename is updated even when the dialog is cancelled, so callers must check the
                // result before using it.
                filename = dlg.FileName;
                return result;
            }
        }

        public void SetExternalValue(string name, PropertyInfo info, object ctx)
        {
            // The property is read each time the value is requested, so the current value is
            // shown; the other overload keeps the value it was given.
            _externalValueGetters[name] = () => info.GetValue(ctx, null);
        }

        public void SetExternalValue(string name, object value)
        {
            _externalValueGetters[name] = () => value;
        }

        public object GetExternalValue(string name)
        {
            Func<object> getter;
            return _externalValueGetters.TryGetValue(name, out getter) ? getter() : null;
        }

        #endregion
    }

    /// <summary>
    /// The live view: double-buffered, takes the keyboard focus when clicked.
    /// </summary>
    class LiveViewControl : Control
    {
        public LiveViewControl()
        {
            // Selectable lets the control hold keyboard focus, so it receives KeyDown and KeyUp.
            // The paint styles make it paint itself into an off-screen buffer without a separate
            // background erase.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus on any mouse press sends later keys to this control, and from there to
            // the LiveViewKeyDown and LiveViewKeyUp events.
            Focus();
            base.OnMouseDown(e);
        }
    }
}
