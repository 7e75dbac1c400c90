/*
 * Executes data-service requests against entity schemas: inserts, updates with optional upsert,
 * paged deletes, selects, localization queries, batches of these, and descriptions of filter
 * trees. Write paths first pass guards: binary column validation, a restricted-schema check, and
 * for update and delete a rule against unfiltered queries. They then run inside an optional
 * process-execution-data collector that attaches the captured data to the response. Updates and
 * batches use a database transaction when global settings call for it, while deletes always run in
 * one. Each synchronous method has an asynchronous twin with the same order of steps, and the
 * batch methods dispatch each query to the single-query methods.
 */
namespace Norlelia.Nui.ServiceModel
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security;
	using System.Threading.Tasks;
	using Common;
	using Core;
	using Core.Configuration;
	using Core.DB;
	using Core.Entities;
	using Core.Process;
	using Core.ServiceModelContract;
	using DataContract;
	using Extensions;
	using Web.FileSecurity;
	using DataValueType = DataContract.DataValueType;
	using BaseResponse = Norlelia.Nui.ServiceModel.DataContract.BaseResponse;
	using EntityCollection = Norlelia.Core.Entities.EntityCollection;
	using EntitySchema = Norlelia.Core.Entities.EntitySchema;
	using EntitySchemaColumn = Norlelia.Core.Entities.EntitySchemaColumn;
	using FilterType = Norlelia.Nui.ServiceModel.DataContract.FilterType;
	using IResponseWithProcessExecutionData = Norlelia.Nui.ServiceModel.DataContract.IResponseWithProcessExecutionData;

	/// <summary>
	/// Implementation of base CRUD operations.
	/// </summary>
	public class BaseCrudDataService
	{

		/// <summary>
		/// Validator applied to binary column values by CheckFileSecurity; set once by the
		/// constructor and never null after it.
		/// </summary>
		private readonly IFileSecurityValidator _fileSecurityValidator;

		/// <summary>
		/// Column types whose parameter values are checked as files; CheckFileSecurity skips values
		/// of any other type.
		/// </summary>
		private readonly IEnumerable<DataValueType> _binaryDataValueTypes =
			new DataValueType[]{DataValueType.Blob, DataValueType.Image, DataValueType.File};

		/// <summary>
		/// Captured from the global setting when the instance is built, unlike the transaction
		/// switches below, which read their settings on every access; the internal setter lets
		/// other code in the assembly turn the filter on or off per instance.
		/// </summary>
		internal bool UseFileUploadSecurityFilter { get; set; } =
			GlobalAppSettings.UseDataServiceFileUploadSecurityFilter;

		/// <summary>
		/// Both arguments are required and are checked for null before being stored; the public
		/// constructor feeds this one with a validator resolved from the container.
		/// </summary>
		internal BaseCrudDataService(UserConnection userConnection,
			IFileSecurityValidator fileSecurityValidator) {
			ValidateUtilities.CheckArgumentNull(userConnection, nameof(userConnection));
			ValidateUtilities.CheckArgumentNull(fileSecurityValidator, nameof(fileSecurityValidator));
			UserConnection = userConnection;
			_fileSecurityValidator = fileSecurityValidator;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="BaseCrudDataService"/>
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		public BaseCrudDataService(UserConnection userConnection)
			: this(userConnection, CoreApiContainer.Resolve<IFileSecurityValidator>()) { }

		#region Properties: Private

		/// <summary>
		/// Read from global settings on every access, so a change to the setting affects later
		/// calls on the same instance.
		/// </summary>
		private bool UseManyRecordsTransactions => GlobalAppSettings.UseDataServiceManyRecordsTransactions;

		private bool UseOneRecordTransactions => GlobalAppSettings.UseDataServiceOneRecordTransactions;

		#endregion

		#region Properties: Internal

		internal UserConnection UserConnection { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Guards insert, update and delete only; selects never pass through here. Throws a
		/// SecurityException, with a localized message formatted with the schema name, when that
		/// name is in the restricted list.
		/// </summary>
		private void CheckSchemaAccess(string schemaName) {
			ICollection<string> restrictedModifySchemaNames = GlobalAppSettings.RestrictedModifySchemaAccessNames;
			if (restrictedModifySchemaNames.Contains(schemaName)) {
				throw new SecurityException(string.Format(new LocalizableString("Norlelia.Core",
					"DBSecurityEngine.Exception.CurrentUserHasNotRightsForObject"), schemaName));
			}
		}

		/// <summary>
		/// Reads NextProcessElementReady from the entity's process by reflection. Yields false when
		/// the entity or its process is null or the property cannot be read; otherwise yields the
		/// property value cast to bool.
		/// </summary>
		private bool GetNextPrcElReadyPropertyValue(Entity entity) {
			if (entity == null) {
				return false;
			}
			return entity.Process != null &&
					ReflectionUtilities.TryGetPropertyValue(entity.Process, "NextProcessElementReady", out object next) && (bool)next;
		}

		/// <summary>
		/// The commit is reached only if the action returns normally; on an exception the using
		/// block disposes the executor without a commit. With the flag off, the action simply runs
		/// on the current connection.
		/// </summary>
		private void WrapInTransactionIf(bool useTransaction, Action action) {
			if (useTransaction) {
				using (DBExecutor executor = UserConnection.EnsureDBConnection()) {
					executor.StartTransaction();
					action.Invoke();
					executor.CommitTransaction();
				}
			} else {
				action.Invoke();
			}
		}

		/// <summary>
		/// Async counterpart of WrapInTransactionIf; in both branches the action's bool result is
		/// passed back unchanged.
		/// </summary>
		private async Task<bool> WrapInTransactionIfAsync(bool useTransaction, Func<Task<bool>> action) {
			if (useTransaction) {
				using (DBExecutor executor = UserConnection.EnsureDBConnection()) {
					executor.StartTransaction();
					bool result = await action.Invoke();
					executor.CommitTransaction();
					return result;
				}
			}
			return await action.Invoke();
		}

		/// <summary>
		/// Only when the batch will share one transaction, every query's kind is set to General
		/// before any of them runs; otherwise the kinds are left as sent.
		/// </summary>
		private void ResetQueryKinds(BatchQuery batch, bool isTransactional) {
			if (isTransactional) {
				foreach (BaseQuery query in batch.Queries) {
					query.QueryKind = QueryKind.General;
				}
			}
		}

		/// <summary>
		/// Builds the query's ESQ and adds all schema columns, so entities loaded for update or
		/// delete carry every column.
		/// </summary>
		private EntitySchemaQuery InitializeEntitySchemaQuery(BaseFilterableQuery query) {
			EntitySchemaQuery esq = query.BuildEsq(UserConnection);
			esq.AddAllSchemaColumns(false);
			return esq;
		}

		/// <summary>
		/// Example: with both settings on, 0 records gives false, 1 record gives true through the
		/// one-record setting, and 3 records gives true through the many-records setting. With only
		/// the many-records setting on, a single record runs without a transaction.
		/// </summary>
		private bool UseUpdateRecordsTransaction(int recordsCount) {
			bool manyRecordsCond = UseManyRecordsTransactions && recordsCount > 1;
			bool oneRecordCond = UseOneRecordTransactions && recordsCount == 1;
			return manyRecordsCond || oneRecordCond;
		}

		/// <summary>
		/// All on an empty batch yields true, so a batch with no queries counts as read-only and
		/// never opens a transaction.
		/// </summary>
		private bool GetBatchIsReadOnly(BatchQuery batch) {
			return batch.Queries.All(query => query is SelectQuery);
		}

		/// <summary>
		/// Walks the filter tree recursively: groups become nested FiltersResponse objects and
		/// leaves become FilterResponse objects, each stored under the key it had in the source
		/// dictionary. A missing Key is replaced by a new GUID string.
		/// </summary>
		private FiltersResponse CreateFiltersResponse(Filter filtersConfig, string rootSchemaName) {
			var result = new FiltersResponse {
				Key = filtersConfig.Key ?? Guid.NewGuid().ToString(),
				Items = new Dictionary<string, FilterResponse>(),
				FilterType = filtersConfig.FilterType
			};
			foreach (KeyValuePair<string, Filter> item in filtersConfig.Items) {
				Filter filterConfig = item.Value;
				if (filterConfig.FilterType == FilterType.FilterGroup) {
					FiltersResponse nestedFiltersResponse = CreateFiltersResponse(filterConfig, rootSchemaName);
					result.Items.Add(item.Key, nestedFiltersResponse);
				} else {
					FilterResponse filterResponse = CreateFilterResponse(filterConfig, rootSchemaName);
					result.Items.Add(item.Key, filterResponse);
				}
			}

			return result;
		}

		/// <summary>
		/// Describes one leaf filter against the root schema, resolving the left expression's
		/// column to get its caption, lookup reference and data type.
		/// </summary>
		private FilterResponse CreateFilterResponse(Filter filterConfig, string rootSchemaName) {
			var result = new FilterResponse {
				Key = filterConfig.Key ?? Guid.NewGuid().ToString(),
				FilterType = filterConfig.FilterType
			};
			EntitySchema rootSchema = UserConnection.EntitySchemaManager.GetInstanceByName(rootSchemaName);
			BaseExpression leftExpression = filterConfig.LeftExpression;
			// When the left side is a function, the column comes from the function's argument
			// rather than from the expression itself.
			string path = leftExpression.FunctionArgument != null
				? leftExpression.FunctionArgument.ColumnPath
				: leftExpression.ColumnPath;

			EntitySchemaColumn column = rootSchema.GetSchemaColumnByPath(path);
			if (column.IsLookupType) {
				result.ReferenceSchemaName = column.ReferenceSchema.Name;
			}

			// The captions of a multi-step path are joined with "."; for example, a path through a
			// lookup gives the lookup caption, a dot, then the target column caption.
			result.LeftExpressionCaption = rootSchema.GetSchemaColumnFullCaptionByPath(path, ".");
			// Plain, non-aggregative filters take the column's type and never describe
			// sub-filters.
			if (!filterConfig.IsAggregative) {
				result.DataValueType = column.DataValueType.ToEnum();
				return result;
			}

			// Exists filters get no DataValueType at all; only their sub-filters are described.
			if (filterConfig.FilterType == FilterType.Exists) {
				CreateResponseForSubFilter(filterConfig, result);
				return result;
			}
			// Count aggregation is reported as Integer whatever the column type, for example when
			// counting over a date column; other aggregations keep the column's own type.
			result.DataValueType = filterConfig.LeftExpression.AggregationType == AggregationType.Count
				? DataValueType.Integer
				: column.DataValueType.ToEnum();
			CreateResponseForSubFilter(filterConfig, result);
			return result;
		}

		/// <summary>
		/// Sub-filters are described only when they are present and non-empty; a null SubFilters
		/// makes the comparison false. They are resolved against their own RootSchemaName, not the
		/// parent's.
		/// </summary>
		private void CreateResponseForSubFilter(Filter filterConfig, FilterResponse result) {
			Filters subFilters = filterConfig?.SubFilters;
			if (subFilters?.Items.Count > 0) {
				result.SubFilters = CreateFiltersResponse(subFilters, subFilters.RootSchemaName);
			}
		}

		/// <summary>
		/// With IncludeProcessExecutionData off, the action runs bare. Otherwise the collector is
		/// opened before the action, so process activity during the action is captured. Its data is
		/// read after the action returns and attached as raw JSON before the collector is disposed.
		/// An exception from the action skips the attachment.
		/// </summary>
		private TResponse CollectProcessExecutionData<TResponse>(IQueryProcessExecutionData query,
				Func<TResponse> action)
				where TResponse : IResponseWithProcessExecutionData {

			if (!query.IncludeProcessExecutionData) {
				return action.Invoke();
			}
			var executionEngine =
					CommonProcessUtilities.GetInternalProcessEngine(UserConnection);
			using (IProcessExecutionDataProvider processDataProvider = executionEngine.InteractionManager
							.CollectExecutionData(changeInteractionMode: false)) {
				TResponse response = action.Invoke();
				string executionData = processDataProvider.GetExecutionData();
				response.ProcessExecutionData = JsonRaw.Create(executionData);
				return response;
			}
		}

		/// <summary>
		/// Async counterpart of CollectProcessExecutionData with the same order: open the
		/// collector, await the action, read the data, attach it, dispose.
		/// </summary>
		private async Task<TResponse> CollectProcessExecutionDataAsync<TResponse>(IQueryProcessExecutionData query,
				Func<Task<TResponse>> action)
				where TResponse : IResponseWithProcessExecutionData {

			if (!query.IncludeProcessExecutionData) {
				return await action.Invoke();
			}
			var executionEngine =
					CommonProcessUtilities.GetInternalProcessEngine(UserConnection);
			using (IProcessExecutionDataProvider processDataProvider = executionEngine.InteractionManager
					.CollectExecutionData(changeInteractionMode: false)) {
				TResponse response = await action.Invoke();
				string executionData = processDataProvider.GetExecutionData();
				response.ProcessExecutionData = JsonRaw.Create(executionData);
				return response;
			}
		}

		/// <summary>
		/// Checks only parameters typed Blob, Image or File whose value resolves to a byte array;
		/// other values, including null, pass. The first value the validator rejects stops the
		/// query with a FileSecurityException that lists its errors one per line.
		/// </summary>
		private void CheckFileSecurity(BaseQuery query) {
			if (!UseFileUploadSecurityFilter) {
				return;
			}

			foreach (ColumnExpression columnExpression in query.ColumnValues.Items.Values) {
				if (!_binaryDataValueTypes.Contains(columnExpression.Parameter.DataValueType)) {
					continue;
				}
				object value = columnExpression.Parameter.GetValue(UserConnection);
				if (!(value is byte[] binaryData)) {
					continue;
				}

				if (_fileSecurityValidator.Validate(binaryData, out IEnumerable<string> errors)) {
					continue;
				}

				throw new FileSecurityException(string.Join(Environment.NewLine, errors));
			}
		}

		/// <summary>
		/// Shared body for the sync and async localization selects; with sync true nothing is
		/// awaited, so the returned task is already complete.
		/// </summary>
		private async Task<SelectQueryResponse> InternalPost(SelectLocalizationQuery query, bool sync) {
			SelectQueryResponse response;
			if (sync) {
				response = query.ExecuteSelectQuery(UserConnection);
			} else {
				response = await query.ExecuteSelectQueryAsync(UserConnection);
			}
			return response;
		}

		/// <summary>
		/// Fills the entity from the query's column values, using the localizable fill for
		/// UpdateLocalizationQuery and the plain fill otherwise, then saves it; the sync flag
		/// chooses Save or SaveAsync.
		/// </summary>
		private async Task<bool> SaveEntityAsync(Entity entity, BaseQuery query, bool sync) {
			if (query is UpdateLocalizationQuery) {
				entity.FillLocalizableColumnValues(UserConnection, query.ColumnValues);
			} else {
				entity.FillColumnValues(UserConnection, query.ColumnValues);
			}
			bool result;
			if (sync) {
				result = entity.Save(true, true);
			} else {
				result = await entity.SaveAsync(true, true);
			}
			return result;
		}

		/// <summary>
		/// Passes when the deny setting is off or when at least one filter is enabled. While the
		/// setting is on, a query with no filters or only disabled ones throws, so an update or
		/// delete cannot reach every row.
		/// </summary>
		private void CheckEntitySchemaQueryFilters(EntitySchemaQuery esq) {
			if (!GlobalAppSettings.DenyDataServiceDmlQueryWithoutFilter || esq.Filters != null &&
				esq.Filters.Any(a => a.IsEnabled)) {
				return;
			}

			throw new ArgumentNullException(string.Format(new LocalizableString("Norlelia.Core",
				"DBEngine.Exception.ChangeDataWithEmptyFilter")));
		}

		/// <summary>
		/// Virtual so a derived class can change how entities are loaded for update.
		/// </summary>
		internal virtual EntityCollection GetEntityCollection(EntitySchemaQuery esq) {
			return esq.GetEntityCollection(UserConnection);
		}

		/// <summary>
		/// Runs the shared body with sync true; it completes without awaiting, so blocking on the
		/// result does not wait on pending work.
		/// </summary>
		internal virtual bool SaveEntity(Entity entity, BaseQuery query) {
			return SaveEntityAsync(entity, query, true).GetAwaiter().GetResult();
		}

		internal virtual Task<bool> SaveEntityAsync(Entity entity, BaseQuery query) {
			return SaveEntityAsync(entity, query, false);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Validation and the access check run before collection starts, so a rejected insert
		/// creates no entity. The saved entity's primary key is returned as a string, and
		/// RowsAffected is always 1.
		/// </summary>
		protected internal InsertQueryResponse InternalPost(InsertQuery query) {
			CheckFileSecurity(query);
			string schemaName = query.RootSchemaName;
			CheckSchemaAccess(schemaName);
			return CollectProcessExecutionData<InsertQueryResponse>(query, () => {
				EntitySchema entitySchema = UserConnection.EntitySchemaManager.GetInstanceByName(schemaName);
				Entity entity = entitySchema.CreateEntity(UserConnection);
				SaveEntity(entity, query);
				return new InsertQueryResponse {
					QueryId = query.QueryId,
					RowsAffected = 1,
					Id = entity.PrimaryColumnValue.ToString(),
					NextPrcElReady = GetNextPrcElReadyPropertyValue(entity),
					Success = true
				};
			});
		}

		/// <summary>
		/// Same steps as the synchronous insert, awaiting the save.
		/// </summary>
		protected internal async Task<InsertQueryResponse> InternalPostAsync(InsertQuery query) {
			CheckFileSecurity(query);
			string schemaName = query.RootSchemaName;
			CheckSchemaAccess(schemaName);
			return await CollectProcessExecutionDataAsync(query, async () => {
				EntitySchema entitySchema = UserConnection.EntitySchemaManager.GetInstanceByName(schemaName);
				Entity coreEntity = entitySchema.CreateEntity(UserConnection);
				await SaveEntityAsync(coreEntity, query);
				return new InsertQueryResponse {
					QueryId = query.QueryId,
					RowsAffected = 1,
					Id = coreEntity.PrimaryColumnValue.ToString(),
					NextPrcElReady = GetNextPrcElReadyPropertyValue(coreEntity),
					Success = true
				};
			});
		}

		/// <summary>
		/// The ESQ and the empty-filter rule are applied before any entities load. An upsert that
		/// matches nothing is handed to the insert path with the same schema and column values, and
		/// that insert's response is returned instead.
		/// </summary>
		protected internal BaseResponse InternalPost(UpdateQuery query) {
			CheckFileSecurity(query);
			CheckSchemaAccess(query.RootSchemaName);
			int entitiesAffected = 0;
			bool nextPrcElReady = false;
			EntitySchemaQuery esq = InitializeEntitySchemaQuery(query);
			CheckEntitySchemaQueryFilters(esq);
			return CollectProcessExecutionData<BaseResponseWithProcessExecutionData>(query, () => {
				EntityCollection entities = GetEntityCollection(esq);
				if (query.IsUpsert && entities.Count == 0) {
					var insertQuery = new InsertQuery {
						RootSchemaName = query.RootSchemaName,
						ColumnValues = query.ColumnValues
					};
					return InternalPost(insertQuery);
				}
				// The transaction choice depends on how many rows matched; see
				// UseUpdateRecordsTransaction.
				bool useUpdateRecordsTransaction = UseUpdateRecordsTransaction(entities.Count);
				WrapInTransactionIf(useUpdateRecordsTransaction, () => {
					foreach (Entity entity in entities) {
						// A forced update marks each entity as changed before saving it.
						if (query.IsForceUpdate) {
							entity.StoringState = StoringObjectState.Changed;
						}
						SaveEntity(entity, query);
						// NextPrcElReady is sticky: once any entity reports true, later entities
						// are not read. RowsAffected counts each entity saved in the loop.
						if (!nextPrcElReady) {
							nextPrcElReady = GetNextPrcElReadyPropertyValue(entity);
						}
						entitiesAffected++;
					}
				});
				return new BaseResponseWithProcessExecutionData {
					QueryId = query.QueryId,
					RowsAffected = entitiesAffected,
					NextPrcElReady = nextPrcElReady,
					Success = true
				};
			});
		}

		/// <summary>
		/// Same steps as the synchronous update. The loop's combined save result is returned to the
		/// transaction wrapper, and the response reports the entity count.
		/// </summary>
		protected internal async Task<BaseResponse> InternalPostAsync(UpdateQuery query) {
			CheckFileSecurity(query);
			CheckSchemaAccess(query.RootSchemaName);
			int entitiesAffected = 0;
			bool nextPrcElReady = false;
			EntitySchemaQuery esq = InitializeEntitySchemaQuery(query);
			CheckEntitySchemaQueryFilters(esq);
			return await CollectProcessExecutionDataAsync<BaseResponseWithProcessExecutionData>(query, async () => {
				EntityCollection entities = GetEntityCollection(esq);
				if (query.IsUpsert && entities.Count == 0) {
					var insertQuery = new InsertQuery {
						RootSchemaName = query.RootSchemaName,
						ColumnValues = query.ColumnValues
					};
					return await InternalPostAsync(insertQuery);
				}
				bool useUpdateRecordsTransaction = UseUpdateRecordsTransaction(entities.Count);
				await WrapInTransactionIfAsync(useUpdateRecordsTransaction,  async () => {
					bool isAllSaved = true;
					foreach (Entity entity in entities) {
						if (query.IsForceUpdate) {
							entity.StoringState = StoringObjectState.Changed;
						}
						isAllSaved &= await SaveEntityAsync(entity, query);
						if (!nextPrcElReady) {
							nextPrcElReady = GetNextPrcElReadyPropertyValue(entity);
						}
						entitiesAffected++;
					}
					return isAllSaved;
				});
				return new BaseResponseWithProcessExecutionData {
					QueryId = query.QueryId,
					RowsAffected = entitiesAffected,
					NextPrcElReady = nextPrcElReady,
					Success = true
				};
			});
		}

		/// <summary>
		/// Deletes run in a transaction regardless of the settings, and the query is built and its
		/// filters checked inside that transaction. Rows are read and deleted in pages of 40 by
		/// keyset paging on the primary column: the first page uses First, and later pages use Next
		/// with the last-seen key as the condition.
		/// </summary>
		protected internal BaseResponse InternalPost(DeleteQuery query) {
			CheckSchemaAccess(query.RootSchemaName);
			int entitiesAffected = 0;
			bool nextPrcElReady = false;
			return CollectProcessExecutionData(query, () => {
				using (DBExecutor executor = UserConnection.EnsureDBConnection()) {
					executor.StartTransaction();
					EntitySchemaQuery esq = InitializeEntitySchemaQuery(query);
					CheckEntitySchemaQueryFilters(esq);
					var options = new EntitySchemaQueryOptions {
						PageableRowCount = 40,
						PageableDirection = PageableSelectDirection.First,
						PageableConditionValues = new Dictionary<string, object>()
					};
					EntityCollection entities = esq.GetEntityCollection(UserConnection, options);
					options.PageableDirection = PageableSelectDirection.Next;
					// Example: 95 matching rows are handled as pages of 40, 40 and 15; the next
					// read is empty, the loop ends, and RowsAffected is 95.
					while (entities.Count > 0) {
						// A copy of the page is enumerated, so the page collection itself is not
						// walked while its entities are deleted.
						foreach (Entity entity in new List<Entity>(entities)) {
							entity.Delete();
							if (!nextPrcElReady) {
								nextPrcElReady = GetNextPrcElReadyPropertyValue(entity);
							}
							entitiesAffected++;
						}
						// The last entity of the page supplies the key for the next page; the
						// condition dictionary is cleared first so it holds only that one key. The
						// count check keeps the index from running past an empty page.
						if (entities.Count > 0) {
							options.PageableConditionValues.Clear();
							options.PageableConditionValues.Add(esq.RootSchema.GetPrimaryColumnName(),
								entities[entities.Count - 1].PrimaryColumnValue);
						}
						entities = esq.GetEntityCollection(UserConnection, options);
					}
					executor.CommitTransaction();
				}
				return new BaseResponseWithProcessExecutionData {
					QueryId = query.QueryId,
					RowsAffected = entitiesAffected,
					NextPrcElReady = nextPrcElReady,
					Success = true
				};
			});
		}

		/// <summary>
		/// Same paging, transaction and counting as the synchronous delete, awaiting each
		/// DeleteAsync.
		/// </summary>
		protected internal async Task<BaseResponse> InternalPostAsync(DeleteQuery query) {
			CheckSchemaAccess(query.RootSchemaName);
			int entitiesAffected = 0;
			bool nextPrcElReady = false;
			return await CollectProcessExecutionDataAsync(query, async () => {
				using (DBExecutor executor = UserConnection.EnsureDBConnection()) {
					executor.StartTransaction();
					EntitySchemaQuery esq = InitializeEntitySchemaQuery(query);
					CheckEntitySchemaQueryFilters(esq);
					var options = new EntitySchemaQueryOptions {
						PageableRowCount = 40,
						PageableDirection = PageableSelectDirection.First,
						PageableConditionValues = new Dictionary<string, object>()
					};
					EntityCollection entities = esq.GetEntityCollection(UserConnection, options);
					options.PageableDirection = PageableSelectDirection.Next;
					while (entities.Count > 0) {
						IEnumerable<Entity> entitiesToDelete = new List<Entity>(entities);
						foreach (Entity coreEntity in entitiesToDelete) {
							await coreEntity.DeleteAsync();
							if (!nextPrcElReady) {
								nextPrcElReady = GetNextPrcElReadyPropertyValue(coreEntity);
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
					executor.CommitTransaction();
				}
				return new BaseResponseWithProcessExecutionData {
					QueryId = query.QueryId,
					RowsAffected = entitiesAffected,
					NextPrcElReady = nextPrcElReady,
					Success = true
				};
			});
		}

		/// <summary>
		/// Selects pass no access, file or filter checks and are executed directly; the method is
		/// virtual so a derived class can replace it.
		/// </summary>
		protected internal virtual SelectQueryResponse InternalPost(SelectQuery query) {
			return query.ExecuteSelectQuery(UserConnection);
		}

		protected internal virtual async Task<SelectQueryResponse> InternalPostAsync(SelectQuery query) {
			return await query.ExecuteSelectQueryAsync(UserConnection);
		}

		/// <summary>
		/// Both localization select entries share InternalPost(query, sync); this one blocks on a
		/// task that has already finished synchronously.
		/// </summary>
		protected internal virtual SelectQueryResponse InternalPost(SelectLocalizationQuery query) {
			return InternalPost(query, true).GetAwaiter().GetResult();
		}

		protected internal virtual Task<SelectQueryResponse> InternalPostAsync(SelectLocalizationQuery query) {
			return InternalPost(query, false);
		}

		/// <summary>
		/// One transaction covers the whole batch only when the many-records setting is on, the
		/// batch has a non-select query, and ContinueIfError is false. A batch that tolerates
		/// errors therefore runs each query on its own.
		/// </summary>
		protected internal BatchResponse InternalPost(BatchQuery batch) {
			var queryResponses = new List<object>();
			bool isTransactional = UseManyRecordsTransactions && !GetBatchIsReadOnly(batch)
				&& !batch.ContinueIfError;
			ResetQueryKinds(batch, isTransactional);
			return CollectProcessExecutionData(batch, () => {
				// Inner queries have their flag cleared so only this batch-level collector
				// attaches execution data and no inner call opens a collector of its own.
				if (batch.IncludeProcessExecutionData) {
					batch.Queries.ForEach(query => query.IncludeProcessExecutionData = false);
				}
				bool hasErrors = false;
				WrapInTransactionIf(isTransactional, () => {
					foreach (BaseQuery query in batch.Queries) {
						try {
							// SelectLocalizationQuery is excluded here so it reaches its own
							// branch below and only one response is added for it; keep the order
							// in mind when changing these checks.
							if (query is SelectQuery selectQuery && !(query is SelectLocalizationQuery)) {
								queryResponses.Add(InternalPost(selectQuery));
							}

                            // Each write query is dispatched to its single-query method, then the
                            // loop moves on to the next query.
                            if (query is InsertQuery insertQuery) {
                                queryResponses.Add(InternalPost(insertQuery));
                                continue;
                            }

                            if (query is UpdateQuery updateQuery && !(query is UpdateLocalizationQuery)) {
								queryResponses.Add(InternalPost(updateQuery));
								continue;
							}

							if (query is DeleteQuery deleteQuery) {
								queryResponses.Add(InternalPost(deleteQuery));
								continue;
							}

							if (query is SelectLocalizationQuery selectLocalizationQuery) {
								queryResponses.Add(InternalPost(selectLocalizationQuery));
								continue;
							}

							if (query is UpdateLocalizationQuery updateLocalizationQuery) {
								queryResponses.Add(InternalPost(updateLocalizationQuery));
							}
						} catch (Exception ex) {
							hasErrors = true;
							if (!batch.ContinueIfError) {
								throw;
							}
							queryResponses.Add(new BaseResponse {
								QueryId = query.QueryId,
								ResponseStatus = new ResponseStatus {
									ErrorCode = ex.GetType().Name,
									Message = ex.Message,
									Errors = new List<ResponseError>()
								},
								RowsAffected = -1,
								NextPrcElReady = false,
								Success = false
							});
						}
					}
				});
				// QueryResults keep the batch order, with one entry per dispatched query;
				// HasErrors is true once any query has failed.
				return new BatchResponse {
					QueryResults = queryResponses,
					HasErrors = hasErrors
				};
			});
		}

		/// <summary>
		/// Same transaction rule, dispatch order and error handling as the synchronous batch,
		/// awaiting each call.
		/// </summary>
		protected internal async Task<BatchResponse> InternalPostAsync(BatchQuery batch) {
			var queryResponses = new List<object>();
			bool isTransactional = UseManyRecordsTransactions && !GetBatchIsReadOnly(batch)
				&& !batch.ContinueIfError;
			ResetQueryKinds(batch, isTransactional);
			return await CollectProcessExecutionDataAsync(batch, async () => {
				if (batch.IncludeProcessExecutionData) {
					batch.Queries.ForEach(query => query.IncludeProcessExecutionData = false);
				}
				bool hasErrors = false;
				await WrapInTransactionIfAsync(isTransactional, async () => {
					foreach (BaseQuery query in batch.Queries) {
						try {
							if (query is SelectQuery selectQuery && !(query is SelectLocalizationQuery)) {
								queryResponses.Add(await InternalPostAsync(selectQuery));
							}

							if (query is InsertQuery insertQuery) {
								queryResponses.Add(await InternalPostAsync(insertQuery));
								continue;
							}

							if (query is UpdateQuery updateQuery && !(query is UpdateLocalizationQuery)) {
								queryResponses.Add(await InternalPostAsync(updateQuery));
								continue;
							}

							if (query is DeleteQuery deleteQuery) {
								queryResponses.Add(await InternalPostAsync(deleteQuery));
								continue;
							}

							if (query is SelectLocalizationQuery selectLocalizationQuery) {
								queryResponses.Add(await InternalPostAsync(selectLocalizationQuery));
								continue;
							}

							if (query is UpdateLocalizationQuery updateLocalizationQuery) {
								queryResponses.Add(await InternalPostAsync(updateLocalizationQuery));
							}
						} catch (Exception ex) {
							hasErrors = true;
							if (!batch.ContinueIfError) {
								throw;
							}
							queryResponses.Add(new BaseResponse {
								QueryId = query.QueryId,
								ResponseStatus = new ResponseStatus {
									ErrorCode = ex.GetType().Name,
									Message = ex.Message,
									Errors = new List<ResponseError>()
								},
								RowsAffected = -1,
								NextPrcElReady = false,
								Success = false
							});
						}
					}
					// The wrapper receives true when no query failed.
					return !hasErrors;
				});
				return new BatchResponse {
					QueryResults = queryResponses,
					HasErrors = hasErrors
				};
			});
		}

		/// <summary>
		/// Describes a filter tree for the client, starting from the filters' own root schema.
		/// </summary>
		protected internal FiltersResponse InternalPost(Filters filters) {
			return CreateFiltersResponse(filters, filters.RootSchemaName);
		}

		#endregion
	}
}
