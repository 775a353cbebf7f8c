/*
 * Tests the Renderer and its textures from the graphics wrapper without a real window. Each test
 * makes its own Renderer: pixels are uploaded from a System.Drawing bitmap and read back, image
 * files are loaded, textures are used as render targets and disposed, and the renderer goes
 * through init, flip and dispose. Read-back is checked byte for byte against the source bitmap.
 * Each test also checks the exception message for a wrong pixel format, an unsupported file format
 * and a failed init.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using BRARERIX.Graphics;
using Xunit;
using PixelFormat = BRARERIX.Graphics.PixelFormat;

namespace Tests
{
    /// <summary>
    /// 001's BRARERIX.Graphics wrapper on its stand-in renderer.
    /// </summary>
    public class GraphicsTests
    {
        /// <summary>
        /// Copies the whole locked buffer, Stride times Height bytes, so row padding is compared
        /// too; that is why the grey test writes zeros into the padding.
        /// </summary>
        static byte[] Bytes(Bitmap bmp)
        {
            // Locks in the bitmap's own format, so the bytes are the stored layout and are not
            // converted.
            var data = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size), ImageLockMode.ReadOnly, bmp.PixelFormat);
            var bytes = new byte[data.Stride * bmp.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            bmp.UnlockBits(data);
            return bytes;
        }

        [Fact]
        public void TexturesKeepUploadedPixels()
        {
            using (var renderer = new Renderer())
            using (var grey = new Bitmap(5, 3, System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
            using (var greyBack = new Bitmap(5, 3, System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
            using (var argb = new Bitmap(3, 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            using (var wideBack = new Bitmap(5, 3, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                var data = grey.LockBits(new Rectangle(0, 0, 5, 3), ImageLockMode.WriteOnly, grey.PixelFormat);
                // Writes i+1 to the five pixel bytes of each row and 0 to the padding; with an
                // 8-byte stride, row 0 holds 1 to 5 and row 1 holds 9 to 13.
                for (int i = 0; i < data.Stride * 3; i++)
                    Marshal.WriteByte(data.Scan0, i, (byte)(i % data.Stride < 5 ? i + 1 : 0));
                grey.UnlockBits(data);
                var greyTexture = renderer.CreateTexture(5, 3, PixelFormat.PY800, TextureFlags.DYNAMIC);
                greyTexture.UpdateContent(grey);
                Assert.True(greyTexture.GetData(greyBack));
                Assert.Equal(Bytes(grey), Bytes(greyBack));
                // A read-back into a 32-bit bitmap from an 8-bit texture must throw rather than
                // convert.
                Assert.Equal("Pixelformats does not match.", Assert.Throws<Exception>(() => greyTexture.GetData(wideBack)).Message);

                argb.SetPixel(0, 0, Color.Red);
                argb.SetPixel(2, 1, Color.FromArgb(128, 0, 0, 255));
                var colour = renderer.CreateTexture(3, 2, PixelFormat.RGB32, TextureFlags.DEFAULT);
                colour.UpdateContent(argb);
                // Six ints hold the 3 by 2 texture at four bytes per pixel; the pitch passed below
                // is 3 times 4, which is 12.
                var back = new int[6];
                // Pinned so the address handed to GetData stays fixed while it writes into the
                // array.
                var handle = GCHandle.Alloc(back, GCHandleType.Pinned);
                Assert.True(colour.GetData(handle.AddrOfPinnedObject(), 3, 2, 12));
                handle.Free();
                Assert.Equal(Color.Red.ToArgb(), back[0]);
                // Pixel (2,1) lands at index 1 times 3 plus 2, which is 5; its alpha of 128
                // survives the RGB32 round trip.
                Assert.Equal(Color.FromArgb(128, 0, 0, 255).ToArgb(), back[5]);
            }
        }

        [Fact]
        public void LoadTextureTakesArgbAndRejectsOtherColourFormats()
        {
            // Both PNGs are written to a shared temp folder; CreateDirectory does nothing if the
            // folder already exists.
            string dir = Path.Combine(Path.GetTempPath(), "graphics-tests");
            Directory.CreateDirectory(dir);
            string argbFile = Path.Combine(dir, "argb.png"), rgbFile = Path.Combine(dir, "rgb.png");
            using (var bmp = new Bitmap(4, 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                bmp.SetPixel(1, 1, Color.FromArgb(100, 10, 20, 30));
                bmp.Save(argbFile, ImageFormat.Png);
            }
            // A 24-bit bitmap saves as a PNG without alpha, which LoadTexture must refuse.
            using (var bmp = new Bitmap(4, 2, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                bmp.Save(rgbFile, ImageFormat.Png);

            using (var renderer = new Renderer())
            {
                var texture = renderer.LoadTexture(argbFile);
                Assert.Equal(PixelFormat.RGB32, texture.Format);
                Assert.Equal(new Size(4, 2), texture.Size);
                var ex = Assert.Throws<Exception>(() => renderer.LoadTexture(rgbFile));
                Assert.Equal("Invalid Pixelformat.", ex.Message);
            }
        }

        [Fact]
        public void TargetsAreSetAndTexturesDisposeTwice()
        {
            using (var renderer = new Renderer())
            {
                var texture = renderer.CreateTexture(8, 8, PixelFormat.RGB32, TextureFlags.RENDERTARGET);

                Assert.True(renderer.SetTarget(texture));
                // Passing null must also succeed, after a texture was set as the target.
                Assert.True(renderer.SetTarget(null));

                texture.Dispose();
                // A second Dispose must not throw.
                texture.Dispose();
            }
        }

        [Fact]
        public void InitFlipAndDispose()
        {
            var renderer = new Renderer();
            // A zero window handle makes Init fail, and the renderer stays uninitialised, so Flip
            // throws and DeviceValid is false.
            Assert.Equal("Failed to init Renderer.", Assert.Throws<Exception>(() => renderer.Init(IntPtr.Zero)).Message);
            Assert.Throws<Exception>(() => renderer.Flip());
            Assert.False(renderer.DeviceValid());

            // Eight bytes of unmanaged memory give Init a handle that is not zero; they are freed
            // only after the renderer is disposed.
            var window = Marshal.AllocHGlobal(8);
            renderer.Init(window);
            Assert.True(renderer.DeviceValid());

            renderer.Dispose();
            // Disposing twice is allowed, and IsDisposed then reports true.
            renderer.Dispose();
            Assert.True(renderer.IsDisposed());
            Marshal.FreeHGlobal(window);
        }
    }
}
