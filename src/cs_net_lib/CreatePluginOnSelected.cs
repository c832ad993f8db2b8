namespace cs_net_lib
{
    /// <summary>
    /// Declared as a field of the plug-in's form; nothing calls a member of it.
    /// </summary>
    public class CreatePluginOnSelected
    {
    }
}
