/*
 * Implements a text box that collects typed characters from key-down events, sizes itself to its
 * text and draws a blinking caret after the last line through an IRenderer. A one-shot threading
 * timer flips the caret flag every 500 ms and re-arms only while the box has focus, and setting
 * Focus to true restarts it. Painting measures every line, derives the total text size, draws the
 * background with a focus-coloured border, then places each line according to TextAlign.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Rendering;
using Timer = System.Threading.Timer;

namespace GraphicsGui
{
    public class MyTextBox : MyLabel
    {
        Timer _timer;
        bool _showCaret;

        public MyTextBox(string text) : base(text)
        {
            Size = new Size(200, 30);
            AutoSize = true;
            TextAlign = ContentAlignment.TopLeft;

            // The callback runs on a pool thread with no period, so blinking stops once focus is
            // lost until Focus is set true again.
            _timer = new Timer((o) =>
            {
                _showCaret = !_showCaret;
                if (Focus)
                    _timer.Change(500, Timeout.Infinite);
            });
            _timer.Change(500, Timeout.Infinite);
        }

        public override bool Focus {
            set
            {
                base.Focus = value;
                // The null check covers a Focus assignment made before the constructor has created
                // the timer.
                if (value)
                    if (_timer != null) _timer.Change(500, Timeout.Infinite);
            }
            get => base.Focus;
        }

        /// <summary>
        /// KeyValue for a letter key is the uppercase code, so without Shift 32 is added, e.g. 'A'
        /// (65) becomes 97, 'a'. Digits and space pass through unchanged, even with Shift held.
        /// </summary>
        static char getChar(KeyEventArgs e)
        {
            var i = e.KeyValue;
            if (!e.Shift && i >= 'A' && i <= 'Z')
                return (char)(i + 32);
            return (char)i;
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e); 
            // Back removes the last character; the letter, digit and space keys are typed.
            if (e.KeyCode == Keys.Back && Text.Length > 0)
                Text = Text.Substring(0, Text.Length - 1);
            else if ((e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z) || (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) || e.KeyCode == Keys.Space)
                Text += getChar(e);
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
        }

        public override void OnPaint(IRenderer renderer)
        {
            UpdateInternal(renderer);
            UpdateFade();
            if (DataSource != null)
                Text = DataSource.ToString();
            // The height of "W" is the minimum line height, so an empty line still has height and
            // the caret stays visible.
            var minSize = renderer.MeasureString("W", _internalFont);
            // The query is lazy: Count, Max, Sum and the loop below each enumerate it again and
            // measure again. Split always yields at least one element, so Max has input.
            var lines = Text.Split('\n')
                .Select(line =>
                        new
                        {
                            Text = line,
                            Width = renderer.MeasureString(line, _internalFont).Width,
                            Height = Math.Max(minSize.Height, renderer.MeasureString(line, _internalFont).Height)
                        });
            // The spacing factor applies only to multi-line text, e.g. two lines of height 20 with
            // spacing 1.5 give a height of 60.
            var linespacing = lines.Count() > 1 ?
                _lineSpacing : 1;
            var width = lines.Max(li => li.Width);
            var height = lines.Sum(li => li.Height * linespacing);
            TextSize = new SizeF(width, height);
            if (AutoSize)
                Size = new Size((int)_textSize.Width, (int)_textSize.Height);
            var bcol = BorderColor;
            // The border colour is swapped only for the background draw and restored after it, so
            // the focus colour never stays in BorderColor.
            if (Focus)
            {
                BorderColor = Color.FromArgb(53, 155, 255);
            }
            MyGadget.DrawGadgetBackground(this, renderer);
            if (Focus)
            {
                BorderColor = bcol;
            }
            // Colour alpha and gadget alpha multiply, e.g. A of 255 and Alpha of 0.5 give 0.5.
            renderer.Alpha = (Color.A / 255f) * Alpha;
            renderer.Color = Color;
            var curry = 0.0f;
            switch (TextAlign)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    curry = Padding.Top;
                    break;
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    // With a Size.Height of 40, a Padding.Top of 4 and a text height of 20, the
                    // first line starts at 22 - 10 = 12.
                    curry = (Size.Height + Padding.Top) / 2 - _textSize.Height / 2;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    curry = Size.Height + Padding.Top - _textSize.Height;
                    break;

            }
            float caretx = 0, carety = 0, caretHeight = 0;
            foreach (var line in lines)
            {
                float currx = 0;
                switch (TextAlign)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        currx = Padding.Left;
                        break;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        currx = Size.Width - Padding.Left - line.Width;
                        break;
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        currx = (Size.Width - Padding.Left) / 2 - line.Width / 2;
                        break;
                }
                renderer.DrawText(line.Text, currx, curry, _internalFont);
                // These values are overwritten on each line, so after the loop they describe the
                // last line.
                caretx = currx + line.Width;
                carety = curry;
                caretHeight = line.Height;
                curry += line.Height * linespacing;
            }
            // The blinking caret stands after the last line's text while the box has the focus.
            if (Focus && _showCaret)
                renderer.DrawFilledRectangle(caretx, carety, 1, caretHeight);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The timer re-arms itself while focused, so it stops with the box.
            if (disposing)
                _timer.Dispose();
        }
    }
}
