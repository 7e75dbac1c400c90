/*
 * Business rule action that assigns a value, given as an expression, to one column of the entity
 * schema, which it keeps by UId. Column is not stored: every read looks ColumnUId up again in
 * EntitySchema.Columns. Value is a nested object on both sides. WriteMetaData opens an object
 * named Value and writes the expression into it through WriteWrappedValue. ApplyMetaDataValue
 * steps into that object, reads it back through ReadWrappedValue and steps out again, so the two
 * methods must stay symmetric.
 */
namespace Norlelia.Core.BusinessRules.Meta.Concrete.Actions
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Meta.Abstract.Actions;
	using Norlelia.Core.BusinessRules.Meta.Concrete.Expressions;
	using Norlelia.Core.Entities;

	internal class DefaultValueBusinessRuleAction : BaseBusinessRuleAction,
		IDefaultValueBusinessRuleAction<BaseBusinessRuleExpression>
	{

		#region Constants: Private

		private const string ColumnUIdPropertyName = "ColumnUId";
		private const string ValuePropertyName = "Value";

		#endregion

		#region Constructors: Protected

		protected DefaultValueBusinessRuleAction(DefaultValueBusinessRuleAction source) : base(source)
		{
			ColumnUId = source.ColumnUId;
			// The source must have a Value, because Clone is called on it with no null check; the
			// copy gets its own expression instance.
			Value = source.Value.Clone() as BaseBusinessRuleExpression;
		}

		#endregion

		#region Constructors: Public

		public DefaultValueBusinessRuleAction() { }

		#endregion

		#region Properties: Public

		public Guid ColumnUId { get; set; }

		/// <summary>
		/// The lookup runs on every access, so a changed ColumnUId or schema is seen at once.
		/// </summary>
		public EntitySchemaColumn Column => EntitySchema.Columns.GetByUId(ColumnUId);

		public BaseBusinessRuleExpression Value { get; set; }

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ColumnUIdPropertyName:
					ColumnUId = reader.GetGuidValue();
					return;
				case ValuePropertyName:
					// ReadInto and ReadOut bracket the nested Value object; leaving out either one
					// leaves the reader at the wrong depth for the names that follow.
					reader.ReadInto();
					Value = ReadWrappedValue<BaseBusinessRuleExpression>(reader);
					reader.ReadOut();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone()
		{
			return new DefaultValueBusinessRuleAction(this);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			// Guid.Empty is passed as the default for a column that was never set.
			writer.WriteValue(ColumnUIdPropertyName, ColumnUId, Guid.Empty);
			writer.WriteStartObject(ValuePropertyName);
			WriteWrappedValue(writer, Value);
			writer.WriteFinishObject();
		}

		#endregion

	}
}
