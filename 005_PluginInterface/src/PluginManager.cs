/*
 * Loads plugin factories from *.icp assemblies in the Plugins folder under the application's
 * startup path, then manages the plugins they create. The first read of PluginFactories scans the
 * folder once and keys each factory by its file's base name. OnLoad creates one instance per
 * factory in PriorityIndex order, runs the registered PreloadFilters on each, and calls OnLoad and
 * SetLanguage on those that pass. UpdatePlugins pushes a new context to the instances and
 * DestroyInstances closes them. All state is static and shared across the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Util;

namespace PluginInterface
{
    public static class PluginManager
    {
        /// <summary>
        /// Factory for each plugin name, that is, the file name up to its first dot. It stays null
        /// until the first scan, which is how InitPlugins knows to run only once.
        /// </summary>
        static Dictionary<string, IPluginFactory> _factoryDict;
        static List<string> _plugins;
        /// <summary>
        /// Null until OnLoad runs. Afterwards it holds, in priority order, only the plugins for
        /// which no matching preload filter threw.
        /// </summary>
        public static List<IPlugin> EnabledPlugins { get; private set; }
        public static bool Initialized { get; private set; } = false;
        /// <summary>
        /// Callbacks keyed by a base type or interface. OnLoad runs every callback whose key is
        /// assignable from a new plugin's type, so entries must be added before OnLoad runs. A
        /// callback that throws rejects that plugin.
        /// </summary>
        public static Dictionary<Type, Action<IPlugin>> PreloadFilters { get; private set; } = new Dictionary<Type, Action<IPlugin>>();

        static string _lang;

        /// <summary>
        /// Only records the language and sets Initialized; plugin discovery happens later, on first
        /// use of PluginFactories.
        /// </summary>
        public static void Init(string lang)
        {
            _lang = lang;

            Initialized = true;
        }

        /// <summary>
        /// Scans the folder once. A failure in a single file is logged and that file skipped, so
        /// one bad assembly does not stop the rest from loading.
        /// </summary>
        private static void InitPlugins()
        {
            if (_factoryDict == null)
            {
                Log.WriteLine("--- Initialize Plugins ---");
                Log.WriteLine(Application.StartupPath + "\\Plugins");
                _plugins = new List<string>();
                _factoryDict = new Dictionary<string, IPluginFactory>();

                foreach (var file in Directory.GetFiles(Application.StartupPath + "//Plugins", "*.icp"))
                {
                    var filename = Path.GetFileName(file);

                    Log.WriteLine("Try to load: " + filename);

                    try
                    {
                        var pluginName = Path.GetFileName(file);
                        // Example: "Ruler.icp" gives the key "Ruler". A second file with the same
                        // base name makes Dictionary.Add throw, and the catch below logs it.
                        pluginName = pluginName.Substring(0, pluginName.IndexOf("."));
                        var factory = CreateFactory(file);

                        // A file with no matching factory type is skipped and not logged as
                        // loaded.
                        if (factory != null)
                        {
                            _plugins.Add(pluginName);
                            _factoryDict.Add(pluginName, factory);
                            Log.WriteLine(filename + "loaded successfully.");
                        }
                    }
                    catch (Exception e)
                    {
                        Log.WriteLine("Error while loading plugin.\n" + e.ToString());
                    }
                }

                Log.WriteLine("--------------------");
            }
        }

        /// <summary>
        /// Every reader goes through this property, which triggers the one-time scan before
        /// returning the factories.
        /// </summary>
        static IEnumerable<IPluginFactory> PluginFactories
        {
            get
            {
                InitPlugins();
                return _factoryDict.Values;
            }
        }

        /// <summary>
        /// Calls OnClose, then DestroyInstance, for each factory that currently has an instance;
        /// factories without one are passed over.
        /// </summary>
        public static void DestroyInstances()
        {
            (from p in PluginFactories
             select p)
                .ToList()
                .ForEach(p =>
                {
                    if (p.GetInstance() != null)
                    {
                        p.GetInstance().OnClose();
                        p.DestroyInstance();
                    }
                });
        }

        /// <summary>
        /// Changes only the value that OnLoad later passes to plugins; this method does not call
        /// SetLanguage on plugins already loaded.
        /// </summary>
        public static void SetLanguage(string lang)
        {
            _lang = lang;
        }

        /// <summary>
        /// Stores the new context, then hands it to the current instance of every factory through
        /// UpdateContext.
        /// </summary>
        public static void UpdatePlugins(IPluginContext pluginContext)
        {
            Context = pluginContext;
            (from p in PluginFactories
            select p)
                .ToList()
                .ForEach(p =>
                 {
                     p.GetInstance().UpdateContext(pluginContext);
                 });
        }

        public static IPluginContext Context { get; private set; }

        /// <summary>
        /// Factories are sorted by ascending PriorityIndex of the PluginExportAttribute on their
        /// class, so index 1 runs before index 5. Every instance is created with the context before
        /// any filter runs, then filters vet each plugin, and OnLoad and SetLanguage run on the
        /// survivors. The attribute lookup takes element [0], so a factory class without
        /// PluginExportAttribute throws during sorting, outside the try below.
        /// </summary>
        public static void OnLoad(IPluginContext context)
        {
            Context = context;
            EnabledPlugins = new List<IPlugin>();

            (from type in (from p in PluginFactories
                           orderby ((p.GetType().GetCustomAttributes(typeof(PluginExportAttribute), false)[0]) as PluginExportAttribute).PriorityIndex
                           select p).ToList().OfType<IPluginFactory>()
             select type).ToList().Select(pf => pf.CreateInstance(context)).ToList().ForEach(p =>
             {
                 try
                 {
                     // A plugin that matches several filters runs each in turn. The first one that
                     // throws skips the remaining filters and rejects the plugin.
                     foreach (var baseType in PreloadFilters.Keys)
                     {
                         if (baseType.IsAssignableFrom(p.GetType()))
                         {
                             PreloadFilters[baseType](p);
                         }
                     }

                     EnabledPlugins.Add(p);
                 }
                 catch
                 {
                     p.OnClose();
                     // Its factory drops it, so DestroyInstances does not close it again.
                     PluginFactories.First(f => f.GetInstance() == p).DestroyInstance();
                 }

             });

            // Runs only after every plugin has been vetted, so EnabledPlugins is already complete
            // when each plugin's OnLoad is called.
            foreach (var plugin in EnabledPlugins)
            {
                plugin.OnLoad();
                plugin.SetLanguage(_lang);
            }
        }

        /// <summary>
        /// Loads the assembly and instantiates a class implementing IPluginFactory whose namespace
        /// equals the file's base name. For "Ruler.icp", a class RulerFactory is found only if it
        /// lives in namespace Ruler. Matching classes in other namespaces give a null type and are
        /// skipped. If several classes match, the last one created is returned, and null is
        /// returned when none match. Activator.CreateInstance needs a parameterless constructor.
        /// </summary>
        private static IPluginFactory CreateFactory(string name)
        {
            IPluginFactory nativeFactory = null;
            Assembly assembly = Assembly.LoadFrom(name);

            if (assembly != null)
            {
                List<string> derivedTypes = FindDerivedTypesFromAssembly(assembly, typeof(IPluginFactory), true);

                if (derivedTypes != null)
                {
                    foreach (string typeName in derivedTypes)
                    {
                        string fileName = new FileInfo(name).Name;
                        var baseName = fileName.Substring(0, fileName.IndexOf("."));
                        var type = assembly.GetType(baseName + "." + typeName);

                        if (type != null)
                        {
                            nativeFactory = (IPluginFactory)Activator.CreateInstance(type);
                        }
                    }
                }
            }

            return nativeFactory;
        }

        /// <summary>
        /// Returns the simple names, not the full names, of types that implement baseType when it
        /// is an interface, or derive from it otherwise. With classOnly set, types that are not
        /// classes are ignored.
        /// </summary>
        private static List<string> FindDerivedTypesFromAssembly(Assembly assembly, Type baseType, bool classOnly)
        {
            List<string> plugins = new List<string>();

            try
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (!classOnly || type.IsClass)
                    {
                        // Interfaces are matched by full name through GetInterface, because
                        // IsSubclassOf does not cover interface implementation.
                        if (baseType.IsInterface)
                        {
                            if (type.GetInterface(baseType.FullName) != null)
                            {
                                plugins.Add(type.Name);
                            }
                        }
                        else
                        {
                            if (type.IsSubclassOf(baseType))
                            {
                                plugins.Add(type.Name);
                            }
                        }
                    }
                }
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types cannot be loaded, each loader exception is written to the log
                // before the exception is rethrown. InitPlugins then logs the failure and skips
                // the file.
                foreach(var ex in e.LoaderExceptions)
                {
                    Log.WriteException(ex);
                }

                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }

            return plugins;
        }

        private static string CheckPlugin(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }

            return new FileInfo(file).Name;
        }

    }
}
