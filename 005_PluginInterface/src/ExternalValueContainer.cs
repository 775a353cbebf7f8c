/*
 * Pairs a value with a Type fixed at construction; the value stays settable afterwards.
 */
using System;
using System.Windows.Forms;

namespace PluginInterface
{
	public class ExternalValueContainer
	{
		public ExternalValueContainer(Type t, Object value)
		{
			Type = t;
			Value = value;
		}

		public Type Type { get; private set; }
		public object Value { get; set; }
	}
}
