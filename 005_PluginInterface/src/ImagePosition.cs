/*
 * Where a menu button shows its image relative to its text, as set through
 * IMenuButton.ButtonImagePosition.
 */
namespace PluginInterface
{
    public enum ImagePosition
    {
        Left,
        Right,
        Top,
        Bottom,
        TextOnly,
        ImageOnly
    }
}
