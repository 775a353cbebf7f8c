/*
 * Draws a GraphicsGui gadget tree onto a WinForms panel. MyGui is bound to the panel, and the
 * gadgets are parented to one MyPanel that is added as the top-level gadget. Every Paint of the
 * panel clears the GDIRenderer, renders the gadgets and flips. A 50 ms timer steps the progress
 * bar and invalidates the view, which is what drives repainting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GraphicsGui;
using PluginMeasurement;

// A panel with a label, a text box to type into (click it first) and a progress bar, drawn by
// GraphicsGui through the plug-in's GDI renderer.
static class Program
{
    [STAThread]
    static void Main()
    {
        var form = new Form { Text = "GraphicsGui example", ClientSize = new Size(420, 240) };
        var view = new Panel { Dock = DockStyle.Fill, BackColor = Color.Black };
        form.Controls.Add(view);
        MyGui.Init(view);

        var panel = new MyPanel { Location = new Point(20, 20), Size = new Size(360, 180), BackColor = Color.FromArgb(200, 40, 60, 90) };
        new MyLabel("Type below:") { Location = new Point(10, 10), AutoSize = true }.Parent = panel;
        new MyTextBox("hello") { Location = new Point(10, 50), BackColor = Color.White, Color = Color.Black, BorderEnabled = true }.Parent = panel;
        var progress = new MyProgressBar("Progress") { Location = new Point(10, 140), Size = new Size(300, 20), BorderEnabled = true, BorderColor = Color.White, Color = Color.LimeGreen };
        progress.Parent = panel;
        MyGui.AddGadget(panel);

        var renderer = new GDIRenderer();
        renderer.Init(view);
        // Forwards each new client size to the renderer, as HostForm does before drawing.
        view.Resize += (s, e) => renderer.NotifyResize(view.ClientSize);
        view.MouseDown += (s, e) => view.Focus();
        view.Paint += (s, e) =>
        {
            renderer.Cls();
            MyGui.Render(renderer);
            renderer.Flip(e);
        };
        var timer = new Timer { Interval = 50 };
        // The value rises by one per tick and wraps from 100 back to 0, since (100 + 1) % 101 is
        // 0.
        timer.Tick += (s, e) => { progress.Value = (progress.Value + 1) % 101; view.Invalidate(); };
        timer.Start();
        Application.Run(form);
    }
}
