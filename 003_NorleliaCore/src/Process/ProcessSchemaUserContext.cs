/*
 * Describes one user context of a process schema: a client unit schema UId and its own parameter
 * collection. It is read and written as metadata under short property keys. A static helper loads
 * all context elements that have a client unit schema from the database, and it caches the list in
 * the application cache under a fixed key. That helper uses a shared static query as the lock, so
 * concurrent callers run the database query at most once per cache fill.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Store;
	using Norlelia.Core.DB;

	#region Class: ProcessSchemaUserContext

	public class ProcessSchemaUserContext : MetaItem
	{
		#region Fields: Private

		/// <summary>
		/// WriteMetaData and ApplyMetaDataValue share these keys, so changing one breaks reading
		/// metadata written with the old key.
		/// </summary>
		private const string ClientUnitSchemaUIdPropertyName = "IA1";
		private const string ParametersPropertyName = "IA2";
		private const string UserContextParametersName = "UserContextParameters";
		private const string ProcessUserContextItemsCacheKey = "ProcessUserContextItems";
		private ProcessSchemaParameterCollection _parameters;
		private ProcessSchema _processSchema;
		/// <summary>
		/// Static and built once, from the first caller's connection, then shared by every instance
		/// and connection.
		/// </summary>
		private static Select _contextElementSelect;

		#endregion

		#region Constructors: Public

		public ProcessSchemaUserContext() {
		}

		public ProcessSchemaUserContext(ProcessSchemaUserContext source) : base(source) {
			ClientUnitSchemaUId = source.ClientUnitSchemaUId;
		}

		#endregion

		#region Properties: Public

		[MetaTypeProperty("{EF0AFB01-E716-490D-BFC6-C9105B26F221}")]
		public Guid ClientUnitSchemaUId {
			get;
			set;
		}

		[MetaTypeProperty("{F580BC02-4542-4C44-95C4-77CEE6FEFE0B}")]
		public ProcessSchemaParameterCollection Parameters {
			// Created on first access, with its parent set to ProcessSchema at that moment. If the
			// parent meta schema is still null then, the collection keeps a null parent.
			get {
				return _parameters ?? (_parameters = new ProcessSchemaParameterCollection() {
					ParentMetaSchema = ProcessSchema
				});
			}
		}

		public ProcessSchema ProcessSchema {
			get {
				// The cast throws if the parent meta schema is not a ProcessSchema. A null parent
				// leaves the field null, so it is read again on the next access.
				return _processSchema ?? (_processSchema = (ProcessSchema)ParentMetaSchema);
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Selects only context elements that have a ClientUnitSchemaUId.
		/// </summary>
		private static Select GetContextElementSelect(UserConnection userConnection) {
			// The cast: QueryCondition.IsNull returns Query.
			return _contextElementSelect ?? (_contextElementSelect = (Select)new Select(userConnection)
				.Column("Id")
				.Column("Name")
				.Column("ClientUnitSchemaUId")
				.Column("IsDefault")
				.From("ContextElement")
				.Where("ClientUnitSchemaUId").Not().IsNull()
			);
		}

		private static bool TryGetUserContextItemsFromCache(UserConnection userConnection, out List<UserContextItem> userContextItems) {
			// A stored null counts as a cache miss, so the query runs again.
			object cacheValue = userConnection.ApplicationCache.WithLocalCaching()[ProcessUserContextItemsCacheKey];
			if (cacheValue != null) {
				userContextItems = (List<UserContextItem>)cacheValue;
				return true;
			}
			userContextItems = null;
			return false;
		}

		private static void SetUserContextItemsToCache(UserConnection userConnection, List<UserContextItem> userContextItems) {
			userConnection.ApplicationCache.WithLocalCaching().SetOrRemoveValue(ProcessUserContextItemsCacheKey, userContextItems);
		}


		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Parameters are stored as a nested collection, so the reader steps into it before
			// reading and out of it after.
			switch (reader.CurrentName) {
				case ClientUnitSchemaUIdPropertyName:
					ClientUnitSchemaUId = reader.GetGuidValue();
					break;
				case ParametersPropertyName:
					reader.ReadInto();
					Parameters.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		protected internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName) {
			foreach (ProcessSchemaParameter parameter in Parameters) {
				// The group is built from the resource group name, the fixed UserContextParameters
				// level, this context's name and the parameter name, joined with '.'.
				var resourceLevels = new[] { resourceGroupName, UserContextParametersName, Name, parameter.Name };
				string resourceGroup = StringUtilities.ConcatIfNotEmpty(resourceLevels, ".");
				parameter.InitializeLocalizableValues(storage, resourceManagerName, resourceGroup);
			}
		}

		protected internal void GetLocalizableValues(ICollection<LocalizableValue> values) {
			foreach (ProcessSchemaParameter parameter in Parameters) {
				parameter.GetLocalizableValues(values);
			}
		}

		protected internal void LoadLocalizableValues() {
			foreach (ProcessSchemaParameter parameter in Parameters) {
				parameter.LoadLocalizableValues();
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Checks the cache, locks, and checks again so that only one caller per cache fill runs
		/// the query. Callers share the returned list instance. A null connection throws
		/// ArgumentNullException.
		/// </summary>
		public static List<UserContextItem> ForceGetUserContextItems(UserConnection userConnection) {
			if (userConnection == null) {
				throw new ArgumentNullException("userConnection");
			}
			List<UserContextItem> userContextItems;
			if (TryGetUserContextItemsFromCache(userConnection, out userContextItems)) {
				return userContextItems;
			}
			Select contextElementSelect = GetContextElementSelect(userConnection);
			// The lock object is the static Select, so every caller in the application waits on
			// the same object.
			lock (contextElementSelect) {
				if (TryGetUserContextItemsFromCache(userConnection, out userContextItems)) {
					return userContextItems;
				}
				userContextItems = new List<UserContextItem>();
				using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
					using (var reader = contextElementSelect.ExecuteReader(dbExecutor)) {
						while (reader.Read()) {
							userContextItems.Add(new UserContextItem {
								Id = reader.GetColumnValue<Guid>("Id"),
								Name = reader.GetColumnValue<string>("Name"),
								ClientUnitSchemaUId = reader.GetColumnValue<Guid>("ClientUnitSchemaUId"),
								IsDefault = reader.GetColumnValue<bool>("IsDefault")
							});
						}
					}
				}
				SetUserContextItemsToCache(userConnection, userContextItems);
			}
			return userContextItems;
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Guid.Empty is passed as the default value; the parameters are written as a
			// collection that ApplyMetaDataValue reads back.
			writer.WriteValue(ClientUnitSchemaUIdPropertyName, ClientUnitSchemaUId, Guid.Empty);
			writer.WriteStartCollection(ParametersPropertyName);
			Parameters.WriteMetaData(writer);
			writer.WriteFinishCollection();
		}

		public override object Clone() {
			return new ProcessSchemaUserContext(this);
		}

		#endregion

	}

	#endregion
}
