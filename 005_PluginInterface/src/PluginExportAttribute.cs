using System;

namespace PluginInterface
{
	// Class attribute to tell application when to load this plugin
	public class PluginExportAttribute : Attribute
	{
		/// <summary>
		/// Stores the priority given on the class; it cannot change afterwards.
		/// </summary>
		public PluginExportAttribute(int priorityIndex)
		{
			PriorityIndex = priorityIndex;
		}

		public int PriorityIndex { get; private set; }
	}
}
