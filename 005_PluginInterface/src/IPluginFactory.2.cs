namespace PluginInterface
{
    /// <summary>
    /// One factory per add-in file, holding at most one instance that GetInstance returns.
    /// </summary>
    public interface IPluginFactory
    {
        string Name { get; }

        void DestroyInstance();

        IPlugin CreateInstance(IPluginContext ctx);

        IPlugin GetInstance();
    }
}
