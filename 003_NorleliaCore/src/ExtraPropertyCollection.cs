namespace Norlelia.Core
{
	#region Class: ExtraPropertyCollection

	/// <summary>
	/// Additional properties of a schema manager item.
	/// </summary>
	public class ExtraPropertyCollection : BaseExtraPropertyCollection<ExtraProperty>
	{
	}

	#endregion
}
