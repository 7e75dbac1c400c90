namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#endregion

	#region Class: BaseProcessSchemaManager

	/// <summary>
	/// Base manager of the schemas of processes (business processes, cases, campaigns): versions,
	/// enabled state and interpretation validation.
	/// </summary>
	public abstract class BaseProcessSchemaManager<TSchema> : SchemaManager<TSchema>, IBaseProcessSchemaManager
		where TSchema : BaseProcessSchema, ISchemaManagerSchema<TSchema>
	{

		#region Methods: Private

		private TSchema FindInstanceById(Guid schemaId) {
			foreach (ISchemaManagerItem<TSchema> item in GetItems()) {
				if (item.Id == schemaId) {
					return item.Instance;
				}
			}
			return null;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates the validator that checks whether a schema can be interpreted.
		/// </summary>
		protected abstract IInterpretationValidator<TSchema> CreateInterpretationValidator(UserConnection userConnection);

		/// <summary>
		/// Brings the stored information of the schema (its identifier and validity) in line
		/// before the schema sources are made.
		/// </summary>
		protected virtual void ActualizeSchemaInfo(TSchema schema, Guid schemaId, UserConnection userConnection) {
			if (schemaId != Guid.Empty) {
				schema.Id = schemaId;
			}
			if (schema.IsInterpretable) {
				ProcessValidationResult result = ValidateSchema(schema, userConnection);
				schema.IsValid = result == null || !result.HasErrors;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Creates the executor of the queries the synchronizers of the schemas run.
		/// </summary>
		internal virtual IQueryExecutor CreateQueryExecutor(UserConnection userConnection) {
			return new QueryExecutor(userConnection);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the first item that matches <paramref name="match"/>, or null.
		/// </summary>
		public virtual ISchemaManagerItem<TSchema> FindItem(Predicate<ISchemaManagerItem<TSchema>> match) {
			return GetItems(match).FirstOrDefault();
		}

		/// <summary>
		/// Returns the schema of the item.
		/// </summary>
		public virtual TSchema GetInstanceByItem(ISchemaManagerItem<TSchema> item) {
			ValidateUtilities.CheckArgumentNull(item, "item");
			return item.Instance;
		}

		/// <summary>
		/// Checks that the schema can be interpreted by the flow engine.
		/// </summary>
		public ProcessValidationResult ValidateSchema(TSchema schema, UserConnection userConnection,
				bool checkAllRules = false) {
			IInterpretationValidator<TSchema> validator = CreateInterpretationValidator(userConnection);
			return validator.Validate(schema, checkAllRules);
		}

		/// <summary>
		/// Validates the schema by all the rules, as the designers show the result when the schema is saved.
		/// </summary>
		public ProcessValidationResult GetProcessValidationResult(TSchema schema, UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			return ValidateSchema(schema, userConnection, true);
		}

		/// <inheritdoc />
		public virtual bool GetIsProcessEnabled(Guid schemaId) {
			TSchema schema = FindInstanceById(schemaId);
			return schema == null || schema.GetIsEnabled();
		}

		/// <inheritdoc />
		public virtual bool GetIsActiveVersion(Guid schemaId) {
			TSchema schema = FindInstanceById(schemaId);
			return schema == null || schema.IsActiveVersion;
		}

		/// <inheritdoc />
		public virtual void SetIsDeliveredPropertyValue(Guid schemaUId, bool value) {
			TSchema schema = FindInstanceByUId(schemaUId);
			if (schema != null) {
				schema.IsDelivered = value;
			}
		}

		/// <summary>
		/// Returns the items of all the versions of the schema: the schema itself and the schemas
		/// whose parent it is.
		/// </summary>
		public virtual IEnumerable<ISchemaManagerItem> GetAllVersionItems(Guid schemaUId) {
			var result = new List<ISchemaManagerItem>();
			foreach (ISchemaManagerItem<TSchema> item in GetItems()) {
				if (item.UId == schemaUId) {
					result.Add(item);
					continue;
				}
				TSchema instance = item.Instance;
				if (instance != null && instance.ParentSchemaUId == schemaUId) {
					result.Add(item);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the item of the latest version (the highest <see cref="BaseProcessSchema.Version"/>) among the
		/// schema <paramref name="parentUId"/> and the schemas whose parent it is.
		/// </summary>
		public virtual ISchemaManagerItem<TSchema> GetMaxVersionSchemaManagerItemByParentUId(Guid parentUId) {
			ISchemaManagerItem<TSchema> result = null;
			foreach (ISchemaManagerItem versionItem in GetAllVersionItems(parentUId)) {
				var typedItem = (ISchemaManagerItem<TSchema>)versionItem;
				if (result == null || (typedItem.Instance?.Version ?? 0) > (result.Instance?.Version ?? 0)) {
					result = typedItem;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the highest <see cref="BaseProcessSchema.Version"/> among the schema <paramref name="parentUId"/> and
		/// the schemas whose parent it is; 0 when there is none.
		/// </summary>
		public virtual int GetMaxVersionByParentUId(Guid parentUId) {
			return GetMaxVersionSchemaManagerItemByParentUId(parentUId)?.Instance?.Version ?? 0;
		}

		/// <summary>
		/// Returns the item of the active version of the schema of <paramref name="item"/>.
		/// </summary>
		public virtual ISchemaManagerItem<TSchema> GetActiveVersionItem(ISchemaManagerItem<TSchema> item) {
			TSchema instance = item.Instance;
			if (instance == null || instance.IsActiveVersion) {
				return item;
			}
			Guid rootUId = instance.ParentSchemaUId == GetDefSchemaUId() || instance.ParentSchemaUId == Guid.Empty
				? item.UId
				: instance.ParentSchemaUId;
			foreach (ISchemaManagerItem versionItem in GetAllVersionItems(rootUId)) {
				var typedItem = (ISchemaManagerItem<TSchema>)versionItem;
				if (typedItem.Instance != null && typedItem.Instance.IsActiveVersion) {
					return typedItem;
				}
			}
			return item;
		}

		#endregion

	}

	#endregion

}
