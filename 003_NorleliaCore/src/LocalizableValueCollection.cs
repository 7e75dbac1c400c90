namespace Norlelia.Core
{
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#region Class: LocalizableValueCollection

	/// <summary>
	/// Collection of the localizable values (strings, images) of a schema.
	/// </summary>
	public class LocalizableValueCollection : Collection<LocalizableValue>
	{
	}

	#endregion

}
