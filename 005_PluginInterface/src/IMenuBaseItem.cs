/*
 * Enabled state, text and name common to the host's menu control wrappers.
 */
namespace PluginInterface
{
    public interface IMenuBaseItem
    {
        bool Enabled { get; set; }
        string Text { get; set; }
        string Name { get; set; }
    }
}
