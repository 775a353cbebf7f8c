/*
 * Declares the services the host gives each plugin. For the live view it covers transform state,
 * size and origin, conversion between data and window points, key and overlay-render events,
 * snapshots and transformed images. It also covers menu building, the capture device and its
 * change events, application paths and controls, and letting one plugin take capture. Further
 * members save images and keep a name-keyed store of external values. PluginManager keeps the
 * instance passed to OnLoad or UpdatePlugins in its Context property and hands it to each
 * factory's CreateInstance.
 */
using ImageSource;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BRARERIX.Image;
using UnitsNet;
using UnitsNet.Units;

namespace PluginInterface
{
    public interface IPluginContext
    {
        List<IPlugin> EnabledPlugins { get; } //플러그인 목록
        event EventHandler LiveViewTransformChanged;
        event EventHandler<RenderOverlayEventArgs> LiveViewRenderOverlay;
        event EventHandler<KeyEventArgs> LiveViewKeyDown;
        event EventHandler<KeyEventArgs> LiveViewKeyUp;

        Bitmap SnapImage();

        float LiveViewAngle { get; }
        float LiveViewZoomfactor { get; }
        bool LiveViewHFlip { get; }
        bool LiveViewVFlip { get; }
        PointF DataPointFromWindowPoint(PointF p);
        PointF WindowPointFromDataPoint(PointF p);

        Size LiveViewSize { get; }
        PointF LiveViewOrigin { get; }
        #region Menus

        /// <summary>
        /// Menu members address controls by tab, group and control name. Each Add method returns
        /// one of this assembly's IMenu wrapper interfaces, except AddMenuPanel, which returns a
        /// plain WinForms Panel.
        /// </summary>
        void SetMenuEnabled(string tabName, bool enabled);

        void SetMenuItemEnabled(string itemName, bool enabled);

        void RemoveMenuItem(string itemName);

        void ClearMenu(string tabName, string groupName);

        IMenuTextBox AddMenuTextBox(string tabName, string groupName, string controlName);
        IMenuLabel AddMenuLabel(string tabName, string groupName, string controlName);

        IMenuButton AddMenuButton(string tabName, string groupName, string controlName);
        IMenuSliderButton AddMenuButtonSlider(string tabName, string groupName, string controlName);
        IMenuAbsSliderButton AddMenuButtonAbsoluteSlider(string tabName, string groupName, string controlName);

        IMenuListButton AddMenuButtonList(string tabName, string groupName, string controlName);

        IMenuCheckBox AddMenuCheckBox(string tabName, string groupName, string controlName);
        IMenuComboBox AddMenuComboBox(string tabName, string groupName, string controlName);
        IMenuContainer AddMenuContainer(string tabName, string groupName, string controlName);

        Panel AddMenuPanel(string tabName, string groupName, string controlName);
        #endregion

        VideoCaptureDevice Device { get; }
        event EventHandler DeviceChange;
        event EventHandler DeviceChanged;

        string CommonApplicationData { get; }
        string ProgramName { get; }
        string ProgramPath { get; }

        Control MainForm { get; }
        Control LiveView { get; }

        ImageDescriptor GetTransformedImage();
        IPlugin SetCapture(IPlugin plugin);
        IPlugin CapturedPlugin { get; }

        void SaveImage(Bitmap img, string filename);
        DialogResult ShowSaveImageDialog(ref string filename);

        /// <summary>
        /// External values are keyed by name. One overload takes a PropertyInfo and an object, the
        /// other takes a plain value, and GetExternalValue reads by the same name.
        /// </summary>
        void SetExternalValue(string name, PropertyInfo info, object ctx);

        void SetExternalValue(string name, object value);

        object GetExternalValue(string name);
    }
}
