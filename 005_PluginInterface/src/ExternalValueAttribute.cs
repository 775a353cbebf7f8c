/*
 * Marker attribute with no data; Plugin registers properties carrying it as external values.
 */
using System;

namespace PluginInterface
{
	public class ExternalValueAttribute : Attribute
	{
		public ExternalValueAttribute()
		{
		}
	}
}
