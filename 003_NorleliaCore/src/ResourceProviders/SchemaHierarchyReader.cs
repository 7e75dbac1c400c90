/*
 * Finds the ids of a schema and its parent schemas in the current workspace, starting from either
 * a schema UId or a schema name. The SQL text for each kind of lookup is built once per instance
 * by the query text builder and then cached. The parameter objects are cached fields too, and each
 * public call sets their values before running the text. The shared private ReadSchemaHierarchy
 * executes the text, collects the Id column and reverses the list. Because the parameters are
 * shared fields, each call overwrites the values left by the previous one.
 */
namespace Norlelia.Core.ResourceProviders {

	#region Imports

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;

	#endregion

	interface ISchemaHierarchyReader
	{
		/// <summary>
		/// Запрашивает список схем, получивщихся путём слияния схемы с переданным UId с её схемами-предками.
		/// </summary>
		/// <param name="schemaUId">UId схемы для получения иерархии.</param>
		/// <returns>
		/// Возвращает список схем, получившийся путём слияния схемы с переданным UId с её схемами-предками.
		/// </returns>
		IEnumerable<Guid> ReadSchemaHierarchy(Guid schemaUId);

		/// <summary>
		/// Запрашивает список схем, получивщихся путём слияния схемы с переданным именем с её схемами-предками.
		/// </summary>
		/// <param name="schemaName">Имя схемы для получения иерархии.</param>
		/// <returns>
		/// Возвращает список схем, получившийся путём слияния схемы с переданным Name с её схемами-предками.
		/// </returns>
		IEnumerable<Guid> ReadSchemaHierarchy(string schemaName);
	}

	class SchemaHierarchyReader : ISchemaHierarchyReader
	{
		private const string WorkspaceIdParameterName = "WorkspaceId";
		private const string SchemaUIdParameterName = "SchemaUId";
		private const string SchemaNameParameterName = "SchemaName";
		private readonly IQueryExecutor _queryExecutor;
		private readonly IQuerySqlTextBuilder _querySqlTextBuilder;
		private readonly IAppInfo _appInfo;

		/// <summary>
		/// All three dependencies are required. appInfo is read on every public call, so each query
		/// uses the workspace id current at that moment.
		/// </summary>
		internal SchemaHierarchyReader(IQueryExecutor queryExecutor, IQuerySqlTextBuilder querySqlTextBuilder, IAppInfo appInfo) {
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			ValidateUtilities.CheckArgumentNull(querySqlTextBuilder, "querySqlTextBuilder");
			ValidateUtilities.CheckArgumentNull(appInfo, "appInfo");
			_queryExecutor = queryExecutor;
			_querySqlTextBuilder = querySqlTextBuilder;
			_appInfo = appInfo;
		}

		/// <summary>
		/// Created once and used in both the parent-schema join and the starting-schema join, so a
		/// single value governs both.
		/// </summary>
		private QueryParameter _workspaceIdParameter;
		private QueryParameter WorkspaceIdParameter =>
			_workspaceIdParameter ?? (_workspaceIdParameter = new QueryParameter(WorkspaceIdParameterName, null, "Guid"));

		private QueryParameter _schemaUIdParameter;
		private QueryParameter SchemaUIdParameter =>
			_schemaUIdParameter ??
			(_schemaUIdParameter = new QueryParameter(SchemaUIdParameterName, null, "Guid"));

		/// <summary>
		/// Built on first use; a null or empty cache triggers a rebuild, so the text is normally
		/// generated once per instance.
		/// </summary>
		private string _readSchemaHierarhyBySchemaUIdSqlText;
		private string ReadSchemaHierarhyBySchemaUIdSqlText {
			get {
				if (_readSchemaHierarhyBySchemaUIdSqlText.IsNotNullOrEmpty()) {
					return _readSchemaHierarhyBySchemaUIdSqlText;
				}
				_readSchemaHierarhyBySchemaUIdSqlText = GetSchemaHierarhyBySchemaUIdSelectSqlText();
				return _readSchemaHierarhyBySchemaUIdSqlText;
			}
		}

		private QueryParameter _schemaNameParameter;
		private QueryParameter SchemaNameParameter =>
			_schemaNameParameter ??
			(_schemaNameParameter = new QueryParameter(SchemaNameParameterName, null, "MediumText"));
		
		private string _readSchemaHierarhyBySchemaNameSqlText;
		private string ReadSchemaHierarhyBySchemaNameSqlText {
			get {
				if (_readSchemaHierarhyBySchemaNameSqlText.IsNotNullOrEmpty()) {
					return _readSchemaHierarhyBySchemaNameSqlText;
				}
				_readSchemaHierarhyBySchemaNameSqlText = GetSchemaHierarhyBySchemaNameSelectSqlText();
				return _readSchemaHierarhyBySchemaNameSqlText;
			}
		}

		/// <summary>
		/// Resolves the UId to a schema name through a TOP 1 subquery that has no workspace
		/// condition. That name then becomes the starting condition, so the walk starts from every
		/// schema in workspace packages that has that name and ExtendParent false.
		/// </summary>
		private string GetSchemaHierarhyBySchemaUIdSelectSqlText() {
			var searchBySchemaUidParameter = new Select()
				.Top(1)
				.Column("SearchSchema", "Name").From("SysSchema").As(@"SearchSchema").WithHints(new NoLockHint())
				.Where("SearchSchema", "UId").IsEqual(SchemaUIdParameter);
			searchBySchemaUidParameter.InitializeParameters();
			var schemaNameColumn = new QueryColumnExpression(searchBySchemaUidParameter);
			return GetSchemaHierachySelectSqlText(schemaNameColumn);
		}
		
		/// <summary>
		/// Here the starting name comes directly from the SchemaName parameter, with no lookup.
		/// </summary>
		private string GetSchemaHierarhyBySchemaNameSelectSqlText() {
			var schemaNameColumn = new QueryColumnExpression(SchemaNameParameter);
			return GetSchemaHierachySelectSqlText(schemaNameColumn);
		}

		/// <summary>
		/// The hierarchical select walks upward (Parents) from the starting rows, following
		/// ParentId to Id, over schemas in workspace packages whose ExtendParent is false. The
		/// starting rows are fixed by turning StartingPrimaryColumnCondition into Id IN
		/// rootSchemaQuery. The values are supplied at execution through the parameter collection,
		/// which is why the built text can be cached and reused.
		/// </summary>
		private string GetSchemaHierachySelectSqlText(QueryColumnExpression schemaName) {
			var parentSchemaQuery = new Select()
				.Column("ParentSchema", "Id").As("Id")
				.Column("ParentSchema", "Name").As("Name")
				.Column("ParentSchema", "ParentId").As("ParentId")
				.From("SysSchema").As("ParentSchema").WithHints(new NoLockHint())
				.InnerJoin("SysPackage").WithHints(new NoLockHint()).As("WorkspacePackage")
				.On("WorkspacePackage", "Id").IsEqual("ParentSchema", "SysPackageId")
				.And("WorkspacePackage", "SysWorkspaceId").IsEqual(WorkspaceIdParameter)
				// ExtendParent is boolean in PostgreSQL, which compares it with no 0.
				.Where("ParentSchema", "ExtendParent").IsEqual(Column.Const(false)) as Select;

			var hierarchicalOptions = new HierarchicalSelectOptions {
				RootSourceAlias = "ParentSchema",
				PrimaryColumnName = "Id",
				ParentColumnName = "ParentId",
				SelectType = HierarchicalSelectType.Parents
			};

			var rootSchemaQuery = new Select()
				.Column("StartingSchema", "Id")
				.From("SysSchema").As("StartingSchema").WithHints(new NoLockHint())
				.InnerJoin("SysPackage").As("StartingPackage").WithHints(new NoLockHint())
					.On("StartingPackage", "Id").IsEqual("StartingSchema", "SysPackageId")
					.And("StartingPackage", "SysWorkspaceId").IsEqual(WorkspaceIdParameter)
				.Where("StartingSchema", "Name").IsEqual(schemaName)
				.And("StartingSchema", "ExtendParent").IsEqual(Column.Const(false)) as Select;

			var condition = hierarchicalOptions.StartingPrimaryColumnCondition;
			condition.LeftExpression = new QueryColumnExpression("Id");
			condition.ConditionType = QueryConditionType.In;
			condition.RightExpressions.Add(rootSchemaQuery);
			return _querySqlTextBuilder.GetQuerySqlText(parentSchemaQuery, hierarchicalOptions);
		}

		/// <summary>
		/// Collects the Id values from the reader and then reverses the list, so callers get the
		/// ids in the opposite order to the query's output.
		/// </summary>
		private List<Guid> ReadSchemaHierarchy(string sqlText, QueryParameterCollection parameters) {
			var parentSchemaIds = new List<Guid>();
			_queryExecutor.ExecuteReader(sqlText, parameters, dr => {
				IEnumerable<Guid> ids = dr.GetAllColumnValues<Guid>("Id");
				parentSchemaIds.AddRange(ids);
			});
			parentSchemaIds.Reverse();
			return parentSchemaIds;
		}

		/// <summary>
		/// Sets the workspace and UId values on the shared parameters, then runs the cached UId
		/// text with exactly the two parameters that text uses.
		/// </summary>
		public IEnumerable<Guid> ReadSchemaHierarchy(Guid schemaUId) {
			ValidateUtilities.CheckArgumentEmpty(schemaUId, "schemaUId");
			WorkspaceIdParameter.Value = _appInfo.WorkspaceId;
			SchemaUIdParameter.Value = schemaUId;
			var queryParameters = new QueryParameterCollection {
				WorkspaceIdParameter,
				SchemaUIdParameter
			};
			return ReadSchemaHierarchy(ReadSchemaHierarhyBySchemaUIdSqlText, queryParameters);
		}

		/// <summary>
		/// Same flow as the UId overload, but using the name-based text and the SchemaName
		/// parameter.
		/// </summary>
		public IEnumerable<Guid> ReadSchemaHierarchy(string schemaName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			WorkspaceIdParameter.Value = _appInfo.WorkspaceId;
			SchemaNameParameter.Value = schemaName;
			var queryParameters = new QueryParameterCollection {
				WorkspaceIdParameter,
				SchemaNameParameter
			};
			return ReadSchemaHierarchy(ReadSchemaHierarhyBySchemaNameSqlText, queryParameters);
		}
	}

}
