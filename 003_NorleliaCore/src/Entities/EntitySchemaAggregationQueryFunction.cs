/*
 * Turns an aggregate such as count, sum or maximum over one entity query expression into a
 * database query column, reports its result type and which argument types it accepts, and reads
 * and writes itself as metadata. Reading in ApplyMetaDataValue and writing in WriteMetaData match
 * on the same two property names, so both sides must change together. The copy constructor, used
 * by Clone, builds a new argument expression from the source's one rather than sharing it.
 */
namespace Norlelia.Core.Entities
{
	using System.Collections.ObjectModel;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaAggregationQueryFunction

	/// <summary>
	/// Aggregation (count, sum, average, minimum, maximum) of its argument over the selected rows.
	/// </summary>
	public class EntitySchemaAggregationQueryFunction : EntitySchemaQueryFunction
	{

		#region Constants: Private

		/// <summary>
		/// Keys under which the aggregation type and the argument are stored in metadata;
		/// ApplyMetaDataValue matches on the same constants.
		/// </summary>
		private const string AggregationTypePropertyName = "AF1";
		private const string ExpressionPropertyName = "AF2";

		#endregion

		#region Constructors: Public

		public EntitySchemaAggregationQueryFunction(EntitySchemaQuery parentQuery) : base(parentQuery) {
		}

		public EntitySchemaAggregationQueryFunction(AggregationTypeStrict aggregationType,
				EntitySchemaQueryExpression expression, EntitySchemaQuery parentQuery) : base(parentQuery) {
			AggregationType = aggregationType;
			Expression = expression;
		}

		public EntitySchemaAggregationQueryFunction(EntitySchemaAggregationQueryFunction source) : base(source) {
			AggregationType = source.AggregationType;
			AggregationEvalType = source.AggregationEvalType;
			Expression = source.Expression == null ? null : new EntitySchemaQueryExpression(source.Expression);
		}

		#endregion

		#region Properties: Public

		public AggregationTypeStrict AggregationType { get; set; }

		/// <summary>
		/// How the values are taken in: all of them or the distinct ones.
		/// </summary>
		public AggregationEvalType AggregationEvalType { get; set; }

		/// <summary>
		/// Argument of the function.
		/// </summary>
		public EntitySchemaQueryExpression Expression { get; set; }

		public override string QueryAlias {
			get {
				// Joins the enum name with the argument's column alias, so Count with no argument
				// gives just "Count".
				return AggregationType + Expression?.QueryColumnAlias;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case AggregationTypePropertyName:
					AggregationType = reader.GetEnumValue<AggregationTypeStrict>();
					break;
				case ExpressionPropertyName:
					// The argument is a nested object, so the reader steps into it and ReadOut
					// must follow to return to this function's level. The new expression gets this
					// function's parent query before it reads its own metadata.
					reader.ReadInto();
					Expression = new EntitySchemaQueryExpression { ParentQuery = ParentQuery };
					Expression.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		#endregion

		#region Methods: Internal

		internal override void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			Expression?.AddUsingJoinedExpressions(expressions);
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(AggregationTypePropertyName, AggregationType, AggregationTypeStrict.None);
			if (Expression != null) {
				writer.WriteStartObject(ExpressionPropertyName);
				Expression.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		public override QueryColumnExpression CreateQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			// Only Count may lack an argument; it becomes COUNT(*). Every other aggregation needs
			// a non-null Expression here.
			QueryColumnExpression argument = AggregationType == AggregationTypeStrict.Count && Expression == null
				? new QueryColumnExpression { ExpressionType = QueryColumnExpressionType.Asterisk }
				: Expression.CreateQueryColumnExpression(dbSecurityEngine);
			return new QueryColumnExpression(new AggregationQueryFunction(AggregationType, argument) {
				AggregationEvalType = AggregationEvalType
			});
		}

		public override DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			// Count always yields Integer whatever its argument; the other aggregations report the
			// argument's own type.
			if (AggregationType == AggregationTypeStrict.Count) {
				return dataValueTypeManager.GetInstanceByName("Integer");
			}
			return Expression.GetResultDataValueType(dataValueTypeManager);
		}

		public override bool GetIsSupportedDataValueType(DataValueType dataValueType) {
			// Count accepts any type, Min and Max also accept DateTime besides numbers, and the
			// rest, such as Sum, accept only numeric types.
			switch (AggregationType) {
				case AggregationTypeStrict.Count:
					return true;
				case AggregationTypeStrict.Min:
				case AggregationTypeStrict.Max:
					return dataValueType.IsNumeric || dataValueType.ValueType == typeof(System.DateTime);
				default:
					return dataValueType.IsNumeric;
			}
		}

		public override string GetCaption() {
			// Sum over an argument captioned "Amount" gives "Sum(Amount)"; with no argument the
			// parentheses stay empty, as in "Count()".
			return AggregationType + "(" + Expression?.GetCaption() + ")";
		}

		public override EntitySchemaQueryExpressionCollection GetArguments() {
			// Appends the single argument to the base list only when one is set.
			EntitySchemaQueryExpressionCollection arguments = base.GetArguments();
			if (Expression != null) {
				arguments.Add(Expression);
			}
			return arguments;
		}

		public override object Clone() {
			return new EntitySchemaAggregationQueryFunction(this);
		}

		#endregion

	}

	#endregion

}
