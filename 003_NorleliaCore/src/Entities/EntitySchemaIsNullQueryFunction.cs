/*
 * Pairs a check expression with a replacement expression for an entity schema query. The two
 * supply the joins and the arguments, and the check expression gives the result type. In meta data
 * they are stored as nested objects named by the two constants. At build time they become the
 * inputs of an IsNullQueryFunction.
 */
namespace Norlelia.Core.Entities
{
	using System.Collections.ObjectModel;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaIsNullQueryFunction

	/// <summary>
	/// Value of the check expression, or of the replacement expression when the check expression is
	/// null.
	/// </summary>
	public class EntitySchemaIsNullQueryFunction : EntitySchemaQueryFunction
	{

		#region Constants: Private

		/// <summary>
		/// These are the keys of the two nested objects in the meta data; reading and writing must
		/// use the same names.
		/// </summary>
		private const string CheckExpressionPropertyName = "NF1";
		private const string ReplacementExpressionPropertyName = "NF2";

		#endregion

		#region Constructors: Public

		public EntitySchemaIsNullQueryFunction(EntitySchemaQuery parentQuery) : base(parentQuery) {
		}

		public EntitySchemaIsNullQueryFunction(EntitySchemaIsNullQueryFunction source) : base(source) {
			CheckExpression = source.CheckExpression == null
				? null : new EntitySchemaQueryExpression(source.CheckExpression);
			ReplacementExpression = source.ReplacementExpression == null
				? null : new EntitySchemaQueryExpression(source.ReplacementExpression);
		}

		#endregion

		#region Properties: Public

		public EntitySchemaQueryExpression CheckExpression { get; set; }

		public EntitySchemaQueryExpression ReplacementExpression { get; set; }

		public override string QueryAlias {
			get {
				return "IsNull" + CheckExpression?.QueryColumnAlias;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// ReadInto enters the nested object and ReadOut leaves it, mirroring WriteStartObject and
		/// WriteFinishObject. The new expression gets this function's ParentQuery before its meta
		/// data is read.
		/// </summary>
		private EntitySchemaQueryExpression ReadExpression(DataReader reader) {
			reader.ReadInto();
			var expression = new EntitySchemaQueryExpression { ParentQuery = ParentQuery };
			expression.ReadMetaData(reader);
			reader.ReadOut();
			return expression;
		}

		private static void WriteExpression(DataWriter writer, string name, EntitySchemaQueryExpression expression) {
			// A missing expression writes nothing, so on reading its property keeps its current
			// value, which is null for a function built from a parent query.
			if (expression == null) {
				return;
			}
			writer.WriteStartObject(name);
			expression.WriteMetaData(writer);
			writer.WriteFinishObject();
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles its own properties first; names other than the two keys pass
			// through the switch unchanged.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case CheckExpressionPropertyName:
					CheckExpression = ReadExpression(reader);
					break;
				case ReplacementExpressionPropertyName:
					ReplacementExpression = ReadExpression(reader);
					break;
			}
		}

		#endregion

		#region Methods: Internal

		internal override void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			CheckExpression?.AddUsingJoinedExpressions(expressions);
			ReplacementExpression?.AddUsingJoinedExpressions(expressions);
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			// Base data is written first, then the check, then the replacement; ApplyMetaDataValue
			// picks them out by name.
			base.WriteMetaData(writer);
			WriteExpression(writer, CheckExpressionPropertyName, CheckExpression);
			WriteExpression(writer, ReplacementExpressionPropertyName, ReplacementExpression);
		}

		public override QueryColumnExpression CreateQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			// Both expressions must be set here, while the alias, the caption and the join and
			// meta data members accept null.
			return new QueryColumnExpression(new IsNullQueryFunction(
				CheckExpression.CreateQueryColumnExpression(dbSecurityEngine),
				ReplacementExpression.CreateQueryColumnExpression(dbSecurityEngine)));
		}

		public override DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			// The result takes the check expression's type; the replacement's type is not
			// consulted.
			return CheckExpression.GetResultDataValueType(dataValueTypeManager);
		}

		public override bool GetIsSupportedDataValueType(DataValueType dataValueType) {
			return true;
		}

		public override string GetCaption() {
			// The caption is the check expression's caption alone, or null when it is not set.
			return CheckExpression?.GetCaption();
		}

		public override EntitySchemaQueryExpressionCollection GetArguments() {
			EntitySchemaQueryExpressionCollection arguments = base.GetArguments();
			arguments.Add(CheckExpression);
			arguments.Add(ReplacementExpression);
			return arguments;
		}

		public override object Clone() {
			return new EntitySchemaIsNullQueryFunction(this);
		}

		#endregion

	}

	#endregion

}
