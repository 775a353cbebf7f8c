/*
 * Integer slider menu button with an auto switch and ValueChanged.
 */
using System;

namespace PluginInterface
{
    public interface IMenuSliderButton : IMenuButton, IMenuSwitchInterface
    {
        event EventHandler ValueChanged;

        int Minimum { get; set; }
        int Maximum { get; set; }
        int Value { get; set; }
    }
}
