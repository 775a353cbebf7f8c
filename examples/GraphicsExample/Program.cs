/*
 * Every step runs once with no message loop, so the form is never shown. The texture is disposed
 * only after Flip, and the using blocks dispose the renderer and the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BRARERIX.Graphics;

// BRARERIX.Graphics on its stand-in renderer: init on a window, upload a bitmap to a texture and
// read it back, draw a few primitives, flip, dispose.
static class Program
{
    static void Main()
    {
        using (var window = new Form())
        using (var renderer = new Renderer())
        {
            // Reading Handle creates the native window, so Init gets a real handle even though the
            // form is never shown.
            renderer.Init(window.Handle);
            renderer.NotifyResize(320, 240);
            Console.WriteLine("graphics size: {0}x{1}", renderer.GetGraphicsWidth(), renderer.GetGraphicsHeight());

            var texture = renderer.CreateTexture(2, 2, PixelFormat.RGB32, TextureFlags.DEFAULT);
            using (var bmp = new Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            using (var back = new Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                bmp.SetPixel(0, 0, Color.Red);
                bmp.SetPixel(1, 1, Color.Blue);
                texture.UpdateContent(bmp);
                // GetData copies the texture back into a second bitmap, so the printout compares
                // the pixels read back at (0,0) and (1,1) with the red and blue written.
                texture.GetData(back);
                Console.WriteLine("read back: {0} {1}, size {2}, format {3}", back.GetPixel(0, 0), back.GetPixel(1, 1), texture.Size, texture.Format);
            }

            renderer.Cls(Color.Black);
            renderer.SetColor(Color.Yellow);
            renderer.DrawRectangle(10, 10, 100, 50);
            renderer.DrawLine(0, 0, 320, 240);
            renderer.DrawOval(50, 50, 40, 40);
            renderer.DrawTexture(texture, 200, 100);
            renderer.Flip();
            texture.Dispose();
            Console.WriteLine("device valid: {0}", renderer.DeviceValid());
        }
    }
}
