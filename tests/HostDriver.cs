using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PluginInterface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the example host with the real plug-in and acts on it as a user does: menu clicks,
    /// clicks and keys on the live view.
    /// </summary>
    sealed class HostDriver : IDisposable
    {
        static bool linked;

        public static readonly string AppData = Path.Combine(Path.GetTempPath(), "measurement-host-tests");

        // Each run starts without the settings an earlier run left.
        static HostDriver()
        {
            if (Directory.Exists(AppData))
                Directory.Delete(AppData, true);
        }

        public HostDriver(string imageFile = null)
        {
            // PluginManager looks in <exe folder>/Plugins; under the test runner the exe is the
            // runner's test host, so that folder is pointed at the one the build fills here.
            string plugins = Path.Combine(Application.StartupPath, "Plugins");
            if (!linked)
                System.Diagnostics.Process.Start("ln", "-sfn \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins") + "\" \"" + plugins + "\"").WaitForExit();
            linked = true;
            Form = new Host.HostForm(imageFile, AppData);
            Form.Show();
            Application.DoEvents();
        }

        public Host.HostForm Form { get; private set; }

        public Control LiveView { get { return Form.LiveView; } }

        public T Find<T>(string name) where T : Control
        {
            return Form.Controls.Find(name, true).OfType<T>().First();
        }

        /// <summary>
        /// Clicks the host's menu item (or any control) of that name.
        /// </summary>
        public void ClickMenu(string name)
        {
            Raise(Find<ButtonBase>(name), "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// Picks the tool by its button and clicks the points.
        /// </summary>
        public void Measure(string tool, params PointF[] clicks)
        {
            ClickMenu(tool);
            foreach (var p in clicks)
                Click(p);
        }

        public void Move(PointF dataPoint)
        {
            PointF p = Form.WindowPointFromDataPoint(dataPoint);
            Raise(LiveView, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, (int)Math.Round(p.X), (int)Math.Round(p.Y), 0));
        }

        /// <summary>
        /// Moves to the point and clicks there (down, up, click), in image data coordinates.
        /// </summary>
        public void Click(PointF dataPoint, MouseButtons button = MouseButtons.Left)
        {
            Move(dataPoint);
            PointF p = Form.WindowPointFromDataPoint(dataPoint);
            var args = new MouseEventArgs(button, 1, (int)Math.Round(p.X), (int)Math.Round(p.Y), 0);
            Raise(LiveView, "OnMouseDown", args);
            Raise(LiveView, "OnMouseUp", args);
            Raise(LiveView, "OnMouseClick", args);
            Application.DoEvents();
        }

        public void Drag(PointF from, PointF to)
        {
            Move(from);
            PointF a = Form.WindowPointFromDataPoint(from), b = Form.WindowPointFromDataPoint(to);
            Raise(LiveView, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, (int)a.X, (int)a.Y, 0));
            Raise(LiveView, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, (int)b.X, (int)b.Y, 0));
            Raise(LiveView, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, (int)b.X, (int)b.Y, 0));
            Application.DoEvents();
        }

        public void Key(Keys keyData, bool up = true)
        {
            Raise(LiveView, "OnKeyDown", new KeyEventArgs(keyData));
            if (up)
                Raise(LiveView, "OnKeyUp", new KeyEventArgs(keyData & Keys.Modifiers));
        }

        /// <summary>
        /// Runs open(), which shows a modal dialog, and acts on that dialog once it is up; act
        /// must close it.
        /// </summary>
        public static void Modal<T>(Action open, Action<T> act) where T : Form
        {
            EventHandler idle = null;
            idle = (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog == null || !dialog.Visible)
                    return;
                Application.Idle -= idle;
                act(dialog);
            };
            Application.Idle += idle;
            open();
            Application.Idle -= idle;
        }

        /// <summary>
        /// Runs open(), which shows a file dialog, and answers it with the path; a message box
        /// shown after it is answered with the button of that text.
        /// </summary>
        public static void FileDialog(Action open, string path, string messageBoxAnswer = null)
        {
            EventHandler idle = (s, e) =>
            {
                foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    if (dialog.GetType().Name == "DialogForm" && path != null)
                    {
                        dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                        path = null;
                        Click(dialog.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open"));
                    }
                    else if (dialog.GetType().Name.Contains("MessageBox"))
                        Click(dialog.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == messageBoxAnswer));
                }
            };
            Application.Idle += idle;
            open();
            Application.Idle -= idle;
        }

        public static T Child<T>(Control parent, string name) where T : Control
        {
            return parent.Controls.Find(name, true).OfType<T>().First();
        }

        public static void Click(Control control)
        {
            Raise(control, "OnClick", EventArgs.Empty);
        }

        static void Raise(Control control, string method, EventArgs args)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }
}
