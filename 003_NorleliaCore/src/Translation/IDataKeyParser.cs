namespace Norlelia.Core.Translation
{
	/// <summary>
	/// Parses the key of a data resource.
	/// </summary>
	internal interface IDataKeyParser
	{
		IDataResourceInfo ParseDataKey(string resourceKey);
	}
}
