namespace Norlelia.Core.DB
{
	using System.Linq;
	using Norlelia.Core.Entities;

	#region Class: ReferenceSchemaCollectionDBMetaTypeConverter

	/// <summary>
	/// Stores an <see cref="EntitySchemaColumnReferenceSchemaCollection"/> as the comma separated
	/// unique identifiers of its schemas.
	/// </summary>
	public class ReferenceSchemaCollectionDBMetaTypeConverter : DBMetaTypeConverter
	{

		#region Methods: Public

		public override object ConvertToDBValue(object value) {
			var collection = value as EntitySchemaColumnReferenceSchemaCollection;
			return collection == null ? value : string.Join(",", collection.Select(item => item.ReferenceSchemaUId.ToString()));
		}

		#endregion

	}

	#endregion

}
