/*
 * Pairs an arbitrary object with a checked flag for a list entry.
 */
using System;

namespace PluginInterface
{
    public interface IMenuListItem
    {
        object Object { get; set; }
        bool Checked { get; set; }
    }
}
