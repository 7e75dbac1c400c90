namespace Norlelia.Core.DB
{
	#region Class: DataValueTypeDBMetaTypeConverter

	/// <summary>
	/// Stores a <see cref="DataValueType"/> property by its unique identifier.
	/// </summary>
	public class DataValueTypeDBMetaTypeConverter : DBMetaTypeConverter
	{

		#region Methods: Public

		public override object ConvertToDBValue(object value) {
			var dataValueType = value as DataValueType;
			return dataValueType == null ? value : dataValueType.UId;
		}

		#endregion

	}

	#endregion

}
