/*
 * Draws a bar of 5-pixel blocks filled in proportion to Value between Minimum and Maximum, with
 * Text centred above the bar. The setters keep Minimum no greater than Maximum and clamp Value
 * into that range. The font is cached and rebuilt on Reset.
 */
using System;
using System.Drawing;
using Rendering;

namespace GraphicsGui
{
    public class MyProgressBar : MyGadget
    {

        int _value;
        public int Value
        {
            get
            {
                return _value;
            }

            set
            {
                // Clamps into range, so with 0..100, 150 becomes 100 and -5 becomes 0. Value is
                // not clamped again when the bounds change later.
                _value = Math.Max(Math.Min(Maximum, value), Minimum);
            }
        }

        int _minimum;
        public int Minimum
        {
            get
            {
                return _minimum;
            }

            set
            {
                // Cannot exceed Maximum, so setting 150 while Maximum is 100 gives 100.
                _minimum = Math.Min(_maximum, value);
            }
        }

        int _maximum;
        public int Maximum
        {
            get
            {
                return _maximum;
            }

            set
            {
                // Cannot fall below Minimum, so setting -10 while Minimum is 0 gives 0.
                _maximum = Math.Max(_minimum, value);
            }
        }

        public MyProgressBar() : base("")
        {
            _minimum = 0;
            _maximum = 100;
        }

        public MyProgressBar(string text) : base(text)
        {
            _minimum = 0;
            _maximum = 100;
        }

        IFont _internalFont;
        SizeF _textSize;

        bool _dirty = true;

        public void UpdateInternal(IRenderer renderer)
        {
            // update internal items on demand
            if (_dirty)
            {
                _internalFont = renderer.LoadFont(Font.Name, Font.Size, Font.Style);
                _textSize = renderer.MeasureString(Text, _internalFont);
                _dirty = false;
            }
        }

        public override void Reset(IRenderer renderer)
        {
            _dirty = true;
            UpdateInternal(renderer);
        }

        public override void OnPaint(IRenderer renderer)
        {
            base.OnPaint(renderer);
            UpdateInternal(renderer);

            // Measured on every paint because Text changes do not set the dirty flag.
            _textSize = renderer.MeasureString(Text, _internalFont);

            renderer.Blending = BlendMode.Normal;
            renderer.Scaling = new SizeF(1, 1);
            renderer.Rotation = 0;

            // render background
            renderer.Alpha = BackColor.A/255.0f*this.Alpha;
            renderer.Color = BackColor;

            // The background reaches 5 pixels around the bar and upward over the text line, which
            // is the text height plus a 2-pixel gap plus 5.
            renderer.DrawFilledRectangle(-5, -_textSize.Height -2 -5, Size.Width + 10, Size.Height + 5 + _textSize.Height +2 +5);

            if (BorderEnabled)
            {
                renderer.Alpha = BorderColor.A/255.0f*this.Alpha;
                renderer.Color = BorderColor;
                renderer.LineWidth = BorderWidth;
                renderer.DrawRectangle(new RectangleF(0, 0, Size.Width, Size.Height));
                renderer.LineWidth = 1.0f;
            }

            int width = Size.Width;
            int height = Size.Height;
            int value = Value;

            const int len = 5;
            // Computes the number of blocks to fill from Value's place between Minimum and
            // Maximum. For example, width 101 and BorderWidth 1 give 20 blocks, and Value 50 of
            // 0..100 fills 10. If Maximum equals Minimum, this divides by zero.
            int val = (int)(((int)((width - BorderWidth) / len)) * (((float)(value - Minimum) / (float)(Maximum - Minimum))));

            renderer.Alpha = Color.A/255.0f*Alpha;
            renderer.Color = Color;

            for (int i = 0; i < val; i++)
            {
                // Each block is 3 pixels wide with a 2-pixel gap and is inset 2 pixels from the
                // top and bottom.
                renderer.DrawFilledRectangle(2 + (i*len), 2, len-2, height-4);
            }

            // At Maximum, the space left after the last block is filled as well.
            if (value == Maximum)
            {
                int xx = width - (2 + (len* val)) - 2;
                renderer.DrawFilledRectangle(2 + (val*len), 2, xx, height - 4);
            }

            // The text is centred horizontally and sits 2 pixels above the bar.
            renderer.DrawText(Text, Size.Width/2 - _textSize.Width/2, -_textSize.Height - 2, _internalFont);
        }
    }
}
