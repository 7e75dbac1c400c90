/*
 * Describes one schema column: its value name, whether it is a lookup, which schemas it
 * references, and its data value type as both an enum and a string.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.ObjectModel;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class EntitySchemaColumnItem : DataItem
	{
		#region Properties

		/// <summary>
		/// Created on first read, so ReferenceSchemaList never returns null. Assigning null only
		/// makes the next read create a new empty collection.
		/// </summary>
		private Collection<Guid> _referenceSchemaList;

		[DataMember]
		public string ColumnValueName { get; set; }

		[DataMember]
		public bool IsLookupType { get; set; }

		[DataMember]
		public Guid ReferenceSchemaUId { get; set; }

		[DataMember]
		public Collection<Guid> ReferenceSchemaList {
			get {
				return _referenceSchemaList ?? (_referenceSchemaList = new Collection<Guid>());
			}
			set {
				_referenceSchemaList = value;
			}
		}

		[DataMember]
		public DataValueType DataValueType { get; set; }

		[DataMember]
		public string ValueType { get; set; }

		#endregion
	}
}
