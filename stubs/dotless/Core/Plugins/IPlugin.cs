// Stand-in for the dotless stylesheet compiler (dotless.Core): the plugin contract that the
// compiler applies to a parsed stylesheet. Only what the callers name is here.
namespace dotless.Core.Plugins
{
	/// <summary>
	/// A plugin of the stylesheet compiler.
	/// </summary>
	public interface IPlugin
	{
	}
}
