namespace Norlelia.Nui.ServiceModel
{
	#region Interface: IDataValueTypeConverter

	/// <summary>
	/// Converts a value that a client sent to the type of a data value type.
	/// </summary>
	internal interface IDataValueTypeConverter
	{
		/// <summary>
		/// Converts <paramref name="value"/> to the type of the data value type named
		/// <paramref name="dataValueTypeName"/>.
		/// </summary>
		object ConvertToDataValueType(object value, string dataValueTypeName);
	}

	#endregion
}
