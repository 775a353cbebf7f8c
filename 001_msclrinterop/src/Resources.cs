/*
 * Wraps native graphics objects in managed classes. Each constructor asks the native layer for a
 * texture or shader through the renderer's internal handle, and throws if it gets back a null
 * pointer. It then stores that same pointer a second time, cast to the generic graphics resource
 * type.
 */
namespace BRARERIX.Graphics
{
    public partial class Texture2D
    {
        internal unsafe Texture2D(Renderer renderer, int width, int height, PixelFormat format, TextureFlags flags)
            : base(renderer)
        {
            // The format and flags are passed as their numeric values, so the managed PixelFormat
            // and TextureFlags must keep the native numbering.
            _texture = NativeMethods.graphics_create_texture(renderer.getInternal(), width, height, (calberio.PixelFormat)format, (int)flags);
            if (_texture == null)
            {
                throw new System.Exception("Failed to create texture.");
            }
            // The cast runs only after the null check, so _resource is never set from a failed
            // create; both fields then point at one native object.
            _resource = (calberio.GraphicsResource*)_texture;
        }
    }

    public partial class Shader
    {
        internal unsafe Shader(Renderer renderer, string filename)
            : base(renderer)
        {
            _shader = NativeMethods.graphics_load_shader(renderer.getInternal(), filename);
            if (_shader == null)
            {
                throw new System.Exception("Failed to load shader.");
            }
            _resource = (calberio.GraphicsResource*)_shader;
        }

        internal unsafe Shader(Renderer renderer, string source, int length)
            : base(renderer)
        {
            // The source text goes to the native compiler together with the given length, so a
            // length that doesn't match the text reaches native code unchecked.
            _shader = NativeMethods.graphics_compile_shader(renderer.getInternal(), source, length);
            if (_shader == null)
            {
                throw new System.Exception("Failed to compile shader.");
            }
            _resource = (calberio.GraphicsResource*)_shader;
        }
    }

    public partial class ImageFont
    {
        /// <summary>
        /// Passes only the renderer to the base and creates no native object here.
        /// </summary>
        internal ImageFont(Renderer renderer) : base(renderer) { }
    }
}
