// Stand-in for the dotless stylesheet compiler (dotless.Core): a configuration parameter of a
// plugin. Only what the callers name is here.
namespace dotless.Core.Plugins
{
	/// <summary>
	/// A parameter of a plugin configurator.
	/// </summary>
	public interface IPluginParameter
	{
	}
}
