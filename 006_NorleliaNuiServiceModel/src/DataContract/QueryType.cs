namespace Norlelia.Nui.ServiceModel.DataContract
{
	/// <summary>
	/// Query types' enumeration.
	/// </summary>
	public enum QueryType
	{
		/// <summary>
		/// The numeric values may be sent to clients, so keep them stable.
		/// </summary>
		Insert = 0,
		Select = 1,
		Update = 2,
		Delete = 3
	}
}
