/*
 * Supplies dotless with the "Rtl" plugin configuration. CreatePlugin returns a new RtlPlugin with
 * ForceRtlTransform turned on and keeps it in _plugin. The configurator exposes no parameters, so
 * SetParameterValues has nothing to apply.
 */
using System;
using System.Collections.Generic;
using dotless.Core.Plugins;

namespace Norlelia.Core.Rtl
{
	[CLSCompliant(false)]
	public class RtlPluginConfigurator : IPluginConfigurator
	{
		#region Properties: Public
		public string Name { get; private set; } = "Rtl";

		public string Description { get; private set; } = "Applies the right-to-left transform to every stylesheet.";

		public Type Configurates { get; private set; } = typeof(RtlPlugin);
		#endregion

		#region Fields: Private
		private IPlugin _plugin;
		#endregion

		#region Methods: Public
		public IPlugin CreatePlugin() {
			var plugin = new RtlPlugin {
				ForceRtlTransform = true
			};
			_plugin = plugin;
			return _plugin;
		}

		public IEnumerable<IPluginParameter> GetParameters() {
			return new List<IPluginParameter>();
		}

		public void SetParameterValues(IEnumerable<IPluginParameter> parameters) {
		}
		#endregion
	}
}
