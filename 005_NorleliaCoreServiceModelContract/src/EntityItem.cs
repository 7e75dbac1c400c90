/*
 * Entity record for transfer: a schema name, a primary key value and a serialized list of column
 * values, plus a second, non-serialized list for stream columns. AddColumnValueItem converts
 * values to strings and appends them. The indexer reads them back by column name.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Diagnostics;
	using System.Globalization;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	[DebuggerDisplay("Name={SchemaName};Columns={ColumnValues.Count}")]
	public class EntityItem
	{
		#region Properties

		private EntityColumnValueItemCollection _columnValues;
		/// <summary>
		/// StreamColumnValues has no setter and no DataMember, so it is filled only in code and
		/// never serialized.
		/// </summary>
		private EntityColumnValueItemCollection _streamColumnValues;

		[DataMember]
		public string SchemaName { get; set; }

		[DataMember]
		public string PrimaryColumnValue { get; set; }

		[DataMember]
		public EntityColumnValueItemCollection ColumnValues {
			get {
				return _columnValues ?? (_columnValues = new EntityColumnValueItemCollection());
			}
			set {
				_columnValues = value;
			}
		}

		public EntityColumnValueItemCollection StreamColumnValues {
			get {
				return _streamColumnValues ?? (_streamColumnValues = new EntityColumnValueItemCollection());
			}
		}

		/// <summary>
		/// Returns the first column value with exactly this name, or null if there is none or the
		/// name is null or empty.
		/// </summary>
		public EntityColumnValueItem this[string entityColumnName] {
			get {
				return ColumnValues.FindByName(entityColumnName);
			}
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Always appends, even when an item with the same name already exists; in that case the
		/// indexer keeps returning the earlier item.
		/// </summary>
		public EntityColumnValueItem AddColumnValueItem(string valueName, object value) {
			var entityColumnValueItem = new EntityColumnValueItem {
				Name = valueName
			};
			// Null is stored as an empty string, so a null value and an empty string cannot be
			// told apart afterwards.
			if (value == null) {
				entityColumnValueItem.Value = string.Empty;
				ColumnValues.Add(entityColumnValueItem);
				return entityColumnValueItem;
			}
			Type valueType = value.GetType();
			// DateTime is formatted with the invariant culture, so day and month order does not
			// depend on the server culture. Other types use their own ToString.
			if (valueType == typeof(DateTime)) {
				entityColumnValueItem.Value = ((DateTime)value).ToString(CultureInfo.InvariantCulture);
			} else {
				entityColumnValueItem.Value = value.ToString();
			}
			ColumnValues.Add(entityColumnValueItem);
			return entityColumnValueItem;
		}
		#endregion
	}
}
