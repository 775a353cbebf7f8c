/*
 * Slider menu button with double Minimum, Maximum and Value, an auto switch and ValueChanged.
 */
using System;

namespace PluginInterface
{
    public interface IMenuAbsSliderButton : IMenuButton, IMenuSwitchInterface
    {
        event EventHandler ValueChanged;

        double Minimum { get; set; }
        double Maximum { get; set; }
        double Value { get; set; }
    }
}
