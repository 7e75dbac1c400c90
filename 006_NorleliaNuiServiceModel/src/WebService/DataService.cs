/*
 * Serves ServiceStack POST requests. Each Post overload takes one request DTO and turns it into
 * entity work, setting reads and writes, filter metadata, profile output or client logging. Every
 * handler reaches the database through the UserConnection property, which is read lazily from the
 * ASP.NET session. Insert, update and delete first check the schema against the restricted list.
 * Update and batch requests use transactions only when the global switches and record counts call
 * for them. Delete always runs in one transaction and removes matching rows page by page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Web;
using Common.Logging;
using Newtonsoft.Json;
using ServiceStack;
using ServiceStack.ServiceHost;
using ServiceStack.ServiceInterface;
using ServiceStack.Text;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core;
using Norlelia.Core.Configuration;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;
using Norlelia.Core.Packages;
using Norlelia.Nui.ServiceModel.DataContract;
using Norlelia.Nui.ServiceModel.Extensions;
using Norlelia.UI.WebControls.ResourceHandlers;
using DataValueType = Norlelia.Nui.ServiceModel.DataContract.DataValueType;
using EntityCollection = Norlelia.Core.Entities.EntityCollection;
using FilterType = Norlelia.Nui.ServiceModel.DataContract.FilterType;

namespace Norlelia.Nui.ServiceModel.WebService
{
	#region Class: DataService

	/// <summary>
	/// Data exchange between client and database.
	/// </summary>
	public class DataService : Service
	{

		#region Fields: Private

		/// <summary>
		/// Backing field for UserConnection. It stays null until the getter finds a connection in
		/// the session or the internal setter assigns one.
		/// </summary>
		private Core.UserConnection _userConnection;

		#endregion

		#region Properties: Private

		/// <summary>
		/// Read from the global settings on every access, so a changed setting applies to the next
		/// request without a restart. Used for updates of several rows and for non-read-only
		/// batches.
		/// </summary>
		private bool UseManyRecordsTransactions {
			get {
				return GlobalAppSettings.UseDataServiceManyRecordsTransactions;
			}
		}

		/// <summary>
		/// Read on every access, like the property above. It matters only when an update matches
		/// exactly one record.
		/// </summary>
		private bool UseOneRecordTransactions {
			get {
				return GlobalAppSettings.UseDataServiceOneRecordTransactions;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The session is read only while the field is null. Once a connection is found, this
		/// instance reuses it. If the session holds no connection, the next access reads the
		/// session again.
		/// </summary>
		public Core.UserConnection UserConnection {
			get {
				if (_userConnection == null) {
					_userConnection = (Core.UserConnection)HttpContext.Current.Session["UserConnection"];
				}
				return _userConnection;
			}
			internal set {
				_userConnection = value;
			}
		}

		#endregion

		#region Methods: Private

		private void CheckSchemaAccess(string schemaName) {
			var appConnection = UserConnection.AppConnection;
			// Only names in the restricted list are refused. The SecurityException message is the
			// localized text with the schema name put into it. Select requests do not call this
			// check.
			if (appConnection.RestrictedModifySchemaAccessNames.Contains(schemaName)) {
				throw new SecurityException(string.Format((string)new LocalizableString("Norlelia.Core", "DBSecurityEngine.Exception.CurrentUserHasNotRightsForObject"), schemaName));
			}
		}

		/// <summary>
		/// Returns false for a null entity, an entity with no process, or a process without the
		/// property. Otherwise the stored value is cast to bool.
		/// </summary>
		private bool GetNextPrcElReadyPropertyValue(Entity entity) {
			object value;
			if (entity == null) {
				return false;
			}
			if ((entity.Process == null) || !entity.Process.TryGetPropertyValue("NextProcessElementReady", out value)) {
				return false;
			}
			return (bool)value;
		}

		/// <summary>
		/// Builds the response tree recursively. Group items recurse with the same root schema, and
		/// leaf items go to CreateFilterResponse. Output items keep the input item keys. A missing
		/// group key is replaced by a new GUID string.
		/// </summary>
		private FiltersResponce CreateFiltersResponse(Filter filtersConfig, string rootSchemaName) {
			var valueKey = filtersConfig.Key ?? Guid.NewGuid().ToString();
			var filters = new FiltersResponce {
				Key = valueKey,
				Items = new Dictionary<string, FilterResponce>(),
				FilterType = filtersConfig.FilterType
			};
			foreach (var filterItem in filtersConfig.Items) {
				var filterConfig = filterItem.Value;
				if (filterConfig.FilterType == FilterType.FilterGroup) {
					var subFilters = CreateFiltersResponse(filterConfig, rootSchemaName);
					filters.Items.Add(filterItem.Key, subFilters);
				} else {
					var filter = CreateFilterResponse(filterConfig, rootSchemaName);
					filters.Items.Add(filterItem.Key, filter);
				}
			}
			return filters;
		}

		/// <summary>
		/// The column path comes from the function argument when there is one, otherwise from the
		/// expression itself. For an aggregative Exists filter, the sub-filters are built against
		/// their own root schema and DataValueType is left unset. Count aggregation forces Integer.
		/// Every other case takes the column's type.
		/// </summary>
		private FilterResponce CreateFilterResponse(Filter filterConfig, string rootSchemaName) {
			var valueKey = filterConfig.Key ?? Guid.NewGuid().ToString();
			var filter = new FilterResponce {
				Key = valueKey,
				FilterType = filterConfig.FilterType
			};
			var rootSchema = UserConnection.EntitySchemaManager.GetInstanceByName(rootSchemaName);
			var expression = filterConfig.LeftExpression;
			string columnPath = expression.FunctionArgument != null ? expression.FunctionArgument.ColumnPath : expression.ColumnPath;
			var column = rootSchema.GetSchemaColumnByPath(columnPath);
			if (column.IsLookupType) {
				filter.ReferenceSchemaName = column.ReferenceSchema.Name;
			}
			filter.LeftExpressionCaption = (string)rootSchema.GetSchemaColumnFullCaptionByPath(columnPath, ".");
			if (filterConfig.IsAggregative) {
				if (filterConfig.FilterType == FilterType.Exists) {
					var subFilters = filterConfig.SubFilters;
					// An Exists filter with zero sub-filter items returns no SubFilters tree at
					// all.
					if (subFilters.Items.Count > 0) {
						filter.SubFilters = CreateFiltersResponse(subFilters, subFilters.RootSchemaName);
					}
				} else if (filterConfig.LeftExpression.AggregationType == AggregationType.Count) {
					filter.DataValueType = DataValueType.Integer;
				} else {
					filter.DataValueType = column.DataValueType.ToEnum();
				}
			} else {
				filter.DataValueType = column.DataValueType.ToEnum();
			}
			return filter;
		}

		private bool GetBatchIsReadOnly(BatchQuery batch) {
			// Enumerable.All is true for an empty batch, so an empty batch counts as read-only and
			// never starts a transaction.
			return batch.Queries.All(query => query is SelectQuery);
		}

		/// <summary>
		/// Returns the empty string unless four things hold: the setting is a lookup, it has a
		/// reference schema, its value is non-null, and a referenced row with that id exists. Only
		/// then is the primary display column read from that row.
		/// </summary>
		private string GetLookupDisplayValue(SysSettings sysSettingsItem) {
			var displayValue = string.Empty;
			if (!sysSettingsItem.IsLookupType) {
				return displayValue;
			}
			if (sysSettingsItem.IsLookupType && sysSettingsItem.ReferenceSchemaUId.IsEmpty()) {
				return displayValue;
			}
			object value = sysSettingsItem.GetValue();
			if (value == null) {
				return displayValue;
			}
			var esqEntitySchema = UserConnection.EntitySchemaManager.GetInstanceByUId(sysSettingsItem.ReferenceSchemaUId);
			var esq = new EntitySchemaQuery(esqEntitySchema);
			var primaryDisplayColumn = esq.AddColumn(esqEntitySchema.PrimaryDisplayColumn.Name);
			var entity = esq.GetEntity(UserConnection, value);
			if (entity == null) {
				return displayValue;
			}
			displayValue = entity.GetTypedColumnValue<string>(primaryDisplayColumn.Name);
			return displayValue;
		}

		/// <summary>
		/// Loads the setting by Code and returns false when no row matches. The incoming value is
		/// then converted to the setting's type before it is stored.
		/// </summary>
		private bool SetSysSettingValue(string code, object value, bool isPersonal = false) {
			bool success = false;
			var sysSettingsItem = new SysSettings(UserConnection) {
				Code = code
			};
			if (sysSettingsItem.FetchFromDB("Code", code)) {
				var dataValueType = sysSettingsItem.ValueTypeName.GetDataValueType();
				if ((dataValueType == DataValueType.Date) ||
					(dataValueType == DataValueType.DateTime) ||
					(dataValueType == DataValueType.Time)) {
					if (value != null) {
						// Date, DateTime and Time values arrive as JSON strings and are turned
						// into DateTime. A null value is passed on unchanged.
						value = Json.Deserialize(value as string).ValueAsType<DateTime>();
					}
				}
				if ((dataValueType == DataValueType.Blob) && (value != null)) {
					// Blob values arrive as base64 text and are wrapped in a MemoryStream over the
					// decoded bytes.
					value = new MemoryStream(System.Convert.FromBase64String(value as string));
				}
				if (dataValueType == DataValueType.Boolean) {
					// Convert maps a null object to false here and to 0 for Integer below, so
					// these two types never store null.
					value = System.Convert.ToBoolean(value);
				}
				if (dataValueType == DataValueType.Integer) {
					value = System.Convert.ToInt32(value);
				}
				// A shared setting overwrites DefValue and reports what Save returns. A personal
				// setting goes through SetValue and always reports success.
				if (!isPersonal) {
					sysSettingsItem.DefValue = value;
					success = sysSettingsItem.Save();
				} else {
					sysSettingsItem.SetValue(value);
					success = true;
				}
				if (success) {
					// The cached value for this code is dropped only after a successful write, so
					// later reads see the new value.
					UserConnection.ResetSettingsCache(code);
				}
			}
			return success;
		}

		/// <summary>
		/// Copies the request fields onto the setting columns. An empty GUID reference schema is
		/// stored as null rather than as Guid.Empty.
		/// </summary>
		private void SetSysSettingColumnValues(SysSettings sysSettingsItem, SysSettingSaveRequest query) {
			sysSettingsItem.SetColumnValue("Name", query.Name);
			sysSettingsItem.SetColumnValue("Code", query.Code);
			sysSettingsItem.SetColumnValue("Description", query.Description);
			sysSettingsItem.SetColumnValue("IsPersonal", query.IsPersonal);
			sysSettingsItem.SetColumnValue("IsCacheable", query.IsCacheable);
			sysSettingsItem.SetColumnValue("ValueTypeName", query.ValueTypeName);
			sysSettingsItem.SetColumnValue("IsSSPAvailable", query.IsSSPAvailable);
			var emptyGuid = Guid.Empty;
			if (emptyGuid.Equals(query.ReferenceSchemaUId)) {
				sysSettingsItem.SetColumnValue("ReferenceSchemaUId", null);
			} else {
				sysSettingsItem.SetColumnValue("ReferenceSchemaUId", query.ReferenceSchemaUId);
			}
		}

		/// <summary>
		/// Resolves the data value type by name and returns the short Name of its ValueType. An
		/// unknown name fails here and is not skipped.
		/// </summary>
		private string GetTypeName(string valueTypeName) {
			var casheItem = UserConnection.DataValueTypeManager.GetInstanceByName(valueTypeName);
			var typeName = casheItem.ValueType.Name;
			return typeName;
		}

		/// <summary>
		/// The query DTO supplies schema and filters, and every schema column is then added.
		/// Entities loaded for update or delete therefore carry all their columns.
		/// </summary>
		private EntitySchemaQuery InitializeEntitySchemaQuery(Nui.ServiceModel.DataContract
			.BaseFilterableQuery query) {
			var esq = query.BuildEsq(UserConnection);
			esq.AddAllSchemaColumns();
			return esq;
		}

		/// <summary>
		/// With a transaction, the action runs between StartTransaction and CommitTransaction on
		/// one executor. If the action throws, the commit is skipped and the using block disposes
		/// the executor.
		/// </summary>
		private void WrapInTransactionIf(bool useTransaction, Action action) {
			if (useTransaction) {
				using (var dbExecutor = UserConnection.EnsureDBConnection()) {
					dbExecutor.StartTransaction();
					action();
					dbExecutor.CommitTransaction();
				}
			} else {
				action();
			}
		}

		/// <summary>
		/// Examples: 0 records gives false. 1 record follows UseOneRecordTransactions. 5 records
		/// follow UseManyRecordsTransactions.
		/// </summary>
		private bool UseUpdateRecordsTransaction(int recordsCount) {
			bool useMultipleRecordsTransaction = UseManyRecordsTransactions && recordsCount > 1;
			bool useSingleRecordTransaction = UseOneRecordTransactions && recordsCount == 1;
			return useMultipleRecordsTransaction || useSingleRecordTransaction;
		}

		/// <summary>
		/// Each query in a transactional batch is set to the General kind before any of them runs.
		/// Non-transactional batches keep the kinds they arrived with.
		/// </summary>
		private void ResetQueryKinds(BatchQuery batch, bool isTransactional) {
			if (isTransactional) {
				foreach (var query in batch.Queries) {
					query.QueryKind = QueryKind.General;
				}
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Factory used by the insert, update and delete setting handlers. The value read and write
		/// paths construct SysSettings directly instead.
		/// </summary>
		protected virtual SysSettings CreateSysSettings() {
			return new SysSettings(UserConnection);
		}
		#endregion

		#region Methods: Internal

		/// <summary>
		/// IsForceUpdate marks the entity as Changed before the values are filled in, so its state
		/// does not depend on whether the new values differ.
		/// </summary>
		internal virtual void SaveEntity(Entity entity, UpdateQuery query) {
			if (query.IsForceUpdate){
				entity.StoringState = StoringObjectState.Changed;
			}
			entity.FillColumnValues(UserConnection, query.ColumnValues);
			entity.Save();
		}

		/// <summary>
		/// Loads with the current user connection and no paging options. Update uses it; delete
		/// pages its own queries instead.
		/// </summary>
		internal virtual EntityCollection GetEntityCollection(EntitySchemaQuery esq) {
			return esq.GetEntityCollection(UserConnection);
		}

		/// <summary>
		/// Delegates to the shared rule check. Post(PostSysSettingsValues) calls it once for each
		/// rule that matches a setting, before that setting is written.
		/// </summary>
		protected internal virtual void CheckSysSettingRules(SysSettingRule sysSettingRule, object sysSettingValue) {
			SysSettingRuleUtilities.CheckSysSettingRules(sysSettingRule, sysSettingValue);
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// Performs insert method to create new data in a database.
		/// </summary>
		/// <param name="query"> The structure with query type and column values. </param>
		/// <returns> Created row count and created row identifier. </returns>
		public InsertQueryResponse Post(InsertQuery query)
		{
			var schemaName = query.RootSchemaName;
			// The access check runs before the schema is resolved or the entity is created.
			CheckSchemaAccess(schemaName);
			var schema = UserConnection.EntitySchemaManager.GetInstanceByName(schemaName);
			var entity = schema.CreateEntity(UserConnection);
			entity.FillColumnValues(UserConnection, query.ColumnValues);
			entity.Save();
			// Read after Save, so it reflects the process state the save produced. RowsAffected is
			// always 1 because the result of Save is not inspected.
			var nextPrcElReady = GetNextPrcElReadyPropertyValue(entity);
			return new InsertQueryResponse {
				RowsAffected = 1,
				Id = entity.PrimaryColumnValue.ToString(),
				NextPrcElReady = nextPrcElReady
			};
		}

		/// <summary>
		/// Perform UPDATE method for updating information in the database.
		/// </summary>
		/// <param name="query"> The structure with query type and column values. </param>
		/// <returns> Updated row count. </returns>
		public BaseResponse Post(UpdateQuery query) {
			CheckSchemaAccess(query.RootSchemaName);
			int entitiesAffected = 0;
			var nextPrcElReady = false;
			// Matching entities are loaded before the transaction decision, because that decision
			// depends on their count.
			var esq = InitializeEntitySchemaQuery(query);
			var entities = GetEntityCollection(esq);
			bool useUpdateTransaction = UseUpdateRecordsTransaction(entities.Count);
			WrapInTransactionIf(useUpdateTransaction, () => {
				foreach (var entity in entities) {
					SaveEntity(entity, query);
					// The flag latches: once an entity reports ready, later entities are not
					// asked. Example: with three entities where the second reports true, the
					// result is true and the third is not checked.
					if (!nextPrcElReady) {
						nextPrcElReady = GetNextPrcElReadyPropertyValue(entity);
					}
					entitiesAffected++;
				}
			});
			return new BaseResponse {
				RowsAffected = entitiesAffected,
				NextPrcElReady = nextPrcElReady
			};
		}
		/// <summary>
		/// Perform DELETE method for removing information from the database.
		/// </summary>
		/// <param name="query"> The structure with query type and column values. </param>
		/// <returns> Deleted row count. </returns>
		public BaseResponse Post(DeleteQuery query) {
			CheckSchemaAccess(query.RootSchemaName);
			int entitiesAffected = 0;
			bool nextPrcElReady = false;
			// Delete always runs in a single transaction, whatever the global switches say.
			using (var dbExecutor = UserConnection.EnsureDBConnection()) {
				dbExecutor.StartTransaction();
				var esq = InitializeEntitySchemaQuery(query);
				// Rows are read 40 at a time. After the first page, each query asks for the rows
				// after the last primary key deleted. Example: 95 matches give pages of 40, 40 and
				// 15, then an empty page ends the loop with RowsAffected 95.
				var options = new EntitySchemaQueryOptions {
					PageableRowCount = 40,
					PageableDirection = PageableSelectDirection.First,
					PageableConditionValues = new Dictionary<string, object>()
				};
				var entities = esq.GetEntityCollection(UserConnection, options);
				options.PageableDirection = PageableSelectDirection.Next;
				while (entities.Count > 0) {
					// Iterates over a copy of the page, so the loop does not walk the loaded
					// collection while its entities are deleted.
					foreach (var entity in new List<Entity>(entities)) {
						entity.Delete();
						if (!nextPrcElReady) {
							nextPrcElReady = GetNextPrcElReadyPropertyValue(entity);
						}
						entitiesAffected++;
					}
					if (entities.Count > 0) {
						options.PageableConditionValues.Clear();
						options.PageableConditionValues.Add(esq.RootSchema.GetPrimaryColumnName(),
							entities[entities.Count - 1].PrimaryColumnValue);
					}
					entities = esq.GetEntityCollection(UserConnection, options);
				}
				dbExecutor.CommitTransaction();
			}
			return new BaseResponse {
				RowsAffected = entitiesAffected,
				NextPrcElReady = nextPrcElReady
			};
		}
		/// <summary>
		/// Method to get entities from database.
		/// </summary>
		/// <param name="query"> The query parameters used to select entities from database. </param>
		/// <returns> Selected entities and selected entities count. </returns>
		public SelectQueryResponse Post(SelectQuery query) {
			// Delegates the whole select to the query extension. No schema access check is made
			// here.
			var response = query.ExecuteSelectQuery(UserConnection);
			return response;
		}

		public BatchResponce Post(BatchQuery batch)
		{
			var result = new List<object>();
			// A transaction is used only when the many-records switch is on and at least one query
			// is not a select.
			bool isTransactional = UseManyRecordsTransactions && !GetBatchIsReadOnly(batch);
			ResetQueryKinds(batch, isTransactional);
			WrapInTransactionIf(isTransactional, () => {
				// Each query is dispatched by its runtime type, and results are added in query
				// order. A query of any other type adds no result, so later results shift to lower
				// indexes. Nested update and delete calls still apply their own transaction logic.
				foreach (var query in batch.Queries) {
					var selectQuery = query as SelectQuery;
					if (selectQuery != null) {
						result.Add(Post(selectQuery));
						continue;
					}
					var insertQuery = query as InsertQuery;
					if (insertQuery != null) {
						result.Add(Post(insertQuery));
						continue;
					}
					var updateQuery = query as UpdateQuery;
					if (updateQuery != null) {
						result.Add(Post(updateQuery));
						continue;
					}
					var deleteQuery = query as DeleteQuery;
					if (deleteQuery != null) {
						result.Add(Post(deleteQuery));
					}
				}
			});
			return new BatchResponce {
				QueryResults = result
			};
		}

		/// <summary>
		/// Saves the user profile and writes the save status to the response.
		/// </summary>
		/// <param name="profile"> The user profile to save. </param>
		public void Post(UserProfile profile) {
			// Writes a fixed JSON status straight to the HTTP response instead of returning a DTO.
			UserProfileResourceHandler.SaveUserProfile(UserConnection, profile);
			var response = HttpContext.Current.Response;
			response.ContentType = "text/javascript";
			response.Write("{\"status\":\"saved\"}");
		}

		/// <summary>
		/// Writes the requested user profile to the response.
		/// </summary>
		/// <param name="profile"> Data Transfer Object, that contains the profile key. </param>
		public void Post(QueryProfile profile) {
			// The fetched profile bytes are written raw. The culture header is added only when the
			// handler reports a non-empty culture.
			var profileHandler = new UserProfileResourceHandler(UserConnection, profile.Key);
			byte[] profileContent = profileHandler.Fetch();
			string profileCulture = profileHandler.ProfileCulture;
			var response = HttpContext.Current.Response;
			response.ContentType = "text/javascript";
			response.BinaryWrite(profileContent);
			if (profileCulture.IsNotNullOrEmpty()) {
				response.AddHeader("ProfileCultureId", profileCulture);
			}
		}

		/// <summary>
		/// Perform UPDATE method for updating information in the database.
		/// </summary>
		/// <param name="fileQuery"> The structure with query type and column values. </param>
		/// <returns> Updated row count. </returns>
		public BaseResponse Post(UploadFile fileQuery) {
			// An Insert operation deserializes the payload as InsertQuery. Any other operation
			// type uses UpdateQuery.
			Type queryType = fileQuery.OperationType == QueryOperationType.Insert
				? typeof(InsertQuery)
				: typeof(UpdateQuery);
			var query = ServiceStack.Text.JsonSerializer.DeserializeFromString(fileQuery.QueryData, queryType) as
				BaseQuery;
			// Maps column names to uploaded file names. Example: {"Photo":"a.png"} puts the bytes
			// of the first uploaded file named a.png into the Photo column parameter. The column
			// must already exist in the query's ColumnValues.
			var fileToFieldCollection = ServiceStack.Text.JsonSerializer.DeserializeFromString<Dictionary<string, string>>(fileQuery.FileToFieldData);
			foreach (var fieldName in fileToFieldCollection.Keys) {
				var fileData = BlobFormatter.ConvertFileToByteArray(base.RequestContext.Files.FirstOrDefault(file => file.FileName == fileToFieldCollection[fieldName]));
				query.ColumnValues.Items[fieldName].Parameter.Value = fileData;
			}
			if (fileQuery.OperationType != QueryOperationType.Insert) {
				return Post(query as UpdateQuery);
			}
			return Post(query as InsertQuery);
		}

		/// <summary>
		/// Returns a helper object, that contains telephony configuration parameters.
		/// </summary>
		/// <param name="telephonyConfig">Data Transfer Object, that contains properties to get telephony configuration helper object.</param>
		/// <returns>Returns a helper object, that contains telephony configuration parameters.</returns>
		public TelephonyConfigResponse Post(GetTelephonyConfig telephonyConfig) {
			// Combines one setting value with two values computed by the telephony helper. Nothing
			// is cached between calls.
			string msgServerAddress = (string)SysSettings.GetValue(UserConnection, "SysMsgServerNode");
			string assemblyName = TelephonyConfigUtilities.GetLibAssemblyName(UserConnection);
			string connection = TelephonyConfigUtilities.GetConnectionParams(UserConnection);
			return new TelephonyConfigResponse {
				MsgServerAddress = msgServerAddress,
				ConnectionConfig = connection,
				AssemblyName = assemblyName
			};
		}

		/// <summary>
		/// Perform method for creating new System Settings Instance in a database.
		/// </summary>
		/// <param name="query"> Data Transfer Object, that contains properties required for set values of columns in query. </param>
		/// <returns>Operation execution result and identifier of new Entity Instance.</returns>
		public InsertSysSettingResponse Post(InsertSysSettingRequest query) {
			// Default column values are set first, then an explicit Id if one was sent, then the
			// request fields. Success only means no exception occurred; RowsAffected shows whether
			// Save returned true. Any exception becomes an error response.
			try {
				int rowsAffected = 0;
				SysSettings sysSettingsItem = CreateSysSettings();
				sysSettingsItem.SetDefColumnValues();
				if (query.Id.IsNotEmpty()) {
					sysSettingsItem.SetColumnValue("Id", query.Id);
				}
				SetSysSettingColumnValues(sysSettingsItem, query);
				if (sysSettingsItem.Save()) {
					rowsAffected = 1;
				}
				return new InsertSysSettingResponse {
					Success = true,
					RowsAffected = rowsAffected,
					Id = sysSettingsItem.GetTypedColumnValue<Guid>("Id")
				};
			} catch (Exception e) {
				return e.ToResponse<InsertSysSettingResponse>();
			}
		}

		/// <summary>
		/// Perform method for updating System Settings Instance information in a database.
		/// </summary>
		/// <param name="query"> Data Transfer Object, that contains properties required for set values of columns in query. </param>
		/// <returns>Operation execution result and count of updated rows.</returns>
		public UpdateSysSettingResponse Post(UpdateSysSettingRequest query) {
			try {
				int rowsAffected = 0;
				SysSettings sysSettingsItem = CreateSysSettings();
				// An unknown Id leaves RowsAffected at 0 and still reports Success true.
				if (sysSettingsItem.FetchFromDB(query.Id)) {
					SetSysSettingColumnValues(sysSettingsItem, query);
					if (sysSettingsItem.Save()) {
						rowsAffected = 1;
					}
				}
				return new UpdateSysSettingResponse {
					Success = true,
					RowsAffected = rowsAffected
				};
			} catch (Exception e) {
				return e.ToResponse<UpdateSysSettingResponse>();
			}
		}

		/// <summary>
		/// Performs method for removing System Settings data from a database.
		/// </summary>
		/// <param name="query"> Data Transfer Object, that identifiers of records to delete with type of their a database entities. </param>
		/// <returns> Operation execution result and count of deleted rows.</returns>
		public DeleteSysSettingResponse Post(DeleteSysSettingRequest query) {
			try {
				int rowsAffected = 0;
				// Each id gets its own fresh instance. An id counts only when it is both fetched
				// and deleted, so missing ids are skipped without error.
				foreach (Guid primaryColumnValue in query.PrimaryColumnValues) {
					SysSettings sysSettings = CreateSysSettings();
					if (sysSettings.FetchFromDB(primaryColumnValue) && sysSettings.Delete(primaryColumnValue)) {
						rowsAffected++;
					}
				}
				return new DeleteSysSettingResponse {
					Success = true,
					RowsAffected = rowsAffected
				};
			} catch (Exception e) {
				return e.ToResponse<DeleteSysSettingResponse>();
			}
		}


		/// <summary>
		/// Performs method for creating filter based on user settings.
		/// </summary>
		/// <param name="filters"> Data Transfer Object, that contains user filters described as filter tree. </param>
		/// <returns> Response, that contains filters metadata. </returns>
		public FiltersResponce Post(Nui.ServiceModel.DataContract.Filters filters) {
			// The DTO's own root schema is the starting point for resolving every column path in
			// the tree.
			return CreateFiltersResponse(filters, filters.RootSchemaName);
		}

		/// <summary>
		/// One logger, shared by all instances and used to record module combine failures.
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger("Norlelia");

		public byte[] Post(QueryModuleDescriptors query) {
			try {
				// Combines the requested module descriptors into one byte array. Failures are
				// logged, then rethrown with throw; so the stack trace is kept.
				return new CombineResource(UserConnection, query.ToArray()).Fetch();
			} catch (System.Exception ex) {
				_log.Error(ex);
				throw;
			}
		}

		public void Post(ClientLoggerDataContract loggerDataContract) {
			ClientLogUtilities.LogMessage(loggerDataContract);
		}

		public void Post(PostClientLog loggerData) {
			// Each item is logged separately, in the order received.
			foreach (var logItem in loggerData.LogItems) {
				ClientLogUtilities.LogMessage(logItem);
			}
		}

		#region Obsolative methods

		[Obsolete]
		public BoolResponse Post(PostSysSettingsValue item) {
			bool success = SetSysSettingValue(item.Code, item.Value, item.IsPersonal);
			return new BoolResponse {
				Value = success
			};
		}

		public PostSysSettingsValuesResponse Post(PostSysSettingsValues query) {
			var rules = UserConnection.AppConnection.SysSettingRules;
			var response = new PostSysSettingsValuesResponse {
				SaveResult = new Dictionary<string, bool>()
			};
			foreach (var sysSetting in query.SysSettingsValues) {
				// Every rule whose Key equals the setting code is checked before that setting is
				// written. The save result is then recorded under the same code.
				var settingRules = rules.Where(rule => rule.Key == sysSetting.Key);
				foreach (var rule in settingRules) {
					CheckSysSettingRules(rule, sysSetting.Value);
				}
				bool success = SetSysSettingValue(sysSetting.Key, sysSetting.Value, query.IsPersonal);
				response.SaveResult.Add(sysSetting.Key, success);
			}
			return response;
		}

		public QuerySysSettingsResponse Post(QuerySysSettings query) {
			var response = new QuerySysSettingsResponse {
				Values = new Dictionary<string, QuerySysSettingsItem>(query
					.SysSettingsNameCollection.Count)
			};
			string columnName = query.ColumnName;
			// An empty or null column name falls back to Code, so requests normally name settings
			// by their code.
			if (string.IsNullOrEmpty(columnName)) {
				columnName = "Code";
			}
			foreach (string sysSettingRequest in query.SysSettingsNameCollection) {
				var sysSettingsItem = new SysSettings(UserConnection);
				// Names that match no row are left out of Values rather than returned as empty
				// items. A name requested twice makes the dictionary Add throw.
				if (sysSettingsItem.FetchFromDB(columnName, sysSettingRequest)) {
					var valueTypeName = sysSettingsItem.ValueTypeName;
					var dataValueType = valueTypeName.GetDataValueType();
					object value = sysSettingsItem.GetValue();
					if ((dataValueType == DataValueType.Date) ||
						(dataValueType == DataValueType.DateTime) ||
						(dataValueType == DataValueType.Time)) {
						// Date maps to the Date kind, Time to Time, and DateTime to Unknown. The
						// value is then serialized in UTC.
						var valueKind = dataValueType == DataValueType.Date
							? DateTimeValueKind.Date
							: dataValueType == DataValueType.Time
								? DateTimeValueKind.Time
								: DateTimeValueKind.Unknown;
						value = Core.DateTimeDataValueType.Serialize(value, valueKind, TimeZoneInfo.Utc);
					}
					var typeName = GetTypeName(valueTypeName);
					var settingValue = new QuerySysSettingsItem() {
						Id = sysSettingsItem.Id, 
						IsCacheable = sysSettingsItem.IsCacheable,
						Value = value,
						DataValueType = dataValueType,
						TypeName = typeName,
						Name = sysSettingsItem.Name,
						Code = sysSettingsItem.Code
					};
					// Only Lookup and Enum settings get a display value, looked up from the
					// referenced schema's primary display column.
					if ((dataValueType == DataValueType.Lookup) ||
						(dataValueType == DataValueType.Enum)) {
						string displayValue = GetLookupDisplayValue(sysSettingsItem);
						settingValue.DisplayValue = displayValue;	
					}
					response.Values.Add(sysSettingRequest, settingValue);
				}
			}
			return response;
		}

		#endregion

		#endregion
	}
	#endregion

}
