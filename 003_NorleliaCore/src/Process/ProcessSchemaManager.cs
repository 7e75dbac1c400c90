namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.DB;

	#endregion

	#region Class: ProcessSchemaManager

	/// <summary>
	/// Manager of the business process schemas.
	/// </summary>
	public class ProcessSchemaManager : BaseProcessSchemaManager<ProcessSchema>
	{

		#region Constants: Private

		private const string ResourceGroupName = "Norlelia.Core";

		#endregion

		#region Fields: Private

		private EmbeddedProcessSchema _defEmbeddedProcessSchema;

		#endregion

		#region Constructors: Public

		public ProcessSchemaManager() {
			Namespace = "Norlelia.Core.Process";
		}

		#endregion

		#region Properties: Protected

		protected override string ItemTypeName {
			get {
				return "Process";
			}
		}

		#endregion

		#region Properties: Public

		public override string ItemCaption {
			get {
				return new LocalizableString(ResourceGroupName, "ProcessSchemaManager.ItemCaption");
			}
		}

		public override string ResourceManagerName {
			get {
				return ResourceGroupName;
			}
		}

		/// <summary>
		/// Base schema of the event handler processes embedded in pages and entities.
		/// </summary>
		public EmbeddedProcessSchema DefEmbeddedProcessSchema {
			get {
				if (_defEmbeddedProcessSchema == null) {
					var schema = new EmbeddedProcessSchema(this);
					schema.InitializePrimaryInfo();
					_defEmbeddedProcessSchema = schema;
				}
				return _defEmbeddedProcessSchema;
			}
		}

		#endregion

		#region Events: Public

		/// <summary>
		/// Raised after the stored information of a process was brought in line.
		/// </summary>
		public event EventHandler<ProcessSchemaEventArgs> ProcessInfoActualized;

		/// <summary>
		/// Raised after a process was enabled.
		/// </summary>
		public event EventHandler<ProcessSchemaEventArgs> ProcessEnabled;

		/// <summary>
		/// Raised after a process was disabled.
		/// </summary>
		public event EventHandler<ProcessSchemaEventArgs> ProcessDisabled;

		/// <summary>
		/// Raised after the active version of a process changed.
		/// </summary>
		public event EventHandler<ProcessSchemaEventArgs> ProcessVersionChanged;

		#endregion

		#region Methods: Private

		private static bool GetCanUseFlowEngine(BaseProcessSchema schema) {
			if (schema == null) {
				return false;
			}
			var processSchema = schema as ProcessSchema;
			if (processSchema == null) {
				return schema.IsInterpretable;
			}
			return processSchema.IsInterpretable && !processSchema.UseForceCompile
				&& !processSchema.IsEmbedded && GetIsCreatedInInterpretableVersion(processSchema);
		}

		#endregion

		#region Methods: Protected

		protected override ProcessSchema InitializeDefSchema() {
			var schema = new ProcessSchema(this);
			schema.InitializePrimaryInfo();
			return schema;
		}

		protected override IInterpretationValidator<ProcessSchema> CreateInterpretationValidator(
				UserConnection userConnection) {
			return new InterpretationValidator(userConnection);
		}

		protected override void ActualizeSchemaInfo(ProcessSchema schema, Guid schemaId,
				UserConnection userConnection) {
			base.ActualizeSchemaInfo(schema, schemaId, userConnection);
			ProcessInfoActualized?.Invoke(this, new ProcessSchemaEventArgs(schema));
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Gives the process schema that handles an event a parameter for each argument of the event that it lacks,
		/// typed by the data value type whose value type is the argument's type; arguments of other types get none.
		/// </summary>
		public void BuildDefEventHandlerSchemaProperties(ProcessSchema schema, DesignModeEventDescriptor eventDescriptor) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			ValidateUtilities.CheckArgumentNull(eventDescriptor, "eventDescriptor");
			DataValueTypeManager dataValueTypeManager = SystemUserConnection.DataValueTypeManager;
			foreach (DesignModeEventArgumentDescriptor argument in eventDescriptor.Arguments) {
				if (string.IsNullOrEmpty(argument.Name) || schema.Parameters.FindByName(argument.Name) != null) {
					continue;
				}
				DataValueType dataValueType = dataValueTypeManager.GetItems()
					.Select(item => item.Instance)
					.FirstOrDefault(type => type.ValueType == argument.ExtendedPropertyType);
				if (dataValueType == null) {
					continue;
				}
				schema.Parameters.Add(new ProcessSchemaParameter(schema) {
					UId = Guid.NewGuid(),
					Name = argument.Name,
					DataValueType = dataValueType
				});
			}
		}

		/// <summary>
		/// Creates the process that handles the events of a schema (a page or an entity): a new embedded process,
		/// owned by the schema when it is process based, based on the default process schema, with a parameter for
		/// each argument of the event.
		/// </summary>
		public EmbeddedProcessSchema CreateDefEventHandlerSchema(Schema ownerSchema, DesignModeEventDescriptor eventDescriptor) {
			ValidateUtilities.CheckArgumentNull(ownerSchema, "ownerSchema");
			var schema = new EmbeddedProcessSchema(this, ownerSchema as ProcessBasedSchema) {
				UId = Guid.NewGuid(),
				ParentSchemaUId = GetDefSchemaUId()
			};
			schema.InitializePrimaryInfo();
			if (eventDescriptor != null) {
				BuildDefEventHandlerSchemaProperties(schema, eventDescriptor);
			}
			return schema;
		}

		/// <summary>
		/// Makes the events process handle the event of the given name: adds a start message event that waits for
		/// the message of that name, unless the process already has one. An inherited handler
		/// (<paramref name="isInherited"/>) counts only when it was made in this process schema itself.
		/// </summary>
		public void AddEventHandler(ProcessSchema schema, string eventName, bool isInherited = false) {
			if (schema == null || string.IsNullOrEmpty(eventName)) {
				return;
			}
			bool exists = schema.FlowElements.OfType<ProcessSchemaStartMessageEvent>().Any(element =>
				element.Message == eventName && (!isInherited || element.CreatedInSchemaUId == schema.UId));
			if (exists) {
				return;
			}
			schema.FlowElements.Add(new ProcessSchemaStartMessageEvent(schema) {
				UId = Guid.NewGuid(),
				Name = eventName,
				Message = eventName,
				CreatedInSchemaUId = schema.UId,
				ModifiedInSchemaUId = schema.UId
			});
		}

		/// <summary>
		/// Whether the process can be run by the flow engine (interpreted) rather than compiled.
		/// </summary>
		public static bool GetCanUseFlowEngine(UserConnection userConnection, BaseProcessSchema schema) {
			return GetCanUseFlowEngine(schema);
		}

		/// <summary>
		/// Whether the process of the item can be run by the flow engine.
		/// </summary>
		public static bool GetCanUseFlowEngine(UserConnection userConnection, ISchemaManagerItem<ProcessSchema> item) {
			return item != null && GetCanUseFlowEngine(item.Instance);
		}

		/// <summary>
		/// Whether the process of the item can be run by the flow engine.
		/// </summary>
		public bool GetCanUseFlowEngine(ISchemaManagerItem<ProcessSchema> item) {
			return item != null && GetCanUseFlowEngine(item.Instance);
		}

		/// <summary>
		/// Whether the process was created in a version of the application that the flow engine
		/// can run.
		/// </summary>
		public static bool GetIsCreatedInInterpretableVersion(ProcessSchema processSchema) {
			return !processSchema.CreatedInPreviousApplicationVersion;
		}

		/// <summary>
		/// Whether the compiled class of the process exists in the workspace assembly.
		/// </summary>
		public bool GetIsProcessExistsInAssembly(ProcessSchema processSchema) {
			Assembly assembly = Workspace?.WorkspaceAssembly;
			if (assembly == null) {
				return false;
			}
			return assembly.GetType(Namespace + "." + processSchema.Name, false) != null;
		}

		/// <summary>
		/// Enables or disables the process and tells the subscribers.
		/// </summary>
		public void SetIsProcessEnabled(ProcessSchema processSchema, bool isEnabled) {
			processSchema.Enabled = isEnabled;
			var args = new ProcessSchemaEventArgs(processSchema);
			if (isEnabled) {
				ProcessEnabled?.Invoke(this, args);
			} else {
				ProcessDisabled?.Invoke(this, args);
			}
		}

		/// <summary>
		/// Makes the process the active version and tells the subscribers.
		/// </summary>
		public void SetActiveVersion(ProcessSchema processSchema) {
			Guid rootUId = processSchema.ParentSchemaUId == GetDefSchemaUId() || processSchema.ParentSchemaUId == Guid.Empty
				? processSchema.UId
				: processSchema.ParentSchemaUId;
			foreach (ISchemaManagerItem item in GetAllVersionItems(rootUId)) {
				ProcessSchema version = ((ISchemaManagerItem<ProcessSchema>)item).Instance;
				if (version != null) {
					version.IsActiveVersion = version.UId == processSchema.UId;
				}
			}
			processSchema.IsActiveVersion = true;
			ProcessVersionChanged?.Invoke(this, new ProcessSchemaEventArgs(processSchema));
		}

		/// <summary>
		/// Returns the number of logged elements of the process whose log is <paramref name="sysProcessLogId"/>
		/// (the rows of SysProcessElementLog whose SysProcessId is that log), by the UId of the element's schema.
		/// </summary>
		public Dictionary<Guid, int> GetProcessStatisticInfo(Guid sysProcessLogId, UserConnection userConnection) {
			var select = (Select)new Select(userConnection)
				.Column("SchemaElementUId")
				.Column(Func.Count("Id")).As("ElementCount")
				.From("SysProcessElementLog")
				.Where("SysProcessId").IsEqual(Column.Parameter(sysProcessLogId))
				.GroupBy("SchemaElementUId");
			var statisticInfo = new Dictionary<Guid, int>();
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						statisticInfo[reader.GetColumnValue<Guid>("SchemaElementUId")] =
							reader.GetColumnValue<int>("ElementCount");
					}
				}
			}
			return statisticInfo;
		}

		/// <summary>
		/// Brings a schema that was not drawn in the SVG designer to the form that its sequence flows are written in:
		/// the flows drawn as curves become auto polylines.
		/// </summary>
		public void ConvertProcessSchema(ProcessSchema processSchema) {
			foreach (ProcessSchemaSequenceFlow flow in processSchema.FlowElements.OfType<ProcessSchemaSequenceFlow>()) {
				if (flow.VisualType == ProcessSchemaSequenceFlowVisualType.Curve) {
					flow.VisualType = ProcessSchemaSequenceFlowVisualType.AutoPolyline;
				}
			}
		}

		/// <summary>
		/// Makes the manually drawn polyline flows of the schema auto polylines that keep their bend points.
		/// </summary>
		public void ConvertPolylinePointPositions(ProcessSchema processSchema) {
			foreach (ProcessSchemaSequenceFlow flow in processSchema.FlowElements.OfType<ProcessSchemaSequenceFlow>()) {
				if (flow.VisualType == ProcessSchemaSequenceFlowVisualType.Polyline) {
					flow.VisualType = ProcessSchemaSequenceFlowVisualType.AutoPolyline;
				}
			}
		}

		public override SchemaCodeGenerator<ProcessSchema> GetGenerator(UserConnection userConnection) {
			return new ProcessSchemaGenerator(userConnection, Namespace);
		}

		public override ProcessSchemaGenerator GetProcessSchemaGenerator(UserConnection userConnection) {
			return new ProcessSchemaGenerator(userConnection, Namespace);
		}

		public override void Clear() {
			base.Clear();
			_defEmbeddedProcessSchema = null;
		}

		#endregion

	}

	#endregion

}
