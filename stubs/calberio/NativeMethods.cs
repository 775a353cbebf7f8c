// STAND-IN: this file stands in for the native Direct3D renderer ("calberio") that
// 001_msclrinterop's BRARERIX.Graphics wraps. There is no Direct3D here: the stand-in keeps plain
// data in native memory, only what is read back. A texture keeps the pixels it is given and hands
// them back; size, format, flags and handle round-trip; NotifyResize sets the graphics size;
// push/pop keep a matrix stack. Draw, state, clear and flip calls do nothing: nothing is drawn.
// It is compiled into 001's assembly.
using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The native window handle a renderer is initialised on (opaque).
/// </summary>
public struct WindowHandle
{
}

namespace calberio
{
    public enum PixelFormat
    {
        RGB32 = 1,
        PY800 = 2,
        PY16 = 3
    }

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
        NONE = 1,
        POINT,
        LINEAR
    }

    /// <summary>
    /// The renderer object, constructed in the 84 bytes the wrapper allocates.
    /// </summary>
    public unsafe struct Renderer
    {
        public float lineWidth;
        public int graphicsWidth;
        public int graphicsHeight;
        public int initialized;
        public State* state;
    }

    /// <summary>
    /// The matrix stack: kept beside the renderer object.
    /// </summary>
    public unsafe struct State
    {
        public const int MaxDepth = 32;
        public int matrixDepth;
        public fixed float matrices[6 * (MaxDepth + 1)];
    }

    /// <summary>
    /// The common head of textures, shaders and fonts.
    /// </summary>
    public struct GraphicsResource
    {
        public int freed;
    }

    public unsafe struct Texture
    {
        public GraphicsResource resource;
        public int width, height, flags, stride;
        public PixelFormat format;
        public float handleX, handleY;
        public byte* pixels;
    }

    public struct Shader
    {
        public GraphicsResource resource;
    }

    public struct ImageFont
    {
        public GraphicsResource resource;
    }
}

internal static unsafe class NativeMethods
{
    /// <summary>
    /// Zeroes each byte of the block, unlike C++ operator new, which leaves new memory
    /// uninitialised.
    /// </summary>
    public static void* @new(uint size)
    {
        var p = (byte*)Marshal.AllocHGlobal((int)size);
        for (uint i = 0; i < size; i++)
            p[i] = 0;
        return p;
    }

    public static void delete(void* p, uint size)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }

    public static void delete_array(void* p)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }

    static T* New<T>() where T : unmanaged
    {
        return (T*)@new((uint)sizeof(T));
    }

    public static calberio.Renderer* renderer_construct(calberio.Renderer* r)
    {
        r->lineWidth = 1;
        r->state = New<calberio.State>();
        r->state->matrices[0] = r->state->matrices[3] = 1;
        return r;
    }

    public static void renderer_clear(calberio.Renderer* r)
    {
        delete(r->state, 0);
        r->state = null;
    }

    public static int graphics_init(calberio.Renderer* r, WindowHandle* window, bool fullscreen)
    {
        if (r == null || window == null)
            return -1;
        r->initialized = 1;
        return 0;
    }

    public static void graphics_free(calberio.Renderer* r)
    {
        if (r != null)
            r->initialized = 0;
    }

    public static void graphics_notify_resize(calberio.Renderer* r, int width, int height)
    {
        r->graphicsWidth = width;
        r->graphicsHeight = height;
    }

    public static void graphics_free_resource(calberio.Renderer* r, calberio.GraphicsResource* resource)
    {
        // The head stays allocated, so freeing twice finds it marked and does nothing.
        if (resource == null || resource->freed != 0)
            return;
        resource->freed = 1;
    }

    public static calberio.Texture* graphics_create_texture(calberio.Renderer* r, int width, int height, calberio.PixelFormat format, int flags)
    {
        if (r == null || width <= 0 || height <= 0 || format < calberio.PixelFormat.RGB32 || format > calberio.PixelFormat.PY16)
            return null;
        var t = New<calberio.Texture>();
        t->flags = flags;
        Allocate(t, width, height, format);
        return t;
    }

    static int BytesPerPixel(calberio.PixelFormat format)
    {
        return format == calberio.PixelFormat.RGB32 ? 4 : format == calberio.PixelFormat.PY16 ? 2 : 1;
    }

    static void Allocate(calberio.Texture* t, int width, int height, calberio.PixelFormat format)
    {
        if (t->pixels != null)
            Marshal.FreeHGlobal((IntPtr)t->pixels);
        t->width = width;
        t->height = height;
        t->format = format;
        t->stride = width * BytesPerPixel(format);
        t->pixels = (byte*)@new((uint)(t->stride * height));
    }

    public static calberio.Shader* graphics_load_shader(calberio.Renderer* r, string filename)
    {
        return File.Exists(filename) ? graphics_compile_shader(r, File.ReadAllText(filename), (int)new FileInfo(filename).Length) : null;
    }

    public static calberio.Shader* graphics_compile_shader(calberio.Renderer* r, string source, int length)
    {
        if (r == null || string.IsNullOrEmpty(source))
            return null;
        return New<calberio.Shader>();
    }

    public static void graphics_set_shader(calberio.Renderer* r, calberio.Shader* shader) { }

    public static int graphics_set_target(calberio.Renderer* r, calberio.Texture* target)
    {
        return target != null && target->resource.freed != 0 ? -1 : 0;
    }

    public static void graphics_draw_setfont(calberio.Renderer* r, calberio.ImageFont* font) { }
    public static void graphics_draw_rectangle(calberio.Renderer* r, float x, float y, float w, float h) { }
    public static void graphics_draw_filled_rectangle(calberio.Renderer* r, float x, float y, float w, float h) { }
    public static void graphics_draw_line(calberio.Renderer* r, float x0, float y0, float x1, float y1) { }
    public static void graphics_draw_ellipse(calberio.Renderer* r, float x, float y, float w, float h) { }
    public static void graphics_draw_texture(calberio.Renderer* r, calberio.Texture* t, float x, float y, int srcX, int srcY, int srcWidth, int srcHeight, float sx, float sy, float angle) { }
    public static void graphics_draw_texture(calberio.Renderer* r, calberio.Texture* t, float x, float y, int srcX, int srcY, int srcWidth, int srcHeight) { }
    public static void graphics_draw_texture(calberio.Renderer* r, calberio.Texture* t, float x, float y, float sx, float sy, float angle) { }
    public static void graphics_draw_texture(calberio.Renderer* r, calberio.Texture* t, float x, float y) { }

    public static int graphics_flip(calberio.Renderer* r)
    {
        return r == null || r->initialized == 0 ? -1 : 0;
    }

    public static void graphics_cls(calberio.Renderer* r, float red, float green, float blue) { }

    public static int graphics_reset(calberio.Renderer* r)
    {
        return r != null && r->initialized != 0 ? 0 : -1;
    }

    public static int graphics_is_devicevalid(calberio.Renderer* r)
    {
        return r != null && r->initialized != 0 ? 0 : -1;
    }

    public static void graphics_flush(calberio.Renderer* r)
    {
    }

    /// <summary>
    /// The current matrix (ix, iy, jx, jy, tx, ty) is the one at the stack's depth.
    /// </summary>
    static float* Matrix(calberio.Renderer* r)
    {
        return r->state->matrices + 6 * r->state->matrixDepth;
    }

    public static void graphics_set_matrix(calberio.Renderer* r, float ix, float iy, float jx, float jy, float tx, float ty)
    {
        float* m = Matrix(r);
        m[0] = ix; m[1] = iy; m[2] = jx; m[3] = jy; m[4] = tx; m[5] = ty;
    }

    /// <summary>
    /// Applies (ix, iy, jx, jy, tx, ty) before the current matrix.
    /// </summary>
    public static void graphics_transform(calberio.Renderer* r, float ix, float iy, float jx, float jy, float tx, float ty)
    {
        float* m = Matrix(r);
        graphics_set_matrix(r,
            ix * m[0] + iy * m[2], ix * m[1] + iy * m[3],
            jx * m[0] + jy * m[2], jx * m[1] + jy * m[3],
            tx * m[0] + ty * m[2] + m[4], tx * m[1] + ty * m[3] + m[5]);
    }

    public static void graphics_translate(calberio.Renderer* r, float x, float y) { graphics_transform(r, 1, 0, 0, 1, x, y); }
    public static void graphics_scale(calberio.Renderer* r, float x, float y) { graphics_transform(r, x, 0, 0, y, 0, 0); }

    public static void graphics_rotate(calberio.Renderer* r, float angle)
    {
        float c = (float)Math.Cos(angle * Math.PI / 180), s = (float)Math.Sin(angle * Math.PI / 180);
        graphics_transform(r, c, s, -s, c, 0, 0);
    }

    public static void graphics_push_matrix(calberio.Renderer* r)
    {
        if (r->state->matrixDepth < calberio.State.MaxDepth)
        {
            float* m = Matrix(r);
            r->state->matrixDepth++;
            graphics_set_matrix(r, m[0], m[1], m[2], m[3], m[4], m[5]);
        }
    }

    public static void graphics_pop_matrix(calberio.Renderer* r)
    {
        if (r->state->matrixDepth > 0)
            r->state->matrixDepth--;
    }

    public static void graphics_set_blend(calberio.Renderer* r, calberio.BlendMode blend) { }
    public static void graphics_set_filter(calberio.Renderer* r, calberio.FilterMode filter) { }
    public static void graphics_set_viewport(calberio.Renderer* r, int x, int y, int width, int height) { }
    public static void graphics_set_color(calberio.Renderer* r, float red, float green, float blue) { }
    public static void graphics_set_alpha(calberio.Renderer* r, float alpha) { }

    /// <summary>
    /// Copies the pixels of another texture of the same size and format.
    /// </summary>
    public static void texture_copy_from(calberio.Texture* t, void* source, uint x, uint y, uint level)
    {
        var s = (calberio.Texture*)source;
        if (s != null && s->width == t->width && s->height == t->height && s->format == t->format)
            Buffer.MemoryCopy(s->pixels, t->pixels, t->stride * t->height, t->stride * t->height);
    }

    /// <summary>
    /// Takes width x height pixels of the format, rows stride bytes apart.
    /// </summary>
    public static void texture_data(calberio.Texture* t, byte* data, int width, int height, calberio.PixelFormat format, int stride, bool flip)
    {
        if (width != t->width || height != t->height || format != t->format)
            Allocate(t, width, height, format);
        for (int row = 0; row < height; row++)
            Buffer.MemoryCopy(data + row * stride, t->pixels + row * t->stride, t->stride, t->stride);
    }

    public static bool texture_get_data(calberio.Texture* t, void* dest, int stride)
    {
        if (t->pixels == null || t->resource.freed != 0)
            return false;
        for (int row = 0; row < t->height; row++)
            Buffer.MemoryCopy(t->pixels + row * t->stride, (byte*)dest + row * stride, t->stride, t->stride);
        return true;
    }

    public static calberio.PixelFormat texture_get_format(calberio.Texture* t) { return t->format; }
    public static int texture_get_width(calberio.Texture* t) { return t->width; }
    public static int texture_get_height(calberio.Texture* t) { return t->height; }
    public static int texture_get_flags(calberio.Texture* t) { return t->flags; }
    public static float texture_get_handle_x(calberio.Texture* t) { return t->handleX; }
    public static float texture_get_handle_y(calberio.Texture* t) { return t->handleY; }

    public static void texture_set_handle(calberio.Texture* t, float x, float y)
    {
        t->handleX = x;
        t->handleY = y;
    }

    /// <summary>
    /// MSVC's __ExceptionPtrCopy copies a std::exception_ptr and adds a reference to the exception
    /// it holds; this stub copies only the first 8 bytes and counts no reference.
    /// </summary>
    public static void __ExceptionPtrCopy(void* target, void* source)
    {
        *(long*)target = *(long*)source;
    }

    /// <summary>
    /// MSVC's __ExceptionPtrDestroy drops the reference a std::exception_ptr holds; this stub only
    /// zeroes the first 8 bytes of target and releases nothing.
    /// </summary>
    public static void __ExceptionPtrDestroy(void* target)
    {
        *(long*)target = 0;
    }
}
