namespace Norlelia.Core.Entities
{
	using System.Collections.ObjectModel;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	/// <summary>
	/// This is an abstract class that represents function query column.
	/// </summary>
	public abstract class EntitySchemaQueryFunction : MetaItem
	{
		#region Constants: Private

		/// <summary>
		/// Property name: query alias.
		/// </summary>
		private const string QueryAliasPropertyName = "P1";

		#endregion

		#region Fields: Private

		/// <summary>
		/// An instance of a parent collection.
		/// </summary>
		private EntitySchemaQuery _parentQuery;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets query column alias that will be used in SELECT clause.
		/// </summary>
		public abstract string QueryAlias { get; }

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Each function adds the expressions it needs joined into the query to the supplied
		/// collection.
		/// </summary>
		internal abstract void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions);

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates <see cref="QueryColumnExpression"/> from <see cref="EntitySchemaQuery"/>.
		/// </summary>
		/// <param name="dbSecurityEngine">An instance of <see cref="DBSecurityEngine"/>.</param>
		/// <returns>An instance of <see cref="QueryColumnExpression"/>.</returns>
		public abstract QueryColumnExpression CreateQueryColumnExpression(DBSecurityEngine dbSecurityEngine);

		/// <summary>
		/// Gets the type of <see cref="DataValueType" /> value depends on a parent query, column and function.
		/// </summary>
		/// <param name="dataValueTypeManager">An instance of <see cref="DataValueTypeManager" />.</param>
		/// <returns>The type of <see cref="DataValueType" /> value depends on a parent query, column and function.</returns>
		public abstract DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager);

		/// <summary>
		/// Returns true if a function can be applied to the specified <see cref="DataValueType"/>.
		/// </summary>
		/// <param name="dataValueType">Column data type.</param>
		/// <returns>Returns true if the offered function can be applied to the data of the
		/// column or the expression.</returns>
		public abstract bool GetIsSupportedDataValueType(DataValueType dataValueType);

		/// <summary>
		/// Gets localized caption with current aggregation function type.
		/// </summary>
		/// <returns>Localized caption with current aggregation function type.</returns>
		public abstract string GetCaption();

		/// <summary>
		/// Creates an object to access the '<see cref="EntitySchemaQueryExpressionCollection"/>' property.
		/// </summary>
		/// <returns>An instance of <see cref="EntitySchemaQueryExpressionCollection"/> type.</returns>
		public virtual EntitySchemaQueryExpressionCollection GetArguments() {
			// The base returns an empty argument list tied to the parent query; functions that
			// take arguments override this.
			return new EntitySchemaQueryExpressionCollection(ParentQuery);
		}

		/// <summary>
		/// Checks that the function can be applied to the specified data value type.
		/// </summary>
		/// <param name="dataValueType">An instance of <see cref="DataValueType"/>.</param>
		/// <exception cref="UnsupportedTypeException">The data value type is not supported.</exception>
		public void CheckIsSupportedDataValueType(DataValueType dataValueType) {
			// Throws only when GetIsSupportedDataValueType returns false, so callers can check
			// first and get an exception instead of a bool.
			if (!GetIsSupportedDataValueType(dataValueType)) {
				// The exception reports the runtime type of the DataValueType object, not the
				// column's value type.
				throw new UnsupportedTypeException(dataValueType.GetType());
			}
		}

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryFunction"/> class.
		/// </summary>
		/// <param name="parentQuery">Query with this function used.</param>
		protected EntitySchemaQueryFunction(EntitySchemaQuery parentQuery) {
			// The parent query may be null here and set later through ParentQuery.
			_parentQuery = parentQuery;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EntitySchemaQueryFunction"/> class from source.
		/// </summary>
		/// <param name="source">The <see cref="EntitySchemaQueryFunction"/> object to copy.</param>
		protected EntitySchemaQueryFunction(EntitySchemaQueryFunction source) : base(source) {
			// The copy shares the source's parent query object rather than copying it.
			_parentQuery = source.ParentQuery;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets and sets reference to current <see cref="EntitySchemaQuery"/> object.
		/// </summary>
		public EntitySchemaQuery ParentQuery {
			get {
				return _parentQuery;
			}
			set {
				_parentQuery = value;
			}
		}
		
		#endregion
	}
}
