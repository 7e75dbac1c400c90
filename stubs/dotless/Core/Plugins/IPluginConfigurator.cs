// Stand-in for the dotless stylesheet compiler (dotless.Core): the configurator through which
// the compiler creates a plugin. Only the members the callers implement are here.
namespace dotless.Core.Plugins
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Creates a configured plugin.
	/// </summary>
	public interface IPluginConfigurator
	{
		string Name { get; }

		string Description { get; }

		Type Configurates { get; }

		IPlugin CreatePlugin();

		IEnumerable<IPluginParameter> GetParameters();

		void SetParameterValues(IEnumerable<IPluginParameter> parameters);
	}
}
