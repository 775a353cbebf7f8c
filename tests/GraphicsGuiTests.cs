/*
 * Exercises MyGui gadgets: queued adds and removals, layer order, disposal, mouse routing and
 * dragging, focus and typing, auto-sizing and alignment, progress-bar fill, and fading. Every
 * render goes through one static GDIRenderer over a 300 by 200 bitmap. The bitmap is cleared to
 * black first, so pixel checks see only what the gadgets drew. Each test's constructor passes a
 * fresh Control to MyGui.Init, and keystrokes reach that control through its protected OnKeyDown.
 * Mouse input is fed straight into MyGui's handlers with arguments built by At.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GraphicsGui;
using PluginMeasurement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// GraphicsGui's gadget rules through MyGui, drawn by the plug-in's GDI renderer into a bitmap.
    /// </summary>
    public class GraphicsGuiTests
    {
        // MyGui keeps the last renderer and resets gadgets back to it, so it stays alive.
        static readonly Bitmap _bitmap = new Bitmap(300, 200);
        static readonly GDIRenderer _renderer = GDIRenderer.FromImage(_bitmap);
        readonly Control _view = new Control();

        public GraphicsGuiTests()
        {
            MyGui.Init(_view);
        }

        void Render()
        {
            // Clearing before each render keeps pixels from an earlier frame out of the checks.
            using (var g = Graphics.FromImage(_bitmap))
                g.Clear(Color.Black);
            MyGui.Render(_renderer);
        }

        static MouseEventArgs At(int x, int y, MouseButtons button = MouseButtons.None)
        {
            return new MouseEventArgs(button, 1, x, y, 0);
        }

        [Fact]
        public void GadgetsAreAddedAndRemovedOnRenderInLayerOrder()
        {
            // AddGadget only queues the gadgets. Controls stays empty until Render applies the
            // queue and orders by layer, lowest first.
            var top = new MyLabel("top") { Layer = int.MaxValue };
            var bottom = new MyLabel("bottom") { Layer = int.MinValue };
            MyGui.AddGadget(top);
            MyGui.AddGadget(bottom);
            Assert.Empty(MyGui.Controls);
            Render();
            Assert.Equal(new[] { bottom, top }, MyGui.Controls);

            // Clearing Parent queues a removal as well, so the count stays 2 until the next
            // Render.
            top.Parent = null;
            Assert.Equal(2, MyGui.Controls.Count);
            Render();
            Assert.Equal(new[] { bottom }, MyGui.Controls);
        }

        [Fact]
        public void DisposingAGadgetDisposesItsChildren()
        {
            var panel = new MyPanel();
            new MyLabel("a").Parent = panel;
            new MyLabel("b").Parent = panel;
            Render();
            // Disposing the panel also disposes its two labels, and the next render leaves the
            // panel with no children.
            panel.Dispose();
            Render();
            Assert.Empty(panel.Controls);

            var picture = new MyPictureBox();
            using (var image = new Bitmap(4, 4))
                picture.Image = image;
            picture.Image = null;
            Assert.Null(picture.Image);
        }

        [Fact]
        public void MouseIsRoutedToTheGadgetUnderItAndDragsDragableOnes()
        {
            // The label sits at (15,15) to (65,35) on screen, so (20,20) hits it and (150,80) is
            // inside the panel but outside the label.
            var panel = new MyPanel { Location = new Point(10, 10), Size = new Size(200, 100) };
            var label = new MyLabel("label") { Location = new Point(5, 5), Size = new Size(50, 20), AutoSize = false, Dragable = true };
            label.Parent = panel;
            MyGui.AddGadget(panel);
            Render();
            string events = "";
            label.MouseEnter += (s, e) => events += "enter ";
            label.MouseLeave += (s, e) => events += "leave ";
            label.MouseDown += (s, e) => events += "down ";
            label.MouseClick += (s, e) => events += "click ";

            // Moving in, out and back in fires enter, leave and enter. Button down and up then
            // fire down and click, and the click gives the label focus.
            MyGui.OnMouseMove(null, At(20, 20));
            MyGui.OnMouseMove(null, At(150, 80));
            MyGui.OnMouseMove(null, At(20, 20));
            MyGui.OnMouseDown(null, At(20, 20, MouseButtons.Left));
            MyGui.OnMouseUp(null, At(20, 20, MouseButtons.Left));
            Assert.Equal("enter leave enter down click ", events);
            Assert.True(label.Focus);

            // A left-button move from (20,20) to (60,50) drags the label by (40,30), from (5,5) to
            // (45,35). Button up ends the drag, which the next plain move confirms.
            MyGui.OnMouseDown(null, At(20, 20, MouseButtons.Left));
            MyGui.OnMouseMove(null, At(60, 50, MouseButtons.Left));
            Assert.True(MyGui.IsDragging);
            Assert.Equal(new Point(45, 35), label.Location);
            MyGui.OnMouseUp(null, At(60, 50, MouseButtons.Left));
            MyGui.OnMouseMove(null, At(61, 50));
            Assert.False(MyGui.IsDragging);
        }

        [Fact]
        public void FocusedTextBoxTakesTypingAndBack()
        {
            var box = new MyTextBox("ab") { Location = new Point(10, 10) };
            MyGui.AddGadget(box);
            Render();
            MyGui.OnMouseMove(null, At(12, 12));
            MyGui.OnMouseDown(null, At(12, 12, MouseButtons.Left));
            MyGui.OnMouseUp(null, At(12, 12, MouseButtons.Left));
            var keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
            // C appends "c" and Shift+X appends "X". For the result to be abcX, the keys in
            // between must add exactly one character, which Back then removes.
            foreach (var key in new[] { Keys.C, Keys.D1 | Keys.Shift, Keys.F1, Keys.Multiply, Keys.Back, Keys.X | Keys.Shift })
                keyDown.Invoke(_view, new object[] { new KeyEventArgs(key) });
            Assert.Equal("abcX", box.Text);
            Render();
            // The caret blinks after the text while the box has the focus.
            int caretX = 10 + box.Padding.Left + (int)box.TextSize.Width - 1;
            // Twelve renders 100 ms apart count the lit pixels in the caret column. Exactly two
            // distinct counts means the caret is alternately shown and hidden.
            var caretShown = Enumerable.Range(0, 12).Select(i =>
            {
                Thread.Sleep(100);
                Render();
                return Enumerable.Range(10, box.Size.Height).Count(y => _bitmap.GetPixel(caretX, y).R > 128);
            }).Distinct();
            Assert.Equal(2, caretShown.Count());

            // A click on empty space takes the focus away, so the next key is ignored.
            MyGui.OnMouseMove(null, At(250, 150));
            MyGui.OnMouseDown(null, At(250, 150, MouseButtons.Left));
            MyGui.OnMouseUp(null, At(250, 150, MouseButtons.Left));
            keyDown.Invoke(_view, new object[] { new KeyEventArgs(Keys.C) });
            Assert.Equal("abcX", box.Text);
        }

        [Fact]
        public void LabelSizesToItsTextAndAlignsIt()
        {
            var label = new MyLabel("Wide text") { Location = new Point(0, 0), AutoSize = true, Padding = new Padding(4, 0, 4, 0) };
            MyGui.AddGadget(label);
            Render();
            // The auto-sized width is the text width plus 4 + 4 padding. Vertical padding is 0, so
            // the height equals the text height.
            Assert.Equal((int)label.TextSize.Width + 8, label.Size.Width);
            Assert.Equal((int)label.TextSize.Height, label.Size.Height);

            // lit reports whether any pixel in columns x0 to x1 - 1, over the full bitmap height,
            // has red above 128.
            Func<int, int, bool> lit = (x0, x1) => Enumerable.Range(x0, x1 - x0).Any(x => Enumerable.Range(0, 200).Any(y => _bitmap.GetPixel(x, y).R > 128));
            label.AutoSize = false;
            label.Size = new Size(300, 200);
            // With a fixed 300 by 200 size and bottom-right alignment, no text is drawn left of x
            // 150 and some is drawn between 200 and 300.
            label.TextAlign = ContentAlignment.BottomRight;
            Render();
            Assert.False(lit(0, 150));
            Assert.True(lit(200, 300));
        }

        [Fact]
        public void ProgressBarFillsByValue()
        {
            var bar = new MyProgressBar { Location = new Point(0, 50), Size = new Size(201, 20), Color = Color.Lime, Value = 50 };
            MyGui.AddGadget(bar);
            Render();
            // At value 50 the fill reaches past x 47 but stops before x 152, about half of the 201
            // pixel width.
            Assert.Equal(Color.Lime.ToArgb(), _bitmap.GetPixel(47, 60).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), _bitmap.GetPixel(152, 60).ToArgb());
            bar.Value = 500;
            // A value above the range is clamped to Maximum, 100.
            Assert.Equal(100, bar.Value);

            bar.Maximum = 150;
            bar.Minimum = 50;
            // Value 100 is halfway through the new 50 to 150 range, so x 152 is still unfilled.
            bar.Value = 100;
            Render();
            Assert.Equal(Color.Black.ToArgb(), _bitmap.GetPixel(152, 60).ToArgb());
        }

        [Fact]
        public void GadgetsFadeInAndOut()
        {
            var gadget = new MyLabel("fade") { FadeInTime = 1, FadeOutTime = 1, FadeDelay = 0, Visible = false, Alpha = 0 };
            MyGui.AddGadget(gadget);
            // The 20 ms wait lets these fade settings finish. The following Render applies the
            // result, so the gadget is fully shown, and after FadeOut it is fully transparent and
            // hidden.
            gadget.FadeIn();
            Thread.Sleep(20);
            Render();
            Assert.True(gadget.Visible);
            Assert.Equal(1f, gadget.Alpha);

            gadget.FadeOut();
            Thread.Sleep(20);
            Render();
            Assert.Equal(0f, gadget.Alpha);
            Assert.False(gadget.Visible);
        }
    }
}
