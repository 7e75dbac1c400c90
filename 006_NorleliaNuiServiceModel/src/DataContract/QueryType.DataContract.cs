namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	#region Enum: QueryType

	/// <summary>
	/// Values are implicit; Update is 1 and is described as reading Insert-type schemas, so go by
	/// the member, not its name.
	/// </summary>
	[DataContract]
	public enum QueryType
	{
		// Получает данные по схемам с типом "Select", "ForeignKey".
		[EnumMember]
		Select,
		// Получает данные по схемам с типом "Insert".
		[EnumMember]
		Update,
		// Получает данные по схемам с типом "Delete".
		[EnumMember]
		Delete
	}

	#endregion

}
