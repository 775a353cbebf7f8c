/*
 * Menu item that holds other menu items, with add, remove and clear, plus flags for vertical
 * layout and centering.
 */
namespace PluginInterface
{
    public interface IMenuContainer : IMenuBaseItem
    {
        void AddItem(IMenuBaseItem item);
        void AddItems(IMenuBaseItem[] items);
        void RemoveItem(IMenuBaseItem item);
        void ClearItems();
        bool VerticalLayout { get; set; }
        bool CenterAlignmentEnabled { get; set; }
    }
}
