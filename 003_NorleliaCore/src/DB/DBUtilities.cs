namespace Norlelia.Core.DB
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.Entities;
	using ParameterDirection = Norlelia.Common.ParameterDirection;

	#endregion

	#region Class: QueryUtilities

	/// <summary>
	/// Provides utility methods for working with <see cref="Norlelia.Core.DB.Query"/>.
	/// </summary>
	public static class QueryUtilities
	{
		#region Methods: Private

		private static QueryCondition AddConditionWithLocalization(Query query, EntitySchema schema,
			EntitySchemaColumn conditionColumn, LogicalOperation logicalOperation, Guid cultureId) {
			// The localization table is joined only once per query, so several localizable
			// conditions share one join. It is a left join, so records with no translation for the
			// culture still match.
			if (!query.HasJoins || !query.Joins.Exists(schema.LocalizationSchemaName)) {
				query
					.LeftOuterJoin(schema.LocalizationSchemaName)
					.On(schema.Name, schema.PrimaryColumn.Name)
					.IsEqual(schema.LocalizationSchemaName, "RecordId")
					.And(schema.LocalizationSchemaName, "SysCultureId").IsEqual(Column.Parameter(cultureId));
			}
			// Takes the localized value when it exists and otherwise falls back to the value in
			// the main table.
			return query.AddCondition(
				Func.IsNull(
					Column.SourceColumn(schema.LocalizationSchemaName,
						conditionColumn.ColumnValueName),
					Column.SourceColumn(schema.Name, conditionColumn.ColumnValueName)
				), logicalOperation);
		}

		#endregion

		#region Methods: Public

		public static void AddDBEngineCompatibleIsEqualCondition(Query query, EntitySchema schema,
				EntitySchemaColumn conditionColumn, object conditionValue, Guid cultureId,
				LogicalOperation logicalOperation = LogicalOperation.And) {
			QueryCondition condition;
			// The default culture stores its text in the main table, so no localization join is
			// made for it.
			if (conditionColumn.IsLocalizable && cultureId != GeneralResourceStorage.DefCultureId) {
				condition = AddConditionWithLocalization(query, schema, conditionColumn, logicalOperation, cultureId);
			} else {
				condition = query.AddCondition(schema.Name, conditionColumn.ColumnValueName, logicalOperation);
			}
			var conditionValueExpression = Column.Parameter(conditionValue, conditionColumn.DataValueType);
			// Some engines cannot compare certain value types with equality, for example large
			// text. For those types the engine asks for LIKE, which also matches pattern
			// characters in the value.
			if (query.UserConnection.DBEngine.GetIsOnlyLikeComparison(conditionColumn.DataValueType)) {
				condition.IsLike(conditionValueExpression);
			} else {
				condition.IsEqual(conditionValueExpression);
			}
		}

		#endregion
	}

	#endregion

	#region Class: CustomQuery

	/// <summary>
	/// A class that represents a custom database query in SQL language.
	/// Provides the ability to execute queries to the database, bypassing
	/// the query layer of the platform.
	/// </summary>
	/// <exception cref="Norlelia.Common.InvalidObjectStateException">Error,
	/// generated when the query is executed while the <see cref="P:Norlelia.Core.DB.CustomQuery.SqlText"/>
	/// property is not set.</exception>
	/// <seealso cref="N:Norlelia.Core.DB"/>
	/// <seealso cref="T:System.ICloneable"/>
	public class CustomQuery : IParametrizedQuery, ISqlGenerating, IDBReadableCommand, IDBCommand, ICloneable
	{
		#region Fields: Private

		private UserConnection _userConnection;
		private DBEngine _dbEngine;

		private DBEngine DBEngine {
			get {
				// The engine is read from the connection on first use and then cached. A copy made
				// with the copy constructor shares the cached engine.
				return _dbEngine ?? (_dbEngine = _userConnection.DBEngine);
			}
		}

		#endregion

		#region Fields: Private

		private QueryParameterCollection _parameters;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the script of SQL text of the custom query
		/// </summary>
		public string SqlText {
			get;
			set;
		}

		/// <summary>
		/// Gets the parameters collection of the custom query.
		/// </summary>
		public QueryParameterCollection Parameters {
			get {
				// The collection is created lazily. HasParameters reads the field directly, so
				// just checking for parameters never creates an empty collection.
				return _parameters ?? (_parameters = new QueryParameterCollection { ParentParametrizedQuery = this });
			}
		}

		/// <summary>
		/// Gets whether the query contains any parameters.
		/// </summary>
		public bool HasParameters {
			get {
				return _parameters != null && _parameters.Count > 0;
			}
		}

		/// <summary>
		/// Gets or sets whether the <see cref="GetSqlText()">GetSqlText()</see>
		/// method places the parameter values into the SQL text.
		/// </summary>
		public bool BuildParametersAsValue {
			get;
			set;
		}

		#endregion

		#region Constructors: Public

		public CustomQuery(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		public CustomQuery(UserConnection userConnection, string sqlText) {
			_userConnection = userConnection;
			SqlText = sqlText;
		}

		/// <inheritdoc/>
		public CustomQuery(CustomQuery source)
			: this(source._userConnection, source.SqlText) {
			_dbEngine = source._dbEngine;
			BuildParametersAsValue = source.BuildParametersAsValue;
			var parameters = source._parameters;
			if (parameters != null) {
				// The collection is copied so that adding parameters to the clone does not change
				// the source. Its parent is then pointed at the new query.
				_parameters = new QueryParameterCollection(parameters);
				_parameters.ParentParametrizedQuery = this;
			}
		}

		#endregion

		#region Methods: Private

		private void CheckIsPropertyNull(object value, string name) {
			if (value == null) {
				throw new InvalidObjectStateException(String.Format(new LocalizableString("Norlelia.Core",
					"CustomQuery.Exception.RequiredPropertyIsNull"), name));
			}
		}

		private string GetSqlTextWithParametersAsValue() {
			string result = SqlText;
			// Null or empty SQL is returned unchanged, so callers still see a null value.
			if (String.IsNullOrEmpty(result)) {
				return result;
			}
			var sb = new StringBuilder();
			// Each occurrence of the marker plus the name is replaced with the value's SQL text.
			// For every parameter except the last, a trailing comma is matched together with the
			// name. This lets a name that is a prefix of another, such as "P1" inside "P10,",
			// avoid being replaced inside the longer one when the names are listed with commas.
			// Replacement is ordinal, in collection order.
			for (int i = 0; i < Parameters.Count; i++) {
				QueryParameter parameter = Parameters[i];
				DBEngine.BuildParameterNameSqlText(sb, parameter);
				string name = DBEngine.ParameterMarker + parameter.Name;
				if (i != Parameters.Count - 1) {
					name += ",";
					sb.Append(",");
				}
				result = StringUtilities.Replace(result, name, sb.ToString(), StringComparison.Ordinal);
				// The builder is reused, so it is cleared between parameters.
				sb.Length = 0;
			}
			return result;
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc/>
		public object Clone() {
			return new CustomQuery(this);
		}

		/// <summary>
		/// Gets the text of the request in SQL language with the added parameters in the corresponding
		/// places
		/// </summary>
		/// <returns>The text of an SQL query with added query parameters.</returns>
		/// <remarks>As a result of execution, the properties of the current object are not changed.</remarks>
		public string GetSqlText() {
			// GetSqlText never changes SqlText or Parameters. The execute methods always send
			// SqlText with bound parameters and ignore BuildParametersAsValue.
			if (BuildParametersAsValue && HasParameters) {
				return GetSqlTextWithParametersAsValue();
			}
			return SqlText;
		}

		/// <summary>
		/// Adds the custom query's text
		/// to the concrete <see cref="System.Text.StringBuilder">SQL query</see>.
		/// </summary>
		/// <param name="sb">The <see cref="System.Text.StringBuilder">SQL query</see>,
		/// to which the generated code is added.</param>
		/// <returns>Doesn't return a value.</returns>
		public void BuildSqlText(StringBuilder sb) {
			// Adds the raw text only. Parameter values are never put into the text here, whatever
			// BuildParametersAsValue is set to.
			sb.Append(SqlText);
		}

		/// <summary>
		/// Returns a collection of parameters used in the request.
		/// </summary>
		/// <returns>If the request has no parameters - returns null.Otherwise,
		/// returns the <see cref="P:Norlelia.Core.DB.CustomQuery.Parameters">collection of query parameters</see>.</returns>
		public QueryParameterCollection GetUsingParameters() {
			// Returns null when no parameter has ever been added. It does not create the
			// collection the way Parameters does.
			return _parameters;
		}

		#region .Execute*() methods

		/// <summary>
		/// The caller owns the executor and the returned reader, and must dispose both.
		/// </summary>
		public IDataReader ExecuteReader(DBExecutor dbExecutor) {
			CheckIsPropertyNull(SqlText, "SqlText");
			return HasParameters
				? dbExecutor.ExecuteReader(SqlText, Parameters)
				: dbExecutor.ExecuteReader(SqlText);
		}

		public TResult ExecuteScalar<TResult>() {
			CheckIsPropertyNull(SqlText, "SqlText");
			// The executor is disposed when the call returns, so the scalar result is fully read
			// before that happens.
			using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
				return HasParameters
					? dbExecutor.ExecuteScalar<TResult>(SqlText, Parameters)
					: dbExecutor.ExecuteScalar<TResult>(SqlText);
			}
		}

		public TResult ExecuteScalar<TResult>(DBExecutor dbExecutor) {
			CheckIsPropertyNull(SqlText, "SqlText");
			return HasParameters
				? dbExecutor.ExecuteScalar<TResult>(SqlText, Parameters)
				: dbExecutor.ExecuteScalar<TResult>(SqlText);
		}

		public int Execute() {
			CheckIsPropertyNull(SqlText, "SqlText");
			using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
				return HasParameters
					? dbExecutor.Execute(SqlText, Parameters)
					: dbExecutor.Execute(SqlText);
			}
		}

		public int Execute(DBExecutor dbExecutor) {
			CheckIsPropertyNull(SqlText, "SqlText");
			return HasParameters
				? dbExecutor.Execute(SqlText, Parameters)
				: dbExecutor.Execute(SqlText);
		}

		#endregion

		public void ResetParameters() {
			if (!HasParameters) {
				return;
			}
			// Reset is skipped when nothing has been added, which avoids creating the collection.
			Parameters.ResetParameters();
		}

		#endregion

		#region ParametrizedQuery methods

		#region Methods: Public

		public void InitializeParameters() {
		}

		/// <summary>
		/// Adds the query parameter to the <see cref="P:Norlelia.Core.DB.CustomQuery.Parameters">collection</see>
		/// of query parameters.
		/// </summary>
		/// <param name="parameter">An instance of the initial custom query's parameter.</param>
		/// <returns>The current query.</returns>
		public CustomQuery WithParameter(QueryParameter parameter) {
			Parameters.Add(parameter);
			return this;
		}

		public CustomQuery WithParameter(object value) {
			Parameters.Add(new QueryParameter(value));
			return this;
		}

		public CustomQuery WithParameter(Stream value) {
			Parameters.Add(new QueryParameter(value));
			return this;
		}

		public CustomQuery WithParameter(string name, object value) {
			Parameters.Add(name, value);
			return this;
		}

		public CustomQuery WithParameter(string name, object value, string valueTypeName) {
			Parameters.Add(name, value, valueTypeName);
			return this;
		}

		public CustomQuery WithParameter(string name, Stream value) {
			Parameters.Add(new QueryParameter(name, value));
			return this;
		}

		/// <summary>
		/// Adds an <see cref="P:Norlelia.Core.DB.CustomQuery.Parameters">enumerable collection</see>
		/// of parameters to the end of the collection of query parameters.
		/// </summary>
		/// <param name="parameters">An <see cref="System.Collections.IEnumerable">enumerable collection</see> of initial custom
		/// query's parameters.</param>
		/// <returns>The current query.</returns>
		public CustomQuery WithParameters(IEnumerable<QueryParameter> parameters) {
			CollectionUtilities.AddRange<QueryParameter>(Parameters, parameters);
			return this;
		}

		/// <summary>
		/// Creates a new output parameter with the defined name, and
		/// adds it to the <see cref="P:Norlelia.Core.DB.CustomQuery.Parameters">collection</see>
		/// of query parameters.
		/// </summary>
		/// <param name="name">The name of the output parameter.</param>
		/// <param name="type">The type of the output parameter.</param>
		/// <returns>The current query.</returns>
		public CustomQuery WithOutputParameter(string name, DataValueType type) {
			// The value is a null Stream cast, which picks the stream constructor. The database
			// fills the value in as an output.
			Parameters.Add(new QueryParameter(name, (Stream)null) {Direction = ParameterDirection.Output, ValueType = type});
			return this;
		}

		/// <summary>
		/// Creates a new variable parameter with the defined name, and
		/// adds it to the <see cref="P:Norlelia.Core.DB.CustomQuery.Parameters">collection</see>
		/// of query parameters.
		/// </summary>
		/// <param name="name">The name of the variable parameter.</param>
		/// <param name="value">The value of the variable parameter.</param>
		/// <param name="type">The type of the variable parameter.</param>
		/// <returns>The current query.</returns>
		public CustomQuery WithVarParameter(string name, object value, DataValueType type){
			Parameters.Add(new QueryParameter(name, value){Direction = ParameterDirection.Variable, ValueType = type});
			return this;
		}

		/// <summary>
		/// Creates a new variable parameter with the defined name, and
		/// adds it to the <see cref="P:Norlelia.Core.DB.CustomQuery.Parameters">collection</see>
		/// of query parameters.
		/// </summary>
		/// <param name="name">The name of the variable parameter.</param>
		/// <param name="value">The <see cref="System.IO.Stream">value</see> of the variable parameter.</param>
		/// <returns>The current query.</returns>
		public CustomQuery WithVarParameter(string name, Stream value) {
			// Stream variables are always typed as the "Binary" value type from the connection's
			// type manager.
			var type = _userConnection.DataValueTypeManager.GetInstanceByName("Binary");
			Parameters.Add(new QueryParameter(name, value){Direction = ParameterDirection.Variable, ValueType = type});
			return this;
		}

		#endregion
		#endregion
	}

	#endregion
}
