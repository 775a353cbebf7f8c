/*
 * Registry that, in its static constructor, builds one instance of every concrete ITool type in
 * this assembly. Tools are then looked up by their ToolType.
 */
using PluginInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PluginMeasurement
{
    public static class ToolEnumerator
    {
        static Dictionary<ToolType, ITool> _tools = new Dictionary<ToolType, ITool>();

        static ToolEnumerator()
        {

            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes().Where(p => typeof(ITool).IsAssignableFrom(p)))
            {
                if (!type.IsInterface && !type.IsAbstract)
                {
                    ITool tool = Activator.CreateInstance(type) as ITool;
                    if (tool != null)
                    {
                        // Each tool type needs a parameterless constructor. Dictionary.Add throws
                        // on a second tool with the same ToolType, which fails type
                        // initialization.
                        _tools.Add(tool.ToolType, tool);
                    }
                }
            }

        }

        public static ITool GetTool(ToolType t)
        {
            if (_tools.ContainsKey(t))
            {
                return _tools[t];
            }
            // A ToolType with no registered tool gives null.
            return null;
        }
    }
}
