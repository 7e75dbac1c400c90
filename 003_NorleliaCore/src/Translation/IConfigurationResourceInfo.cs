namespace Norlelia.Core.Translation
{
	/// <summary>
	/// Information about a resource stored in a configuration schema.
	/// </summary>
	internal interface IConfigurationResourceInfo
	{
		string SchemaName { get; }
		string ResourceKey { get; }
	}
}
