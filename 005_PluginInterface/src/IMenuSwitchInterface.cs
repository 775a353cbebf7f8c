/*
 * Optional auto mode for slider buttons: an availability flag, its value and a change event.
 */
using System;

namespace PluginInterface
{
    public interface IMenuSwitchInterface
    {
        event EventHandler AutoChanged;

        bool HasAuto { get; set; }
        bool AutoValue { get; set; }
    }
}
