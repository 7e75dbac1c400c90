namespace Norlelia.Core.Translation
{
	/// <summary>
	/// Parses the key of a configuration resource.
	/// </summary>
	internal interface IConfigurationKeyParser
	{
		IConfigurationResourceInfo ParseConfigurationKey(string resourceKey);
	}
}
