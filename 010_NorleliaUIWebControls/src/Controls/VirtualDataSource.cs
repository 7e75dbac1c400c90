/*
 * Provides a data source whose rows come from its event handlers and from Add, not from a query
 * made here: loading raises the DataRequest and ActiveRowLoading events, and results reach the
 * client as added script calls such as onLoadRowResponse, updateRow and onSaveResponse. Its entity
 * schema is built in memory from the columns of the default structure and cached once built. AJAX
 * handlers live in AjaxEvents, are read and written under the DS1 meta key, and are wired in
 * OnInit, where the internal load event is routed to DataRequest. Clone copies the structure and
 * the AJAX events into a new owner.
 */
namespace Norlelia.UI.WebControls.Controls
{

	#region Using Directives

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Utilities;

	#endregion

	[DesignModeProperty(Name = "AjaxEvents", UsageType = DesignModeUsageType.Design,
			MetaPropertyName = "DS1")]
	[InstanceOf(ClassName = "Norlelia.VirtualDataSource")]
	public class VirtualDataSource : DataSource
	{
		#region Constants: Private

		/// <summary>
		/// Same key is used by ApplyMetaDataValue to read and by WriteMetaData to write the AJAX
		/// events, so both must stay in step.
		/// </summary>
		private const string AjaxEventsPropertyName = "DS1";

		#endregion

		#region Fields: Private

		/// <summary>
		/// True only once a non-null schema has been built or assigned; while false, the Schema
		/// getter retries CreateSchema.
		/// </summary>
		private bool _isSchemaInitialized;
		private VirtualDataSourceAjaxEvents _ajaxEvents;

		#endregion

		#region Constructors: Public

		public VirtualDataSource() {}

		public VirtualDataSource(VirtualDataSource source) : base(source) {
			// The structure copy is given this instance as owner, so the clone does not point back
			// at the source data source.
			DefStructure = new VirtualDataSourceStructure((VirtualDataSourceStructure)source.DefStructure, this);
			// Goes through the private setter, which reattaches the copied events to this control
			// and starts view-state tracking if needed.
			AjaxEvents = new VirtualDataSourceAjaxEvents(source.AjaxEvents);
		}

		public VirtualDataSource(EntitySchema entitySchema) {
			if (entitySchema == null) {
				throw new ArgumentNullException("entitySchema");
			}
			DataSourceStructure defStructure = DefStructure;
			foreach (EntitySchemaColumn column in entitySchema.Columns) {
				// Each entity column is added to the default structure by its UId string used as a
				// meta path.
				defStructure.AddColumnByMetaPath(column.UId.ToString());
			}
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="VirtualDataSource"/> со структурой
		/// представления данных.
		/// </summary>
		/// <param name="entitySchema"> Описание схемы, на основе которой формируется источник данных.</param>
		/// <param name="structureName">Имя структуры представления данных.</param>
		public VirtualDataSource(EntitySchema entitySchema, string structureName) {
			if (entitySchema == null) {
				throw new ArgumentNullException("entitySchema");
			}
			if (structureName == null) {
				throw new ArgumentNullException("structureName");
			}
			// A structure with the given name is created only if none exists, so calling this
			// twice with the same name reuses one structure.
			if (Structures.FindByName(structureName) == null) {
				Structures.Add(new VirtualDataSourceStructure {
					Name = structureName
				});
			}
			// StructureName must be set before CurrentStructure is read, so that the columns below
			// go into the named structure.
			StructureName = structureName;
			DataSourceStructure currentStructure = CurrentStructure;
			foreach (EntitySchemaColumn column in entitySchema.Columns) {
				currentStructure.AddColumnByMetaPath(column.UId.ToString());
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName {
			get {
				return "virtualdatasource";
			}
		}

		public override EntitySchema Schema {
			get {
				// Example: with zero columns in DefStructure, CreateSchema returns null and the
				// flag stays false; once columns are added, the next get builds the schema and
				// caches it.
				if (_isSchemaInitialized) {
					return _schema;
				}
				_schema = CreateSchema();
				_isSchemaInitialized = _schema != null;
				return _schema;
			}
			set {
				base.Schema = value;
				// The flag follows the assigned value, so assigning null makes the next get
				// rebuild from DefStructure.
				_isSchemaInitialized = _schema != null;
			}
		}

		public override DataSourceStructure DefStructure {
			get {
				DataSourceStructure result = base.DefStructure;
				if (result == null) {
					// A default structure is created lazily when the base has none, named
					// "DefStructure", owned by this source, and watched for column changes.
					_defStructure = new VirtualDataSourceStructure {
						Name = "DefStructure",
						Owner = this
					};
					_defStructure.ColumnsChanged += DefStructure_OnColumnsChanged;
				}
				return _defStructure;
			}
			internal set {
				base.DefStructure = value;
			}
		}

		/// <summary>
		/// Описание обработчиков Ajax-событий.
		/// </summary>
		/// <see cref="VirtualDataSourceAjaxEvents"/>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[ViewStateMember]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public VirtualDataSourceAjaxEvents AjaxEvents {
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new VirtualDataSourceAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					// If view state is already being tracked, the new object starts tracking too,
					// so later changes to it are saved.
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		#endregion

		/// <summary>
		/// Private key object under which DataRequest handlers are kept in the control's Events
		/// list.
		/// </summary>
		private static readonly object _dataRequestHandler = new object();

		/// <summary>
		/// Происходит при запросе данных. Обработчик отвечает за обработку данных. 
		/// </summary>
		public event DataSourceEventHandler DataRequest {
			add {
				Events.AddHandler(_dataRequestHandler, value);
			}
			remove {
				Events.RemoveHandler(_dataRequestHandler, value);
			}
		}

		/// <summary>
		/// Invokes DataRequest handlers only if any are attached; with none, the request is
		/// silently dropped.
		/// </summary>
		internal virtual void OnDataRequest(DataSourceEventArgs e) {
			var eventHandler = (DataSourceEventHandler)Events[_dataRequestHandler];
			if (eventHandler != null) {
				eventHandler(this, e);
			}
		}

		private static readonly object _eventInitializeActiveRowHandler = new object();

		public event DataSourceEventHandler ActiveRowLoading {
			add {
				Events.AddHandler(_eventInitializeActiveRowHandler, value);
			}
			remove {
				Events.RemoveHandler(_eventInitializeActiveRowHandler, value);
			}
		}

		/// <summary>
		/// Lets handlers fill the active row created in LoadActiveRow; nothing happens if no
		/// handler is attached.
		/// </summary>
		internal virtual void OnActiveRowLoading(DataSourceEventArgs e) {
			var eventHandler = (DataSourceEventHandler)Events[_eventInitializeActiveRowHandler];
			if (eventHandler != null) {
				eventHandler(this, e);
			}
		}

		#region Methods: Private

		private void InternalLoadRowsHandler(object sender, AjaxEventArgs e) {
			// The request is raised on the sender, which is cast to this type, rather than on this
			// instance.
			var dataSource = (VirtualDataSource)sender;
			DataSourceRequest request = GetDataSourceRequest(e);
			var eventArgs = new DataSourceEventArgs {
				Request = request
			};
			dataSource.OnDataRequest(eventArgs);
		}

		private EntitySchema CreateSchema() {
			// With no columns there is nothing to build, and null leaves the Schema cache unset.
			if (DefStructure.Columns.Count == 0) {
				return null;
			}
			var schema = new EntitySchema(UserConnection.EntitySchemaManager);
			foreach (DataSourceStructureColumn structureColumn in DefStructure.Columns) {
				// Each column is created from the structure column's data value type name and
				// name.
				EntitySchemaColumn newColumn = schema.AddColumn(structureColumn.DataValueType.Name, structureColumn.Name);
				if (!String.IsNullOrEmpty(structureColumn.ReferenceSchemaName)) {
					ISchemaManager entitySchemaManager =
							UserConnection.GetSchemaManager(structureColumn.EntitySchemaManagerName);
					// Reference and value-list schemas are resolved by name through the manager
					// named on the structure column, and only their UId is stored on the new
					// column.
					Guid referenceSchemaUId = entitySchemaManager.GetItemByName(structureColumn.ReferenceSchemaName).UId;
					newColumn.ReferenceSchemaUId = referenceSchemaUId;
				}
				if (!String.IsNullOrEmpty(structureColumn.ReferenceValueListSchemaName)) {
					ISchemaManager valueListSchemaManager =
							UserConnection.GetSchemaManager(structureColumn.ValueListSchemaManagerName);
					Guid referenceValueListSchemaUId = valueListSchemaManager.GetItemByName(structureColumn.ReferenceValueListSchemaName).UId;
					newColumn.ReferenceValueListSchemaUId = referenceValueListSchemaUId;
				}
				newColumn.EntitySchemaManagerName = structureColumn.EntitySchemaManagerName;
				newColumn.ValueListSchemaManagerName = structureColumn.ValueListSchemaManagerName;
				newColumn.ReferenceEnumType = structureColumn.ReferenceEnumType;
				// When the built column reports different value and display column names, they are
				// written back onto the structure column.
				if (newColumn.ColumnValueName != newColumn.DisplayColumnValueName) {
					structureColumn.ValueColumnName = newColumn.ColumnValueName;
					structureColumn.DisplayColumnName = newColumn.DisplayColumnValueName;
				}
			}
			if (!String.IsNullOrEmpty(DefStructure.PrimaryColumnName)) {
				// Key columns are found by name among the columns just built, so they must match
				// structure column names.
				schema.PrimaryColumn = schema.Columns.FindByName(DefStructure.PrimaryColumnName);
			}
			if (!String.IsNullOrEmpty(DefStructure.PrimaryDisplayColumnName)) {
				schema.PrimaryDisplayColumn = schema.Columns.FindByName(DefStructure.PrimaryDisplayColumnName);
			}
			if (!String.IsNullOrEmpty(DefStructure.PrimaryImageColumnName)) {
				schema.PrimaryImageColumn = schema.Columns.FindByName(DefStructure.PrimaryImageColumnName);
			}
			if (!String.IsNullOrEmpty(DefStructure.HierarchicalColumnName)) {
				schema.HierarchyColumn = schema.Columns.FindByName(DefStructure.HierarchicalColumnName);
			}
			return schema;
		}

		#endregion

		#region Methods: Protected		

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// Internal AJAX events are initialized before the load handler is attached and its raw
			// "request" parameter is added.
			InitializeInternalAjaxEvents(AjaxEvents);
			AjaxEvents.InternalLoad.Event += InternalLoadRowsHandler;
			AjaxEvents.InternalLoad.ExtraParameters.Add(new Parameter("request", "request", ParameterMode.Raw));
			// Monitoring is switched off while UseProfile is cleared and switched back on
			// afterwards.
			AllowCallbackScriptMonitoring = false;
			UseProfile = false;
			AllowCallbackScriptMonitoring = true;
		}

		protected override Core.Entities.Entity DoCreateRow() {
			return Schema.CreateEntity(UserConnection);
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Only the DS1 key is handled here; the base call has already handled the other keys.
			switch (reader.CurrentName) {
			case AjaxEventsPropertyName:
				// The AJAX events are stored as a nested object, so the reader steps into it and
				// back out around their reading.
				reader.ReadInto();
				AjaxEvents.ReadMetaData(reader);
				reader.ReadOut();
				break;
			}
		}

		// The rows of a virtual data source are given by the page: it has no quick view or summary to load.
		public override void LoadQuickView(DataSourceRequest request) {
		}

		public override void LoadSummary(DataSourceRequest request) {
		}

		protected override void LoadRow(DataSourceRequest request) {
			var eventArgs = new DataSourceEventArgs {
				Request = request
			};
			OnLoadingRow(eventArgs);
			// If the loading handlers added no rows, Loaded is not raised and no script is sent to
			// the client.
			if (Rows.Count == 0) {
				return;
			}
			OnLoaded(eventArgs);
			string rowJson = Json.Serialize(Rows, new Utilities.Json.Converters.EntityCollectionJsonConverter());
			// A null request still gets a response, with an empty string as its id.
			string requestId = request != null ? request.Id : string.Empty;
			ScriptManager.AddScript("{0}.onLoadRowResponse({1}, {2});",
					ClientID, rowJson, Json.Serialize(requestId));
			OnLoadRowsResponseRegistered(eventArgs);
		}

		protected override void DoBeforeInsert(Core.Entities.Entity row) {
			// The row is put into Rows before Loaded is raised, so handlers already see it in the
			// collection.
			Rows.Add(row);
			var eventArgs = new DataSourceEventArgs {
				Row = row
			};
			OnLoaded(eventArgs);
		}

		protected override void DoAfterInsert(Core.Entities.Entity row) {
			var eventArgs = new DataSourceEventArgs {
				Row = row
			};
			OnLoadRowsResponseRegistered(eventArgs);
		}

		protected override void LoadActiveRow(Guid primaryColumnValue) {
			// An empty row is created, its key is set, then ActiveRowLoading handlers receive the
			// key to fill the rest.
			ActiveRow = CreateRow(true);
			ActiveRow.SetColumnValue(Schema.PrimaryColumn.Name, primaryColumnValue);
			var e = new DataSourceEventArgs {
				ActiveRowPrimaryColumnValue = primaryColumnValue
			};
			OnActiveRowLoading(e);
		}

		#endregion

		#region Methods: Public

		public override void Save(DataSourceRequest request) {
			if (request == null) {
				throw new ArgumentNullOrEmptyException("request");
			}
			var eventArgs = new DataSourceEventArgs {
				Request = request
			};
			try {
				BeforeSaveRowHandler(eventArgs);
				// A before-save handler can set Cancel; then nothing is saved and the client gets
				// no save response.
				if (eventArgs.Cancel) {
					return;
				}
				SaveRowHandler(eventArgs);
				ScriptManager.AddScript("{0}.onSaveResponse({1}, {2});",
						ClientID, Json.Serialize(request.Values), Json.Serialize(request.Id));
			} catch (Exception exception) {
				// The client is sent onSaveException with the request id before OnSaveError runs;
				// the exception is rethrown unless a handler sets IsHandled.
				eventArgs.Exception = exception;
				ScriptManager.AddScript("{0}.onSaveException({1});",
						ClientID, Json.Serialize(request.Id));
				OnSaveError(eventArgs);
				if (!eventArgs.IsHandled) {
					throw;
				}
			}
		}

		public override object Clone() {
			return new VirtualDataSource(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteStartObject(AjaxEventsPropertyName);
			AjaxEvents.WriteMetaData(writer);
			writer.WriteFinishObject();
		}

		/// <summary>
		/// Null rows are ignored, and the row is only added to Rows with no event or client script.
		/// </summary>
		public void Add(Core.Entities.Entity row) {
			if (row == null) {
				return;
			}
			Rows.Add(row);
		}

		public void Update(Core.Entities.Entity row) {
			if (row == null) {
				throw new NullReferenceException("row");
			}
			var rowData = new Dictionary<string, object>();
			IEnumerable<EntityColumnValue> changedColumnValues = row.GetChangedColumnValues();
			// Only changed columns are sent; if a name occurs twice, as with two "Name" values,
			// the first one is kept.
			foreach (EntityColumnValue columnValue in changedColumnValues) {
				if (!rowData.ContainsKey(columnValue.Name)) {
					rowData.Add(columnValue.Name, columnValue.Value);
				}
			}
			var updateArgs = new DataSourceEventArgs {
				Row = row
			};
			OnRowUpdated(updateArgs);
			string rowJson = Json.Serialize(rowData, new DictionaryJsonConverter());
			// The client's updateRow receives a JSON object of changed column names and values.
			ScriptManager.AddScript("{0}.updateRow({1});", ClientID, rowJson);
		}

		public virtual void Clear() {
			// Clearing passes an empty Guid as the primary value to RemoveChilds.
			RemoveChilds(Guid.Empty);
		}

		public void RemoveChilds(Guid primaryColumnValue) {
			var request = new DataSourceRequest {
				PrimaryColumnValue = primaryColumnValue
			};
			// The key is wrapped in a request and passed to the request-based overload.
			RemoveChilds(request);
		}

		#endregion

	}

}
