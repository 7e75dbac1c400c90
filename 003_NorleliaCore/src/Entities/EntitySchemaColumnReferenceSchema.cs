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
