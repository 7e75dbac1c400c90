/*
 * Expression that holds a constant Value together with the UId of its data value type.
 * DataValueType is looked up by UId through EntitySchema.DataValueTypeManager on every access, and
 * its ValueType decides how Value is read and written. Reading therefore depends on order. The
 * type UId must already be applied when the Value entry arrives, because that lookup uses whatever
 * UId is set at that moment. WriteMetaData writes the UId before the Value.
 */
namespace Norlelia.Core.BusinessRules.Meta.Concrete.Expressions
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Meta.Abstract.Expressions;
	using Norlelia.Core.Entities;

	internal class ConstantBusinessRuleExpression : BaseBusinessRuleExpression, IConstantBusinessRuleExpression
	{
		#region Constants: Private

		private const string DataValueTypeUIdPropertyName = "DataValueTypeUId";
		private const string ValuePropertyName = "Value";

		#endregion

		#region Constructors: Protected

		protected ConstantBusinessRuleExpression(ConstantBusinessRuleExpression source) : base(source)
		{
			DataValueTypeUId = source.DataValueTypeUId;
			// Value is assigned, not cloned, so for a reference type the copy points to the same
			// object.
			Value = source.Value;
		}

		#endregion

		#region Constructors: Public

		public ConstantBusinessRuleExpression() { }

		#endregion

		#region Properties: Public

		public Guid DataValueTypeUId { get; set; }

		public DataValueType DataValueType => EntitySchema.DataValueTypeManager.GetInstanceByUId(DataValueTypeUId);

		public object Value { get; set; }

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case DataValueTypeUIdPropertyName:
					DataValueTypeUId = reader.GetGuidValue();
					return;
				case ValuePropertyName:
					// The value is read as the CLR type of the data value type resolved from the
					// DataValueTypeUId already applied.
					Value = reader.GetValue(DataValueType.ValueType);
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone()
		{
			return new ConstantBusinessRuleExpression(this);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(DataValueTypeUIdPropertyName, DataValueTypeUId, Guid.Empty);
			// Null is passed as the default for Value, and the value type comes from the same
			// lookup used when reading.
			writer.WriteValue(ValuePropertyName, DataValueType.ValueType, Value, null);
		}

		#endregion

	}
	
}
