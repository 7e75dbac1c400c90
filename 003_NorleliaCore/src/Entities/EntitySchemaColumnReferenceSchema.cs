namespace Norlelia.Core.Entities
{
	using System;
	using Norlelia.Common;

	#region Class: EntitySchemaColumnReferenceSchema

	/// <summary>
	/// One schema that a column may reference.
	/// </summary>
	public class EntitySchemaColumnReferenceSchema : MetaItem
	{

		#region Constants: Private

		private const string ReferenceSchemaUIdPropertyName = "F1";

		#endregion

		#region Constructors: Public

		public EntitySchemaColumnReferenceSchema() {
		}

		public EntitySchemaColumnReferenceSchema(Guid referenceSchemaUId) {
			ReferenceSchemaUId = referenceSchemaUId;
			UId = referenceSchemaUId;
		}

		public EntitySchemaColumnReferenceSchema(EntitySchemaColumnReferenceSchema source) : base(source) {
			ReferenceSchemaUId = source.ReferenceSchemaUId;
		}

		#endregion

		#region Properties: Public

		public Guid ReferenceSchemaUId { get; set; }

		/// <summary>
		/// Caption of the item, shown while no reference schema is set.
		/// </summary>
		public LocalizableString Caption { get; set; } = new LocalizableString();

		/// <summary>
		/// Collection that holds the item; set when the item is added to it.
		/// </summary>
		public EntitySchemaColumnReferenceSchemaCollection ParentCollection { get; internal set; }

		/// <summary>
		/// The schema that <see cref="ReferenceSchemaUId"/> names, found by the manager of the entity schema that
		/// holds the column; null when there is none.
		/// </summary>
		public EntitySchema ReferenceSchema {
			get {
				var parentSchema = ParentMetaSchema as EntitySchema;
				return parentSchema == null ? null : parentSchema.EntitySchemaManager.FindInstanceByUId(ReferenceSchemaUId);
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == ReferenceSchemaUIdPropertyName) {
				ReferenceSchemaUId = reader.GetGuidValue();
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(ReferenceSchemaUIdPropertyName, ReferenceSchemaUId, Guid.Empty);
		}

		public override object Clone() {
			return new EntitySchemaColumnReferenceSchema(this);
		}

		#endregion

	}

	#endregion

}
