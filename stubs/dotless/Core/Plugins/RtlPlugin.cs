// Stand-in for the dotless stylesheet compiler (dotless.Core): the plugin that mirrors a
// stylesheet for right-to-left languages. Only the members the callers set are here; the
// stand-in transforms nothing.
namespace dotless.Core.Plugins
{
	/// <summary>
	/// Right-to-left transform plugin.
	/// </summary>
	public class RtlPlugin : IPlugin
	{
		/// <summary>
		/// Whether the transform is applied whatever the stylesheet's language.
		/// </summary>
		public bool ForceRtlTransform { get; set; }
	}
}
