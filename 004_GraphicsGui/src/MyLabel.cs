/*
 * Draws multi-line text as a gadget. It caches a renderer font that is rebuilt after a Font change
 * or a Reset. The text is re-measured on every paint, and with AutoSize on the label resizes to
 * fit it.
 */
using System;
using System.Drawing;
using System.Linq;
using Rendering;

namespace GraphicsGui
{
    public class MyLabel : MyGadget
    {
        protected IFont _internalFont;
        protected SizeF _textSize;

        /// <summary>
        /// The Font setter and Reset set this. A Text change does not, but OnPaint measures each
        /// line again anyway.
        /// </summary>
        protected volatile bool _dirty = true;

        protected float _lineSpacing = 1.1f;

        public MyLabel(string text)
            : base(text)
        {
            Size = new Size(200, 30);
            AutoSize = true;
            TextAlign = ContentAlignment.TopLeft;
        }

        public virtual ContentAlignment TextAlign { get; set; }

        public virtual bool AutoSize { get; set; }

        public IFont InternalFont
        {
            get { return _internalFont; }
        }

        /// <summary>
        /// Loads the font and measures the text only when the dirty flag is set.
        /// </summary>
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

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                _dirty = true;
            }
        }

        public SizeF TextSize
        {
            get { return _textSize; }
            protected set { _textSize = value; }
        }

        /// <summary>
        /// Skips base.OnPaint, so it advances the fade itself and draws its background with
        /// DrawGadgetBackground. When DataSource is set, it replaces Text on every paint.
        /// </summary>
        public override void OnPaint(IRenderer renderer)
        {
            UpdateInternal(renderer);
            UpdateFade();

            renderer.Blending = BlendMode.Normal;
            renderer.Scaling = new SizeF(1, 1);
            renderer.Rotation = 0;
            if (DataSource != null)
            {
                Text = DataSource.ToString();
            }

            var lines = Text.Split('\n').Select(line => new {Text = line, Width = renderer.MeasureString(line, _internalFont).Width, Height = renderer.MeasureString(line, _internalFont).Height}).ToArray();
            // The 1.1 spacing applies only to multi-line text, so two lines each 20 high give a
            // total height of 44.
            var linespacing = lines.Count() > 1 ? _lineSpacing : 1.0f;
            var maxLineWidth = lines.Max(li => li.Width);
            var totalHeight = lines.Sum(li => li.Height*linespacing);

            _textSize.Width = maxLineWidth;
            _textSize.Height = totalHeight;

            // The width includes left and right padding, but the height is the bare text height.
            // Size is set only on a change, so SizeChanged is not raised every frame.
            if (AutoSize)
            {
                if (Size.Width != ((int) _textSize.Width + Padding.Left + Padding.Right) || Size.Height != (int) _textSize.Height)
                {
                    Size = new Size((int) _textSize.Width + Padding.Left + Padding.Right, (int) _textSize.Height);
                }
            }

            MyGadget.DrawGadgetBackground(this, renderer);

            renderer.Alpha = Color.A/255.0f*Alpha;
            renderer.Color = Color;

            var y = 0.0f;

            switch (TextAlign)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    y = Padding.Top;
                    break;
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    // With Size.Height 40, text height 20 and no top padding, the text starts at y
                    // 10.
                    y = Size.Height/2 - _textSize.Height/2 + Padding.Top;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    y = Size.Height - _textSize.Height;
                    break;
            }

            foreach (var line in lines)
            {
                var x = 0.0f;
                switch (TextAlign)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        x = Padding.Left;
                        break;
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        // Right-aligned lines sit flush against Size.Width, with no right padding
                        // applied.
                        x = Size.Width - line.Width;
                        break;
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        x = Size.Width/2 - line.Width/2 + Padding.Left;
                        break;
                }

                renderer.DrawText(line.Text, x, y, _internalFont);

                y += line.Height*linespacing;
            }
        }

        public float LineSpacing
        {
            get { return _lineSpacing; }
        }
    }
}
