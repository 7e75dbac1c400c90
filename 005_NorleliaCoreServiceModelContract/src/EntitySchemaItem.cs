/*
 * Schema description with columns, primary column, filters and paging options. Columns, Filters
 * and PageableOptions are created on first read, so they never return null. PrimaryColumn stays
 * null until it is assigned.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class EntitySchemaItem : DataItem
	{
		#region Properties

		private EntitySchemaItemKind _kind;

		/// <summary>
		/// Assigning a name that starts with Sys and ends with Right, such as SysAccountRight, sets
		/// Kind to RecordRight. Other names leave Kind as it was, and a later assignment to Kind
		/// overrides it.
		/// </summary>
		[DataMember]
		public override string Name {
			get {
				return base.Name;
			}
			set {
				base.Name = value;
				if (!string.IsNullOrEmpty(value) && value.StartsWith("Sys") && value.EndsWith("Right")) {
					_kind = EntitySchemaItemKind.RecordRight;
				}
			}
		}

		[DataMember]
		public EntitySchemaItemKind Kind {
			get {
				return _kind;
			}
			set {
				_kind = value;
			}
		}

		[DataMember]
		public EntitySchemaColumnItem PrimaryColumn { get; set; }

		private DataItemCollection<EntitySchemaColumnItem> _columns;
		[DataMember]
		public DataItemCollection<EntitySchemaColumnItem> Columns {
			get {
				return _columns ?? (_columns = new DataItemCollection<EntitySchemaColumnItem>());
			}
			set {
				_columns = value;
			}
		}

		private EntityFilterCollection _filters;
		[DataMember]
		public EntityFilterCollection Filters {
			get {
				return _filters ?? (_filters = new EntityFilterCollection());
			}
			private set {
				_filters = value;
			}
		}

		[DataMember]
		public bool IsPageable { get; set; }

		/// <summary>
		/// Paging options are created on read whatever IsPageable says, so a reader should check
		/// IsPageable before using them.
		/// </summary>
		private PageableOptions _pageableOptions;
		[DataMember]
		public PageableOptions PageableOptions {
			get {
				return _pageableOptions ?? (_pageableOptions = new PageableOptions());
			}
			set {
				_pageableOptions = value;
			}
		}
		#endregion
	}
}
