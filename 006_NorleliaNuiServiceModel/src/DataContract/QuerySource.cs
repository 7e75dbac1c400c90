namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	#region Enum: QuerySource

	/// <summary>
	/// Values are implicit (Undefined 0, Filter 1, FilterSummary 2), so inserting a member
	/// renumbers the ones after it.
	/// </summary>
	[DataContract]
	public enum QuerySource
	{
		// Не определенный.
		[EnumMember]
		Undefined,
		// Фильтрация
		[EnumMember]
		Filter,
		// Сводка по фильтрации
		[EnumMember]
		FilterSummary
	}

	#endregion

}
