/*
 * Shows a private copy of a bitmap as a renderer texture, sized to the image times Scaling.
 * Setting Image only flags the texture. The next paint or Reset frees the old texture and uploads
 * a new one.
 */
using System.Drawing;
using Rendering;

namespace GraphicsGui
{
    public class MyPictureBox : MyGadget
    {
        Bitmap _image;
        ITexture _texture;

        volatile bool _updateInternal = true;

        public MyPictureBox() : base(string.Empty)
        {
        }

        /// <summary>
        /// Used both when Image sizes the gadget and when drawing. Changing it later does not
        /// resize the gadget until Image is set again.
        /// </summary>
        public float Scaling { get; set; } = 1;

        /// <summary>
        /// The image to display
        /// </summary>
        public Bitmap Image
        {
            get
            {
                return _image;
            }
            set
            {
                // The previous copy is disposed, so a bitmap obtained earlier from the getter is
                // no longer usable.
                if(_image != null)
                {
                    _image.Dispose();
                    _image = null;
                }

                // Copies the bitmap, so the caller may dispose its own. Null clears the image.
                _updateInternal = true;
                // A null value leaves Size as it was, and the next update frees the texture
                // without creating a new one.
                if (value == null)
                    return;
                _image = new Bitmap(value);

                Size = new Size((int)(_image.Width * Scaling), (int)(_image.Height * Scaling));
            }
        }

        public void UpdateInternal(IRenderer renderer)
        {
            // update internal items on demand
            if (_updateInternal)
            {
                if(_texture != null)
                {
                    _texture.Free();
                    _texture = null;
                }

                if (_texture == null && _image != null)
                {
                    _texture = renderer.CreateTexture(_image.Width, _image.Height, eTextureFlags.Clamp);
                }

                if (_texture != null)
                {
                    _texture.UpdateContent(_image);
                }

                _updateInternal = false;
            }
        }

        public override void Reset(IRenderer renderer)
        {
            _updateInternal = true;
            UpdateInternal(renderer);
        }

        public override void OnPaint(IRenderer renderer)
        {
            // The base paint draws the background and border and advances the fade before the
            // texture is drawn over them.
            base.OnPaint(renderer);
            UpdateInternal(renderer);

            if (_texture != null)
            {
                renderer.Scaling = new SizeF(Scaling, Scaling);
                renderer.Rotation = 0;
                renderer.Color = Color;
                renderer.Alpha = Color.A / 255f;
                renderer.DrawTexture(_texture, 0, 0);
            }
        }
    }
}
