/*
 * Checks the plug-in interface layer. It covers the mouse events the plug-in raises with the host
 * form as sender, and the factory's single instance and its lifetime. It also checks GDIRenderer's
 * shapes, texture scaling and alpha, and that the GDITexture and GDIFont classes in both
 * namespaces behave the same. The drawing tests paint on a new transparent bitmap, so any pixel
 * with alpha above zero was drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PluginInterface;
using PluginMeasurement;
using Xunit;

namespace Tests
{
    public class PluginInterfaceTests
    {
        [Fact]
        public void PluginRegistersExternalValuesAndForwardsMouseFromMainForm()
        {
            using (var host = new HostDriver())
            {
                var plugin = (Plugin)PluginManager.EnabledPlugins.Single();
                object sender = null;
                // The sender is captured, so the test can check that the plug-in passes on the
                // form and not itself.
                plugin.LiveViewMouseDown += (s, e) => sender = s;
                host.Click(new PointF(10, 10));
                Assert.Same(host.Form, sender);
            }
        }

        [Fact]
        public void FactoryKeepsOneInstanceUntilDestroyed()
        {
            IPluginFactory factory;
            using (var host = new HostDriver())
            {
                factory = PluginFactory<PluginMeasurement.PluginMeasurement>.Instance;
                var plugin = factory.GetInstance();
                Assert.Same(plugin, PluginManager.EnabledPlugins.Single());
                // CreateInstance returns the existing instance while one is alive.
                Assert.Same(plugin, factory.CreateInstance(host.Form));
            }
            // Once the host is closed the factory holds no instance.
            Assert.Null(factory.GetInstance());
        }

        [Fact]
        public void DrawCircleAndOpenPolygon()
        {
            using (var bitmap = new Bitmap(100, 100))
            using (var renderer = GDIRenderer.FromImage(bitmap))
            {
                renderer.Color = Color.Red;
                renderer.LineWidth = 1;
                // The two points are the ends of a diameter, giving centre (50,50) and radius 30,
                // so the four points tested lie on the rim and the centre stays empty.
                renderer.DrawCircle(new PointF(20, 50), new PointF(80, 50));
                // The closing edge would run from (95,15) to (5,5) and pass through (50,10), which
                // is the pixel tested below.
                renderer.DrawPolygon(new List<PointF> { new PointF(5, 5), new PointF(95, 5), new PointF(95, 15) });
                Func<int, int, bool> drawn = (x, y) => bitmap.GetPixel(x, y).A > 0;
                Assert.True(drawn(50, 20) && drawn(50, 80) && drawn(21, 50) && drawn(79, 50));
                Assert.False(drawn(50, 50));
                Assert.True(drawn(50, 5) && drawn(95, 10));
                Assert.False(drawn(50, 10)); // the closing edge is not drawn
            }
            Assert.Equal(5f, PluginInterface.Extensions.Distance(new PointF(0, 0), new PointF(3, 4)));
            Assert.Equal(5f, PluginInterface.Extensions.Distance(new Point(3, 4), new Point(0, 0)));
        }

        [Fact]
        public void TexturesScaleAndReleaseTheirBitmapsAndFontsKeepTheirStyle()
        {
            using (var bitmap = new Bitmap(100, 100))
            using (var renderer = GDIRenderer.FromImage(bitmap))
            using (var white = new Bitmap(10, 10))
            {
                using (var g = Graphics.FromImage(white))
                    g.Clear(Color.White);
                // With a scale of 4 by 1, the 10 by 10 texture covers x 0 to 39 and y 0 to 9, so
                // (30,5) is opaque and (5,30) is not.
                renderer.Scaling = new SizeF(4, 1);
                renderer.DrawTexture(renderer.CreateTexture(white, false), 0, 0);
                Assert.Equal(255, bitmap.GetPixel(30, 5).A);
                Assert.Equal(0, bitmap.GetPixel(5, 30).A);

                // A faded texture is scaled to the size asked for, not cropped to it.
                renderer.Scaling = new SizeF(1, 1);
                renderer.Alpha = 0.5f;
                // Cropping would leave (35,35) transparent, because the first draw never reached
                // it; at half alpha it comes out near 128.
                renderer.DrawTexture(renderer.CreateTexture(white, false), 0, 0, 40, 40);
                Assert.InRange(bitmap.GetPixel(35, 35).A, 100, 160);

                renderer.NotifyResize(new Size(20, 20));
                // NotifyResize leaves the bitmap the renderer draws on at its own size.
                Assert.Equal(100, bitmap.Width);
            }
            var measurementTexture = new PluginMeasurement.GDITexture(10, 10);
            var interfaceTexture = new PluginInterface.GDITexture(10, 10);
            // Each texture is paired with the bitmap it held at first, so that bitmap can be
            // checked after it is replaced.
            foreach (var (texture, first) in new (Rendering.ITexture, Bitmap)[] { (measurementTexture, measurementTexture.Data), (interfaceTexture, interfaceTexture.Data) })
            {
                texture.UpdateContent(new Bitmap(4, 4));
                // New content disposes the previous bitmap, and reading Width of a disposed Bitmap
                // throws ArgumentException.
                Assert.Throws<ArgumentException>(() => first.Width);
                texture.UpdateContent((Bitmap)null);
                // Null content leaves the texture with an empty size.
                Assert.Equal(Size.Empty, texture.Size);
            }
            using (var bold = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold))
            {
                Assert.Equal(FontStyle.Bold, new PluginMeasurement.GDIFont(bold).Style);
                Assert.Equal(FontStyle.Bold, new PluginInterface.GDIFont(bold).Style);
            }
        }
    }
}
