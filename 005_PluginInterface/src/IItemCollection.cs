using System.Collections.Generic;

namespace PluginInterface
{
    // Summary:
    //     Represents a collection of objects. This interface is the base interface for
    //     object collections that support indexed access to list items.
    public interface IItemCollection : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
        // Summary:
        //     Adds a range of items to the collection.
        //
        // Parameters:
        //   value:
        //     The items to add.
        void AddRange(object[] value);
    }
}
