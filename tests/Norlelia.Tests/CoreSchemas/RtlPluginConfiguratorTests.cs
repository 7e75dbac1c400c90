namespace Norlelia.Tests.CoreSchemas
{
	using dotless.Core.Plugins;
	using Norlelia.Core.Rtl;
	using Xunit;

	/// <summary>
	/// The configurator through which the stylesheet compiler finds and creates the right-to-left plugin of the
	/// schemas' stylesheets: found by its name or by the plugin type it configures.
	/// </summary>
	public class RtlPluginConfiguratorTests
	{
		[Fact]
		public void ConfiguratorNamesThePluginTypeItCreates() {
			var configurator = new RtlPluginConfigurator();

			IPlugin plugin = configurator.CreatePlugin();

			Assert.False(string.IsNullOrEmpty(configurator.Name));
			Assert.False(string.IsNullOrEmpty(configurator.Description));
			Assert.Equal(typeof(RtlPlugin), configurator.Configurates);
			Assert.True(Assert.IsType<RtlPlugin>(plugin).ForceRtlTransform);
		}
	}
}
