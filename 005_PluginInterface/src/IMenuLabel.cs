namespace PluginInterface
{
    /// <summary>
    /// A text-only menu item.
    /// </summary>
    public interface IMenuLabel : IMenuBaseItem
    {
    }
}
