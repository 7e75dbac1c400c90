namespace Norlelia.Core.DB
{
	#region Class: DBMetaTypeConverter

	/// <summary>
	/// Converts a metadata property value into the value kept in the database structure.
	/// </summary>
	public abstract class DBMetaTypeConverter
	{

		#region Methods: Public

		public abstract object ConvertToDBValue(object value);

		#endregion

	}

	#endregion

}
