/*
 * Condition that compares a left expression and a right expression with a comparison type, Equal
 * by default. Each expression sits in its own named object. WriteMetaData writes it through
 * WriteWrappedValue inside that object. ApplyMetaDataValue steps into the object, reads the
 * expression with ReadWrappedValue and steps back out, so the two sides must stay symmetric. The
 * copy constructor clones both expressions, so a copy shares no expression instance with its
 * source.
 */
namespace Norlelia.Core.BusinessRules.Meta.Concrete.Conditions
{
	using Norlelia.Common;
	using Norlelia.Core.BusinessRules.Meta.Abstract.Conditions;
	using Norlelia.Core.BusinessRules.Meta.Concrete.Expressions;

	internal class ComparisonBusinessRuleCondition : BaseBusinessRuleCondition,
		IComparisonBusinessRuleCondition<BaseBusinessRuleExpression>
	{

		#region Constants: Private

		private const string ComparisonTypePropertyName = "ComparisonType";
		private const string LeftExpressionPropertyName = "LeftExpression";
		private const string RightExpressionPropertyName = "RightExpression";

		#endregion

		#region Constructors: Protected

		protected ComparisonBusinessRuleCondition(ComparisonBusinessRuleCondition source) : base(source)
		{
			// Both expressions must be set on the source, because Clone is called on each with no
			// null check.
			LeftExpression = source.LeftExpression.Clone() as BaseBusinessRuleExpression;
			ComparisonType = source.ComparisonType;
			RightExpression = source.RightExpression.Clone() as BaseBusinessRuleExpression;
		}

		#endregion

		#region Constructors: Public

		public ComparisonBusinessRuleCondition()
		{
			// Equal is also the default WriteMetaData passes for ComparisonType.
			ComparisonType = BusinessRuleComparisonType.Equal;
		}

		#endregion

		#region Properties: Public

		public BaseBusinessRuleExpression LeftExpression { get; set; }

		public BusinessRuleComparisonType ComparisonType { get; set; }

		public BaseBusinessRuleExpression RightExpression { get; set; }

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			// Every name has already gone to the base call above; names not listed here end there.
			switch (reader.CurrentName) {
				case ComparisonTypePropertyName:
					ComparisonType = reader.GetEnumValue<BusinessRuleComparisonType>();
					return;
				case LeftExpressionPropertyName:
					reader.ReadInto();
					LeftExpression = ReadWrappedValue<BaseBusinessRuleExpression>(reader);
					reader.ReadOut();
					break;
				case RightExpressionPropertyName:
					reader.ReadInto();
					RightExpression = ReadWrappedValue<BaseBusinessRuleExpression>(reader);
					reader.ReadOut();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone()
		{
			return new ComparisonBusinessRuleCondition(this);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(ComparisonTypePropertyName, ComparisonType, BusinessRuleComparisonType.Equal);
			// Both expression objects are written with no null check, unlike a group's Items,
			// which are skipped when null.
			writer.WriteStartObject(LeftExpressionPropertyName);
			WriteWrappedValue(writer, LeftExpression);
			writer.WriteFinishObject();
			writer.WriteStartObject(RightExpressionPropertyName);
			WriteWrappedValue(writer, RightExpression);
			writer.WriteFinishObject();
		}

		#endregion

	}

}
