using System;
using System.Resources;

namespace PluginInterface
{
	/// <summary>
	/// One factory per add-in file, holding at most one instance that GetInstance returns.
	/// </summary>
	public interface IPluginFactory
	{
		IPlugin GetInstance();
		IPlugin CreateInstance(IPluginContext ctx);
		void DestroyInstance();
		string Name { get; }
	}

	// Generic version of IPluginFactory, one per each interface implementation
	public class PluginFactory<TPlugin> : IPluginFactory where TPlugin : IPlugin
	{
		private ResourceManager _resoucreManager;
		private IPlugin plugin = null; // Concrete implementation
		/// <summary>
		/// Static per closed generic type, so the last factory built for a TPlugin replaces this.
		/// </summary>
		public static IPluginFactory Instance { get; private set; }

		private string _name;

		public virtual string Name { get { return _name; } protected set { _name = value; } }

		public PluginFactory(string name)
		{
			// Just storing instance here is enough as only one use per class assumed
			Instance = this;
			_name = name;
		}

		public IPlugin GetInstance()
		{
			return plugin;
		}

		public IPlugin CreateInstance(IPluginContext ctx)
		{
			// Only one instance per class is ever needed.
			if (plugin == null)
			{
				// TPlugin needs a public constructor that takes the context. Later calls return
				// the first plugin and ignore ctx.
				plugin = (IPlugin)Activator.CreateInstance(typeof(TPlugin), ctx);
			}
			return plugin;
		}

		public void DestroyInstance()
		{
			if (plugin != null)
			{
				// This only drops the reference. The next CreateInstance builds a new plugin with
				// its own context.
				plugin = null;
			}
		}
	}
}
