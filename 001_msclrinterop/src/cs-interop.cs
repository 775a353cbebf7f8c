/*
 * Wraps a native rendering library for managed callers. A Renderer owns a natively allocated
 * renderer object and forwards drawing, transform, state and presentation calls to it through
 * NativeMethods. GraphicsResource subclasses (textures, shaders, fonts) hold native pointers and
 * hand themselves back to their Renderer to be released on Dispose, and that release is skipped
 * once the renderer itself has been disposed. Texture2D moves pixel data between System.Drawing
 * bitmaps or raw memory and the native texture, locking the bitmap's bits around each transfer.
 * Smaller helpers dispose native buffers kept in a marshal context, copy native exception
 * pointers, and keep a locked stack of handlers that run when the application domain unloads or
 * the process exits.
 */
#pragma warning disable 1591
#pragma warning disable 0105

namespace msclr.interop
{
    internal class context_node_base
    {
        public context_node_base()
        {
        }

        /// <summary>
        /// Static and writable, so a single value is shared by NativeBlock, UnicodeStringBuffer and
        /// every other subclass.
        /// </summary>
        public static bool _Needs_Context = true;
    }

    /// <summary>
    /// Collects objects so they can be released together. Callers add them to _clean_up_list, and
    /// one Dispose call disposes every entry that implements IDisposable.
    /// </summary>
    internal class marshal_context : System.IDisposable
    {
        /// <summary>
        /// Entries may be of any type. Only those that implement IDisposable are disposed during
        /// Cleanup, and the rest are just dropped when the list is cleared. Readonly fixes the list
        /// reference, not its contents.
        /// </summary>
        internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list = new System.Collections.Generic.LinkedList<object>();

        public marshal_context()
        {
        }

        private void Cleanup()
        {
            // Every disposable node is disposed in insertion order. The list is cleared
            // afterwards, so a second Dispose disposes nothing.
            foreach (object _It in _clean_up_list)
            {
                System.IDisposable disposable = _It as System.IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            _clean_up_list.Clear();
        }

        /// <summary>
        /// With disposing false nothing is released. The list holds managed objects, and the
        /// standard dispose pattern leaves those alone on that path.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Tells the garbage collector not to run a finalizer for this object, because cleanup
            // has already run.
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Holds a pointer to a native array and passes it to delete_array when disposed.
    /// </summary>
    internal class NativeBlock : context_node_base, System.IDisposable
    {
        /// <summary>
        /// Start of the native array that Cleanup hands to delete_array.
        /// </summary>
        private unsafe sbyte* _ptr;

        private unsafe void Cleanup()
        {
            NativeMethods.delete_array((void*)_ptr);
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets corrupted-state exceptions, such as access
        /// violations, be handled within this method on runtimes that honor it.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Both branches release the block, because unmanaged memory must be freed on either
            // disposal path.
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Copies a managed string into unmanaged UTF-16 memory and writes the address through the
    /// caller's pointer. The memory stays valid until Dispose frees it.
    /// </summary>
    internal class UnicodeStringBuffer : context_node_base, System.IDisposable
    {
        /// <summary>
        /// Address returned by StringToHGlobalUni. Zero means nothing was allocated or the memory
        /// has already been freed.
        /// </summary>
        private System.IntPtr _ip;

        /// <summary>
        /// StringToHGlobalUni adds a terminating null, so "ab" takes three chars, or six bytes. A
        /// null _from_object gives a zero pointer, which Cleanup then skips. The caller must stop
        /// using *_to_object once Dispose has run.
        /// </summary>
        public unsafe UnicodeStringBuffer(char** _to_object, string _from_object)
        {
            _ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
        }

        private void Cleanup()
        {
            // A zero pointer is skipped, and _ip is reset, so a second Dispose frees nothing.
            if (_ip != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
                _ip = System.IntPtr.Zero;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Both branches free the buffer, because HGlobal memory is not reclaimed by the
            // garbage collector.
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}

namespace BRARERIX.Graphics
{
    /// <summary>
    /// Holds device limits passed in at construction. The getters only return the stored values.
    /// </summary>
    public class DeviceCaps
    {
        private bool CAPS_DYNAMICTEXTURES;
        private int CAPS_MAX_TEXTURE_WIDTH;
        private int CAPS_MAX_TEXTURE_HEIGHT;
        private int CAPS_PIXEL_PS_VERSION;
        private int CAPS_PIXEL_VS_VERSION;

        /// <summary>
        /// Values are stored as given, with no range checks, so a zero or negative width is kept
        /// unchanged.
        /// </summary>
        public DeviceCaps(int maxTexWidth, int maxTexHeight, int psVersion, int vsVersion)
        {
            this.CAPS_MAX_TEXTURE_WIDTH = maxTexWidth;
            this.CAPS_MAX_TEXTURE_HEIGHT = maxTexHeight;
            this.CAPS_PIXEL_PS_VERSION = psVersion;
            this.CAPS_PIXEL_VS_VERSION = vsVersion;
        }

        public int MaxTextureWidth
        {
            get
            {
                return this.CAPS_MAX_TEXTURE_WIDTH;
            }
        }

        public int MaxTextureHeight
        {
            get
            {
                return this.CAPS_MAX_TEXTURE_HEIGHT;
            }
        }

        public int PixelShaderVersion
        {
            get
            {
                return this.CAPS_PIXEL_PS_VERSION;
            }
        }

        /// <summary>
        /// Reads CAPS_PIXEL_VS_VERSION, which holds the vsVersion constructor argument despite its
        /// PIXEL prefix.
        /// </summary>
        public int VertexShaderVersion
        {
            get
            {
                return this.CAPS_PIXEL_VS_VERSION;
            }
        }
    }

    /// <summary>
    /// Base for objects backed by native resources that belong to a Renderer. Disposing asks that
    /// renderer to free the resource.
    /// </summary>
    public class GraphicsResource : System.IDisposable
    {
        /// <summary>
        /// The owning renderer. It must be non-null, because FreeResource calls IsDisposed on it.
        /// </summary>
        protected Renderer _renderer;
        /// <summary>
        /// Native handle that Renderer.FreeResource receives through getResource. The one-argument
        /// constructor leaves it null.
        /// </summary>
        protected unsafe calberio.GraphicsResource* _resource;

        /// <summary>
        /// Skipped once the renderer is disposed. By then Renderer.Cleanup has called graphics_free
        /// and deleted the native renderer, so passing the resource to that renderer would use
        /// deleted memory.
        /// </summary>
        private void FreeResource()
        {
            if (!_renderer.IsDisposed())
            {
                _renderer.FreeResource(this);
            }
        }

        internal GraphicsResource(Renderer renderer)
        {
            _renderer = renderer;
        }

        internal unsafe GraphicsResource(Renderer renderer, calberio.GraphicsResource* resource)
        {
            _renderer = renderer;
            _resource = resource;
        }

        internal unsafe calberio.GraphicsResource* getResource()
        {
            return _resource;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Both paths free the resource, because the native side does not track the managed
            // object's lifetime.
            if (disposing)
            {
                this.FreeResource();
            }
            else
            {
                this.FreeResource();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    public partial class Texture2D : GraphicsResource
    {
        /// <summary>
        /// Native texture handle that every member of this class passes to NativeMethods.
        /// </summary>
        private unsafe calberio.Texture* _texture;

        /// <summary>
        /// res is an untyped native pointer, passed on with no check of its type or for null.
        /// </summary>
        public unsafe void CopyFromResource(void* res)
        {
            NativeMethods.texture_copy_from(_texture, res, 0u, 0u, 0u);
        }

        /// <summary>
        /// Accepts only 8-bit indexed, 32-bit ARGB and 32-bit RGB bitmaps. A 24-bit RGB bitmap, for
        /// example, throws before any bits are locked.
        /// </summary>
        public unsafe void UpdateContent(System.Drawing.Bitmap bmp)
        {
            if ((bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed) && (bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb) && (bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppRgb))
            {
                throw new System.Exception("Invalid Pixelformat.");
            }
            int width = bmp.Width;
            int height = bmp.Height;
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, width, height);
            // Locking in the bitmap's own format means Scan0 and Stride describe its memory
            // without conversion. Rows are padded to four bytes, so an 8-bit bitmap 10 pixels wide
            // has a stride of 12, while a 32-bit one has 40. That is why the stride is passed on.
            System.Drawing.Imaging.BitmapData bmpdata = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);
            calberio.PixelFormat texture_fmt;
            // For 8-bit indexed bitmaps only the raw index bytes are passed; the palette is not
            // sent.
            if (bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                texture_fmt = calberio.PixelFormat.PY800;
            }
            else
            {
                texture_fmt = calberio.PixelFormat.RGB32;
            }

            System.IntPtr pixeldata = bmpdata.Scan0;
            try
            {
                NativeMethods.texture_data(_texture, (byte*)pixeldata.ToPointer(), width, height, texture_fmt, bmpdata.Stride, true);
            }
            finally
            {
                // Unlocked even if texture_data throws.
                bmp.UnlockBits(bmpdata);
            }
        }

        /// <summary>
        /// Uses the texture's current format, so the caller must lay out the data in that format at
        /// the given stride.
        /// </summary>
        public unsafe void UpdateContent(System.IntPtr data, int width, int height, int stride)
        {
            NativeMethods.texture_data(_texture, (byte*)data.ToPointer(), width, height, NativeMethods.texture_get_format(_texture), stride, true);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool GetData(System.IntPtr dst, int width, int height, int stride)
        {
            return NativeMethods.texture_get_data(_texture, dst.ToPointer(), stride);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool GetData(System.Drawing.Bitmap bmp)
        {
            // The full texture is written, so the bitmap must have the texture's pixel depth and
            // at least its size.
            calberio.PixelFormat format = NativeMethods.texture_get_format(_texture);
            // Bits per pixel for the texture format: PY800 is 8, PY16 is 16, and any other format,
            // RGB32 included, counts as 32. An ARGB bitmap therefore passes for an RGB32 texture,
            // while an 8-bit texture needs an 8-bit bitmap.
            int bits = (format == calberio.PixelFormat.PY800) ? 8 : ((format == calberio.PixelFormat.PY16) ? 16 : 32);
            if (System.Drawing.Image.GetPixelFormatSize(bmp.PixelFormat) != bits)
            {
                throw new System.Exception("Pixelformats does not match.");
            }
            if ((bmp.Width < NativeMethods.texture_get_width(_texture)) || (bmp.Height < NativeMethods.texture_get_height(_texture)))
            {
                throw new System.Exception("Bitmap is smaller than the texture.");
            }
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
            // The lock covers the whole bitmap, which may be larger than the texture. Stride comes
            // from this lock, so padded rows are handled.
            System.Drawing.Imaging.BitmapData bmpdata = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
            System.IntPtr pixeldata = bmpdata.Scan0;
            bool result = NativeMethods.texture_get_data(_texture, pixeldata.ToPointer(), bmpdata.Stride);
            bmp.UnlockBits(bmpdata);
            return result;
        }

        public unsafe System.Drawing.Size Size
        {
            get
            {
                // Width and height come from two separate native calls on each read.
                System.Drawing.Size size = new System.Drawing.Size(NativeMethods.texture_get_width(_texture), NativeMethods.texture_get_height(_texture));
                return size;
            }
        }

        public unsafe PixelFormat Format
        {
            get
            {
                // The cast keeps the numeric value, so the public values 1 to 3 must match the
                // native enum.
                return (PixelFormat)NativeMethods.texture_get_format(_texture);
            }
        }

        public unsafe TextureFlags Flags
        {
            get
            {
                return (TextureFlags)NativeMethods.texture_get_flags(_texture);
            }
        }

        public unsafe System.Drawing.PointF Handle
        {
            get
            {
                // X and Y are read with two native calls and written together with one.
                System.Drawing.PointF handle = new System.Drawing.PointF(NativeMethods.texture_get_handle_x(_texture), NativeMethods.texture_get_handle_y(_texture));
                return handle;
            }
            set
            {
                NativeMethods.texture_set_handle(_texture, value.X, value.Y);
            }
        }

        internal unsafe calberio.Texture* getInternal()
        {
            return this._texture;
        }
    }

    public partial class Shader : GraphicsResource
    {
        private unsafe calberio.Shader* _shader;

        internal unsafe calberio.Shader* getInternal()
        {
            return this._shader;
        }
    }

    public partial class ImageFont : GraphicsResource
    {
        private unsafe calberio.ImageFont* _font;
        private string _fontfamily;
        private System.Drawing.FontStyle _style;
        private int _height;
        private float _size;

        /// <summary>
        /// These properties return the managed fields, not values read back from the native font.
        /// </summary>
        public virtual System.Drawing.FontStyle Style
        {
            get
            {
                return _style;
            }
        }

        public virtual string FontFamily
        {
            get
            {
                return _fontfamily;
            }
        }

        public virtual float Size
        {
            get
            {
                return _size;
            }
        }

        internal unsafe calberio.ImageFont* getInternal()
        {
            return this._font;
        }
    }

    /// <summary>
    /// Owns the native renderer and forwards every drawing, state and transform call to it.
    /// Resources created here release themselves through FreeResource until Cleanup marks the
    /// renderer disposed.
    /// </summary>
    public class Renderer : System.IDisposable
    {
        /// <summary>
        /// Allocated as an 84-byte block in the constructor and deleted with the same size in
        /// Cleanup, so the two sizes must stay equal. Drawing calls pass this pointer without
        /// checking it.
        /// </summary>
        private unsafe calberio.Renderer* _renderer;
        /// <summary>
        /// Set once by Cleanup. Resources read it through IsDisposed before asking this renderer to
        /// free them.
        /// </summary>
        private bool _isDisposed;

        internal unsafe calberio.Renderer* getInternal()
        {
            return this._renderer;
        }

        public unsafe Renderer()
        {
            calberio.Renderer* memory = (calberio.Renderer*)NativeMethods.@new(84u);
            bool constructed = false;
            calberio.Renderer* temp;
            try
            {
                if (memory != null)
                {
                    temp = NativeMethods.renderer_construct(memory);
                }
                else
                {
                    temp = null;
                }
                // Reached only when nothing threw, which keeps the finally from deleting a
                // successfully constructed block.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    NativeMethods.delete((void*)memory, 84u);
                }
            }
            _renderer = temp;
        }

        private unsafe void Cleanup()
        {
            // The flag is set before any native call, so a second Dispose, or a throw from a later
            // step, never repeats the release.
            if (!_isDisposed)
            {
                _isDisposed = true;
                // graphics_free runs first, while the renderer is still allocated. Then
                // renderer_clear and delete release the object itself.
                NativeMethods.graphics_free(_renderer);
                {
                    calberio.Renderer* _local = _renderer;
                    if (_local != null)
                    {
                        NativeMethods.renderer_clear(_local);
                        NativeMethods.delete((void*)_local, 84u);
                    }
                }
            }
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsDisposed()
        {
            return _isDisposed;
        }

        public unsafe void Init(System.IntPtr window)
        {
            // A negative code from graphics_init means failure and throws; zero and positive codes
            // succeed. The IntPtr is reinterpreted as a WindowHandle pointer without any check.
            if (NativeMethods.graphics_init(_renderer, (WindowHandle*)window.ToPointer(), false) < 0)
            {
                throw new System.Exception("Failed to init Renderer.");
            }
        }

        public unsafe void NotifyResize(int width, int height)
        {
            NativeMethods.graphics_notify_resize(_renderer, width, height);
        }

        /// <summary>
        /// Called from GraphicsResource.FreeResource during its Dispose, with the base handle
        /// returned by getResource.
        /// </summary>
        public unsafe void FreeResource(GraphicsResource resource)
        {
            NativeMethods.graphics_free_resource(_renderer, resource.getResource());
        }

        public Shader LoadShader(string filename)
        {
            return new Shader(this, filename);
        }

        public Shader CompileShader(string source)
        {
            // The length passed is source.Length, a count of UTF-16 chars.
            return new Shader(this, source, source.Length);
        }

        /// <summary>
        /// A null shader passes a null pointer to graphics_set_shader instead of throwing.
        /// </summary>
        public unsafe void SetShader(Shader shader)
        {
            if (shader != null)
            {
                NativeMethods.graphics_set_shader(_renderer, shader.getInternal());
            }
            else
            {
                NativeMethods.graphics_set_shader(_renderer, null);
            }
        }

        /// <summary>
        /// Loads the bitmap as a resource named filename, looked up relative to type. Any failure
        /// is replaced by a generic exception with no inner exception attached.
        /// </summary>
        public Texture2D LoadTexture(System.Type type, string filename)
        {
            System.Drawing.Bitmap bmp = null;
            try
            {
                bmp = new System.Drawing.Bitmap(type, filename);
            }
            catch (System.Exception)
            {
                throw new System.Exception("failed to load image.");
            }
            PixelFormat format;
            // Any format other than 32-bit ARGB or RGB is treated as PY800, including 24-bit RGB
            // images. UpdateContent then throws for any bitmap that is neither 8-bit indexed
            // nor 32-bit.
            if ((bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb) && (bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppRgb))
            {
                format = PixelFormat.PY800;
            }
            else
            {
                format = PixelFormat.RGB32;
            }
            // The texture takes the bitmap's dimensions, so the upload in UpdateContent fills it
            // exactly.
            Texture2D tex = new Texture2D(this, bmp.Width, bmp.Height, format, TextureFlags.DEFAULT);
            try
            {
                tex.UpdateContent(bmp);
            }
            catch
            {
                tex.Dispose();
                throw;
            }
            finally
            {
                bmp.Dispose();
            }
            return tex;
        }

        /// <summary>
        /// Loads from disk instead of from a resource. Image.FromFile failures propagate unwrapped,
        /// and the cast throws InvalidCastException when the file loads as a metafile.
        /// </summary>
        public Texture2D LoadTexture(string filename)
        {
            System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(filename);
            PixelFormat format;
            // Same format choice as the resource overload.
            if ((bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb) && (bmp.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppRgb))
            {
                format = PixelFormat.PY800;
            }
            else
            {
                format = PixelFormat.RGB32;
            }
            Texture2D tex = new Texture2D(this, bmp.Width, bmp.Height, format, TextureFlags.DEFAULT);
            try
            {
                tex.UpdateContent(bmp);
            }
            catch
            {
                tex.Dispose();
                throw;
            }
            finally
            {
                bmp.Dispose();
            }
            return tex;
        }

        public Texture2D CreateTexture(int width, int height, PixelFormat format, TextureFlags flags)
        {
            return new Texture2D(this, width, height, format, flags);
        }

        public unsafe void DrawRectangle(System.Drawing.RectangleF r)
        {
            NativeMethods.graphics_draw_rectangle(_renderer, r.X, r.Y, r.Width, r.Height);
        }

        public unsafe void DrawRectangle(float x, float y, float width, float height)
        {
            NativeMethods.graphics_draw_rectangle(_renderer, x, y, width, height);
        }

        public unsafe void DrawFilledRectangle(System.Drawing.RectangleF r)
        {
            NativeMethods.graphics_draw_filled_rectangle(_renderer, r.X, r.Y, r.Width, r.Height);
        }

        public unsafe void DrawFilledRectangle(float x, float y, float width, float height)
        {
            NativeMethods.graphics_draw_filled_rectangle(_renderer, x, y, width, height);
        }

        public unsafe void DrawLine(System.Drawing.PointF p0, System.Drawing.PointF p1)
        {
            NativeMethods.graphics_draw_line(_renderer, p0.X, p0.Y, p1.X, p1.Y);
        }

        public unsafe void DrawLine(float x0, float y0, float x1, float y1)
        {
            NativeMethods.graphics_draw_line(_renderer, x0, y0, x1, y1);
        }

        public unsafe void DrawOval(float x, float y, float w, float h)
        {
            NativeMethods.graphics_draw_ellipse(_renderer, x, y, w, h);
        }

        /// <summary>
        /// Each DrawTexture overload forwards a different argument set to graphics_draw_texture.
        /// tex must be non-null, because getInternal is called on it.
        /// </summary>
        public unsafe void DrawTexture(Texture2D tex, float x, float y, int srcX, int srcY, int srcWidth, int srcHeight, float sx, float sy, float angle)
        {
            NativeMethods.graphics_draw_texture(_renderer, tex.getInternal(), x, y, srcX, srcY, srcWidth, srcHeight, sx, sy, angle);
        }

        public unsafe void DrawTexture(Texture2D tex, float x, float y, int srcX, int srcY, int srcWidth, int srcHeight)
        {
            NativeMethods.graphics_draw_texture(_renderer, tex.getInternal(), x, y, srcX, srcY, srcWidth, srcHeight);
        }

        public unsafe void DrawTexture(Texture2D tex, float x, float y, float sx, float sy, float angle)
        {
            NativeMethods.graphics_draw_texture(_renderer, tex.getInternal(), x, y, sx, sy, angle);
        }

        public unsafe void DrawTexture(Texture2D tex, float x, float y)
        {
            NativeMethods.graphics_draw_texture(_renderer, tex.getInternal(), x, y);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTarget(Texture2D target)
        {
            // A null target passes a null pointer. Any non-negative native code is reported as
            // true.
            return (NativeMethods.graphics_set_target(_renderer, (null == target ? null : target.getInternal())) >= 0) ? true : false;
        }

        /// <summary>
        /// Unlike SetShader and SetTarget, a null font throws NullReferenceException here.
        /// </summary>
        public unsafe void SetFont(ImageFont font)
        {
            NativeMethods.graphics_draw_setfont(_renderer, font.getInternal());
        }

        public unsafe void Flip()
        {
            // A negative native code throws an Exception with no message.
            if (NativeMethods.graphics_flip(_renderer) < 0)
            {
                throw new System.Exception();
            }
        }

        public unsafe void Cls(System.Drawing.Color color)
        {
            // Passes the Color's byte components, 0 to 255 each, so Color.Red arrives as 255, 0,
            // 0. The float overload passes its values as given.
            NativeMethods.graphics_cls(_renderer, color.R, color.G, color.B);
        }

        public unsafe void Cls(float r, float g, float b)
        {
            NativeMethods.graphics_cls(_renderer, r, g, b);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Reset()
        {
            // Any non-negative native code is reported as true.
            return (NativeMethods.graphics_reset(_renderer) >= 0) ? true : false;
        }

        public unsafe void SetMatrix(float ix, float iy, float jx, float jy, float tx, float ty)
        {
            // SetMatrix and Transform take the same six values and differ only in the native call
            // they make.
            NativeMethods.graphics_set_matrix(_renderer, ix, iy, jx, jy, tx, ty);
        }

        public unsafe void Transform(float ix, float iy, float jx, float jy, float tx, float ty)
        {
            NativeMethods.graphics_transform(_renderer, ix, iy, jx, jy, tx, ty);
        }

        public unsafe void Translate(float x, float y)
        {
            NativeMethods.graphics_translate(_renderer, x, y);
        }

        public unsafe void Scale(float c, float y)
        {
            NativeMethods.graphics_scale(_renderer, c, y);
        }

        public unsafe void Rotate(float angle)
        {
            NativeMethods.graphics_rotate(_renderer, angle);
        }

        public unsafe void PushMatrix()
        {
            NativeMethods.graphics_push_matrix(_renderer);
        }

        public unsafe void PopMatrix()
        {
            NativeMethods.graphics_pop_matrix(_renderer);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool DeviceValid()
        {
            // Any non-negative native code from graphics_is_devicevalid is reported as true.
            return (NativeMethods.graphics_is_devicevalid(_renderer) >= 0) ? true : false;
        }

        public unsafe void SetBlend(BlendMode blend)
        {
            // The cast keeps the numeric value, so BlendMode's values 1 to 5 must match the native
            // enum. The same holds for FilterMode in SetFilter.
            NativeMethods.graphics_set_blend(_renderer, (calberio.BlendMode)blend);
        }

        public unsafe void SetFilter(FilterMode filter)
        {
            NativeMethods.graphics_set_filter(_renderer, (calberio.FilterMode)filter);
        }

        public unsafe void SetViewport(int x, int y, int width, int height)
        {
            NativeMethods.graphics_set_viewport(_renderer, x, y, width, height);
        }

        public unsafe void SetColor(System.Drawing.Color color)
        {
            // As with Cls, Color's components go through as bytes 0 to 255.
            NativeMethods.graphics_set_color(_renderer, color.R, color.G, color.B);
        }

        public unsafe void SetColor(float r, float g, float b)
        {
            NativeMethods.graphics_set_color(_renderer, r, g, b);
        }

        public unsafe void SetAlpha(float alpha)
        {
            NativeMethods.graphics_set_alpha(_renderer, alpha);
        }

        public unsafe void SetLineWidth(float width)
        {
            // Writes the native struct's field directly rather than through a NativeMethods call,
            // so no native code runs on this change.
            _renderer->lineWidth = width;
        }

        public unsafe int GetGraphicsWidth()
        {
            // Reads the native struct's field directly. With a null _renderer, this dereference
            // and the one in GetGraphicsHeight fault.
            return _renderer->graphicsWidth;
        }

        public unsafe int GetGraphicsHeight()
        {
            return _renderer->graphicsHeight;
        }

        public unsafe void Flush()
        {
            NativeMethods.graphics_flush(_renderer);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Both branches run Cleanup, because the native renderer must be released on either
            // path.
            if (disposing)
            {
                this.Cleanup();
            }
            else
            {
                this.Cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}

namespace std
{
    /// <summary>
    /// Eight-byte value with native layout. Copying and destroying go through native helpers rather
    /// than plain managed assignment.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [System.Runtime.CompilerServices.NativeCppClass]
    internal struct exception_ptr
    {
        [System.Runtime.CompilerServices.SpecialName]
        public static unsafe void CopyExceptionPtr(exception_ptr* target, exception_ptr* source)
        {
            NativeMethods.__ExceptionPtrCopy((void*)target, (void*)source);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static unsafe void DestroyExceptionPtr(exception_ptr* target)
        {
            NativeMethods.__ExceptionPtrDestroy((void*)target);
        }
    }
}

namespace d
{
    /// <summary>
    /// Stack of handlers that run under a lock when the current AppDomain unloads or the process
    /// exits. A single instance is created by the static constructor.
    /// </summary>
    internal class ModuleUninitializer : System.Collections.Stack
    {
        /// <summary>
        /// Guards the stack for both AddHandler and the unload callback, so a registration cannot
        /// interleave with the handler run.
        /// </summary>
        private static object _Lock;
        internal static ModuleUninitializer _ModuleUninitializer;

        [System.Security.SecuritySafeCritical]
        internal void AddHandler(System.EventHandler handler)
        {
            // lockTaken keeps Exit from running when Enter did not actually take the lock.
            bool lockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(_Lock, ref lockTaken);
                // PrepareDelegate readies the handler ahead of time, so running it later, during
                // unload, is less likely to fail.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(_Lock);
                }
            }
        }

        [System.Security.SecurityCritical]
        static ModuleUninitializer()
        {
            // _Lock is created before the instance, because the unload callback the instance
            // registers later locks on it.
            _Lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            System.EventHandler unloadHandler = new System.EventHandler(SingletonDomainUnload);
            // One handler is attached to both events, so the registered handlers run whichever of
            // them fires.
            System.AppDomain.CurrentDomain.DomainUnload += unloadHandler;
            System.AppDomain.CurrentDomain.ProcessExit += unloadHandler;
        }

        [System.Security.SecurityCritical]
        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        private void SingletonDomainUnload(object source, System.EventArgs arguments)
        {
            bool lockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(_Lock, ref lockTaken);
                System.Collections.IEnumerator enumerator = this.GetEnumerator();
                try
                {
                    // Stack enumeration starts at the top, so handlers run in reverse order of
                    // registration. They are not popped.
                    while (enumerator.MoveNext())
                    {
                        ((System.EventHandler)enumerator.Current).Invoke(source, arguments);
                    }
                }
                finally
                {
                    // The non-generic enumerator may not implement IDisposable, and the as-cast
                    // skips it in that case.
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(_Lock);
                }
            }
        }
    }
}

namespace d
{
    /// <summary>
    /// Serializable exception with only the default and serialization constructors, so it carries
    /// the base class's default message.
    /// </summary>
    [System.Serializable]
    internal class OpenMPWithMultipleAppdomainsException : System.Exception
    {
        protected OpenMPWithMultipleAppdomainsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
}

namespace BRARERIX.Graphics
{
    /// <summary>
    /// Explicit values start at 1. Renderer.SetBlend casts them unchanged to the native enum.
    /// </summary>
    public enum BlendMode
    {
        MASKBLEND = 1,
        SOLIDBLEND = 2,
        ALPHABLEND = 3,
        LIGHTBLEND = 4,
        SHADEBLEND = 5
    }

    public enum FilterMode
    {
        /// <summary>
        /// POINT and LINEAR follow as 2 and 3.
        /// </summary>
        NONE = 1,
        POINT,
        LINEAR
    }

    public enum PixelFormat
    {
        /// <summary>
        /// Texture2D.GetData treats PY800 as 8 bits per pixel, PY16 as 16 and RGB32 as 32.
        /// LoadTexture picks only RGB32 or PY800.
        /// </summary>
        RGB32 = 1,
        PY800 = 2,
        PY16 = 3
    }

    public enum TextureFlags
    {
        RENDERTARGET = 1,
        DYNAMIC = 2,
        /// <summary>
        /// DEFAULT is 3, numerically RENDERTARGET | DYNAMIC. Both LoadTexture overloads create
        /// textures with it.
        /// </summary>
        DEFAULT = 3
    }
}
