namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	#endregion

	#region Class: ProcessSchema

	/// <summary>
	/// Business process schema: parameters, flow elements (events, activities, gateways and
	/// sequence flows), lanes and artifacts.
	/// </summary>
	[MetaType("{8B6E6A5B-8AF3-4C34-A1A0-6D4E3B6FD5C1}")]
	[DesignModeProperty(Name = "Enabled", Group = "General", MetaPropertyName = EnabledMetaIndex)]
	[DesignModeProperty(Name = "Tag", Group = "General", MetaPropertyName = TagMetaIndex)]
	[DesignModeProperty(Name = "FlowElements", UsageType = DesignModeUsageType.None, MetaPropertyName = FlowElementsMetaIndex)]
	[DesignModeProperty(Name = "LaneSets", UsageType = DesignModeUsageType.None, MetaPropertyName = LaneSetsMetaIndex)]
	[DesignModeProperty(Name = "Artifacts", UsageType = DesignModeUsageType.None, MetaPropertyName = ArtifactsMetaIndex)]
	[DesignModeProperty(Name = "ExecutionContexts", UsageType = DesignModeUsageType.None, MetaPropertyName = ExecutionContextsMetaIndex)]
	[DesignModeProperty(Name = "MethodsBody", UsageType = DesignModeUsageType.None, MetaPropertyName = MethodsBodyMetaIndex)]
	public class ProcessSchema : BaseProcessSchema, ISchemaManagerSchema<ProcessSchema>,
		IProcessSchemaFlowElementsContainer
	{

		#region Constants: Private

		private const string EnabledMetaIndex = "BK1";
		private const string FlowElementsMetaIndex = "BK3";
		private const string LaneSetsMetaIndex = "BK4";
		private const string ArtifactsMetaIndex = "BK5";
		private const string ExecutionContextsMetaIndex = "BK6";
		private const string TagMetaIndex = "BK7";
		private const string MethodsBodyMetaIndex = "BK9";
		private const string CompiledMethodsBodyMetaIndex = "BK10";
		private const string IsInterpretableMetaIndex = "BK11";
		private const string UseForceCompileMetaIndex = "BK12";
		private const string CreatedInVersionMetaIndex = "BK13";
		private const string IsCreatedInSvgMetaIndex = "BK14";
		private const string UserDefinedCodeMetaIndex = "BK16";

		#endregion

		#region Fields: Private

		private ProcessSchemaManager _processSchemaManager;
		private ProcessSchemaFlowElementCollection _flowElements;
		private ProcessSchemaLaneSetCollection _laneSets;
		private ProcessSchemaArtifactCollection _artifacts;
		private ProcessSchemaParameterCollection _executionContexts;
		private IProcessSchemaDependencyFactory _dependencyFactory;
		private bool _enabled = true;
		private bool _isParentSchemaInitialized;
		private ProcessSchema _parentSchema;

		#endregion

		#region Constructors: Public

		public ProcessSchema(ProcessSchemaManager processSchemaManager) : base(processSchemaManager) {
			_processSchemaManager = processSchemaManager;
			ChangedMethods = new Dictionary<Guid, ChangedSchemaMethod>();
		}

		public ProcessSchema(ISchemaManager schemaManager) : this((ProcessSchemaManager)schemaManager) {
		}

		public ProcessSchema(ProcessSchema source) : base(source) {
			_processSchemaManager = source._processSchemaManager;
			_enabled = source._enabled;
			Tag = source.Tag;
			IsInterpretable = source.IsInterpretable;
			UseForceCompile = source.UseForceCompile;
			MethodsBody = source.MethodsBody;
			IsCreatedInSvg = source.IsCreatedInSvg;
			UserDefinedCode = source.UserDefinedCode;
			CompiledMethodsBody = source.CompiledMethodsBody;
			OwnerSchema = source.OwnerSchema;
			ChangedMethods = new Dictionary<Guid, ChangedSchemaMethod>(source.ChangedMethods);
			foreach (ProcessSchemaParameter parameter in source.ExecutionContexts) {
				ExecutionContexts.Add(new ProcessSchemaParameter(parameter));
			}
			foreach (ProcessSchemaLaneSet laneSet in source.LaneSets) {
				LaneSets.Add((ProcessSchemaLaneSet)laneSet.Clone());
			}
			foreach (ProcessSchemaFlowElement element in source.FlowElements) {
				FlowElements.Add((ProcessSchemaFlowElement)element.Clone());
			}
			foreach (ProcessSchemaArtifact artifact in source.Artifacts) {
				Artifacts.Add((ProcessSchemaArtifact)artifact.Clone());
			}
			LinkSequenceFlows();
		}

		#endregion

		#region Properties: Internal

		internal override IProcessSchemaDependencyFactory DependencyFactory {
			get {
				return _dependencyFactory ?? (_dependencyFactory = new ProcessSchemaDependencyFactory(this));
			}
		}

		internal override IBaseProcessSchemaElements BaseElements {
			get {
				return new BaseProcessSchemaElements<ProcessSchema>(this);
			}
		}

		#endregion

		#region Properties: Public

		public override IManager Manager {
			get {
				return _processSchemaManager;
			}
		}

		/// <summary>
		/// Manager of the process schemas.
		/// </summary>
		public ProcessSchemaManager ProcessSchemaManager {
			get {
				return _processSchemaManager ?? (ProcessSchemaManager)SchemaManager;
			}
		}

		/// <summary>
		/// Manager of the entity schemas.
		/// </summary>
		public EntitySchemaManager EntitySchemaManager {
			get {
				return (EntitySchemaManager)SchemaManagerProvider.GetManager("EntitySchemaManager");
			}
		}

		/// <summary>
		/// Schema that owns an embedded process schema (a page or an entity), or null.
		/// </summary>
		public ProcessBasedSchema OwnerSchema { get; set; }

		/// <summary>
		/// True for an embedded (event handler) process.
		/// </summary>
		public bool IsEmbedded {
			get {
				return OwnerSchema != null || this is EmbeddedProcessSchema;
			}
		}

		/// <summary>
		/// Whether the process may be started.
		/// </summary>
		[MetaTypeProperty("{2CC8DD97-3C3A-4AD3-9C50-41DE5BF224B6}", DefValue = true, IsExtraProperty = true, IsUserProperty = true)]
		public virtual bool Enabled {
			get {
				return _enabled;
			}
			set {
				_enabled = value;
			}
		}

		/// <summary>
		/// Free tag of the process.
		/// </summary>
		public string Tag { get; set; }

		/// <summary>
		/// Whether the process runs in the flow engine (interpreted) instead of as compiled code.
		/// </summary>
		public override bool IsInterpretable { get; set; }

		/// <summary>
		/// Whether the process is compiled even when it could be interpreted.
		/// </summary>
		public bool UseForceCompile { get; set; }

		/// <summary>
		/// Whether the process must be compiled.
		/// </summary>
		public bool ForceCompileEnabled {
			get {
				return UseForceCompile || !IsInterpretable;
			}
		}

		/// <summary>
		/// Version of the application in which the schema was created.
		/// </summary>
		public string CreatedInSchemaVersion { get; set; }

		/// <summary>
		/// True when the schema was created before the flow engine version of the application.
		/// </summary>
		public bool CreatedInPreviousApplicationVersion {
			get {
				return !string.IsNullOrEmpty(CreatedInSchemaVersion)
					&& !FlowEngine.GetIsVersionSupported(CreatedInSchemaVersion);
			}
		}

		/// <summary>
		/// Whether the diagram of the schema was made by the SVG designer.
		/// </summary>
		public bool IsCreatedInSvg { get; set; }

		/// <summary>
		/// Code written by the user for the event handlers of an embedded process.
		/// </summary>
		public string UserDefinedCode { get; set; }

		/// <summary>
		/// Source code of the methods of the process.
		/// </summary>
		public string MethodsBody { get; set; }

		/// <summary>
		/// Source code of the methods as last compiled.
		/// </summary>
		public string CompiledMethodsBody { get; set; }

		/// <summary>
		/// Names of the methods changed since the last compilation.
		/// </summary>
		public Dictionary<Guid, ChangedSchemaMethod> ChangedMethods { get; set; }

		/// <summary>
		/// Parent process schema.
		/// </summary>
		public virtual ProcessSchema ParentSchema {
			get {
				if (!_isParentSchemaInitialized) {
					_parentSchema = null;
					ProcessSchemaManager manager = ProcessSchemaManager;
					if (ParentSchemaUId != Guid.Empty && manager != null) {
						_parentSchema = ParentSchemaUId == manager.GetDefSchemaUId()
							? manager.DefSchema
							: manager.GetInstanceFromMetaData(ParentSchemaUId);
					}
					_isParentSchemaInitialized = true;
				}
				return _parentSchema;
			}
			set {
				ParentSchemaUId = value == null ? Guid.Empty : value.UId;
				_parentSchema = value;
				_isParentSchemaInitialized = true;
			}
		}

		/// <summary>
		/// Flow elements of the process.
		/// </summary>
		public ProcessSchemaFlowElementCollection FlowElements {
			get {
				return _flowElements ?? (_flowElements = new ProcessSchemaFlowElementCollection(this) {
					ParentMetaSchema = this
				});
			}
		}

		/// <summary>
		/// Lane sets (pools) of the process.
		/// </summary>
		public ProcessSchemaLaneSetCollection LaneSets {
			get {
				return _laneSets ?? (_laneSets = new ProcessSchemaLaneSetCollection {
					ParentMetaSchema = this
				});
			}
		}

		/// <summary>
		/// Artifacts (annotations, groups, data objects) of the process.
		/// </summary>
		public ProcessSchemaArtifactCollection Artifacts {
			get {
				return _artifacts ?? (_artifacts = new ProcessSchemaArtifactCollection(this) {
					ParentMetaSchema = this
				});
			}
		}

		/// <summary>
		/// Execution context items (system values the process reads while running).
		/// </summary>
		public ProcessSchemaParameterCollection ExecutionContexts {
			get {
				return _executionContexts ?? (_executionContexts = new ProcessSchemaParameterCollection {
					ParentMetaSchema = this
				});
			}
		}

		/// <inheritdoc />
		public bool IsExpanded {
			get { return true; }
			set { }
		}

		/// <inheritdoc />
		public Size Size { get; set; }

		#endregion

		#region Methods: Private

		private static IEnumerable<ProcessSchemaFlowElement> GetNestedFlowElements(
				ProcessSchemaFlowElementCollection flowElements) {
			foreach (ProcessSchemaFlowElement flowElement in flowElements) {
				yield return flowElement;
				if (flowElement is IProcessSchemaFlowElementsContainer container && !(flowElement is ProcessSchema)) {
					foreach (ProcessSchemaFlowElement nested in GetNestedFlowElements(container.FlowElements)) {
						yield return nested;
					}
				}
			}
		}

		private static IEnumerable<ProcessSchemaArtifact> GetNestedArtifacts(ProcessSchemaFlowElementCollection
				flowElements, ProcessSchemaArtifactCollection artifacts) {
			foreach (ProcessSchemaArtifact artifact in artifacts) {
				yield return artifact;
			}
			foreach (ProcessSchemaFlowElement flowElement in flowElements) {
				if (flowElement is IProcessSchemaFlowElementsContainer container) {
					foreach (ProcessSchemaArtifact nested in GetNestedArtifacts(container.FlowElements,
							container.Artifacts)) {
						yield return nested;
					}
				}
			}
		}

		/// <summary>
		/// Puts the copied sequence flows into the incoming and outgoing lists of their nodes.
		/// </summary>
		private void LinkSequenceFlows() {
			foreach (ProcessSchemaSequenceFlow flow in GetFlowElements().OfType<ProcessSchemaSequenceFlow>()) {
				if (flow.SourceRefUId != Guid.Empty && FindBaseElementByUId(flow.SourceRefUId) is ProcessSchemaFlowNode source) {
					source.Outgoings.Add(flow);
				}
				if (flow.TargetRefUId != Guid.Empty && FindBaseElementByUId(flow.TargetRefUId) is ProcessSchemaFlowNode target) {
					target.Incomings.Add(flow);
				}
			}
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
		}

		/// <summary>
		/// Adds the parameters of the process; the compiled class of a process overrides it.
		/// </summary>
		protected virtual void InitializeParameters() { }

		/// <summary>
		/// Adds the lanes, flow elements and artifacts of the process; the compiled class of a
		/// process overrides it.
		/// </summary>
		protected virtual void InitializeBaseElements() { }

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case EnabledMetaIndex:
					Enabled = reader.GetBoolValue();
					break;
				case TagMetaIndex:
					Tag = reader.GetStringValue();
					break;
				case IsInterpretableMetaIndex:
					IsInterpretable = reader.GetBoolValue();
					break;
				case UseForceCompileMetaIndex:
					UseForceCompile = reader.GetBoolValue();
					break;
				case CreatedInVersionMetaIndex:
					CreatedInSchemaVersion = reader.GetStringValue();
					break;
				case IsCreatedInSvgMetaIndex:
					IsCreatedInSvg = reader.GetBoolValue();
					break;
				case UserDefinedCodeMetaIndex:
					UserDefinedCode = reader.GetStringValue();
					break;
				case MethodsBodyMetaIndex:
					MethodsBody = reader.GetStringValue();
					break;
				case CompiledMethodsBodyMetaIndex:
					CompiledMethodsBody = reader.GetStringValue();
					break;
				case ExecutionContextsMetaIndex:
					reader.ReadInto();
					ExecutionContexts.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case LaneSetsMetaIndex:
					reader.ReadInto();
					LaneSets.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case FlowElementsMetaIndex:
					reader.ReadInto();
					FlowElements.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ArtifactsMetaIndex:
					reader.ReadInto();
					Artifacts.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		#endregion

		#region Methods: Internal

		internal override bool GetIsEnabled() {
			return Enabled;
		}

		internal override IEnumerable<IProcessSchemaSignalEvent> GetStartSignalsMetaInfo() {
			return GetFlowElements().OfType<ProcessSchemaStartSignalEvent>().Cast<IProcessSchemaSignalEvent>();
		}

		internal override IEnumerable<BaseProcessSchemaElement> GetBaseSchemaElements() {
			foreach (BaseProcessSchemaElement element in base.GetBaseSchemaElements()) {
				yield return element;
			}
			foreach (ProcessSchemaBaseElement element in GetBaseElements()) {
				yield return element;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns all flow elements, those nested in sub-processes included.
		/// </summary>
		public IEnumerable<ProcessSchemaFlowElement> GetFlowElements() {
			return GetNestedFlowElements(FlowElements);
		}

		/// <summary>
		/// Returns every element of the schema: parameters, execution contexts, lanes, flow elements,
		/// artifacts and the parameters of the flow elements.
		/// </summary>
		public IEnumerable<ProcessSchemaBaseElement> GetBaseElements() {
			foreach (ProcessSchemaParameter parameter in Parameters) {
				yield return parameter;
			}
			foreach (ProcessSchemaParameter parameter in ExecutionContexts) {
				yield return parameter;
			}
			foreach (ProcessSchemaLaneSet laneSet in LaneSets) {
				yield return laneSet;
				foreach (ProcessSchemaLane lane in laneSet.Lanes) {
					yield return lane;
				}
			}
			foreach (ProcessSchemaFlowElement flowElement in GetFlowElements()) {
				yield return flowElement;
				if (flowElement is ProcessSchemaParametrizedFlowNode parametrizedNode
						&& parametrizedNode.Parameters != null) {
					foreach (ProcessSchemaParameter parameter in parametrizedNode.Parameters) {
						yield return parameter;
					}
				}
			}
			foreach (ProcessSchemaArtifact artifact in GetNestedArtifacts(FlowElements, Artifacts)) {
				yield return artifact;
			}
		}

		/// <summary>
		/// Returns the elements that have parameters.
		/// </summary>
		public IEnumerable<IParametrizedProcessSchemaElement> GetParametrizedElements() {
			return GetFlowElements().OfType<IParametrizedProcessSchemaElement>();
		}

		/// <summary>
		/// Finds an element of the schema by its unique identifier.
		/// </summary>
		public ProcessSchemaBaseElement FindBaseElementByUId(Guid uid) {
			foreach (ProcessSchemaBaseElement element in GetBaseElements()) {
				if (element.UId == uid) {
					return element;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets an element of the schema by its unique identifier.
		/// </summary>
		/// <param name="uid">Element identifier.</param>
		/// <param name="searchInParentSchema">Whether to look in the parent schema when the element
		/// is not in this one.</param>
		public ProcessSchemaBaseElement GetBaseElementByUId(Guid uid, bool searchInParentSchema = false) {
			ProcessSchemaBaseElement element = FindBaseElementByUId(uid);
			if (element == null && searchInParentSchema && ParentSchema != null && ParentSchema != this) {
				element = ParentSchema.FindBaseElementByUId(uid);
			}
			if (element == null) {
				throw new ItemNotFoundException(uid.ToString());
			}
			return element;
		}

		/// <summary>
		/// Removes <paramref name="element"/> from the schema with the elements placed in it (lanes, the nodes of a
		/// lane or a sub-process, the parameters of an element), which go first. A sequence flow that starts or ends
		/// in a removed node stays, with that end cleared; the flow and the cleared property
		/// (SourceRefUId / TargetRefUId) are added to <paramref name="changedElements"/>. The unique identifiers of
		/// the removed elements are added to <paramref name="removedElementUIds"/>.
		/// </summary>
		public void RemoveElementByUIdWithChangeDependecies(ProcessSchemaBaseElement element,
				Collection<Guid> removedElementUIds, Collection<KeyValuePair<Guid, string>> changedElements) {
			Guid uid = element.UId;
			List<ProcessSchemaBaseElement> children = GetBaseElements()
				.Where(item => item.ContainerUId == uid && item != element).ToList();
			foreach (ProcessSchemaBaseElement child in children) {
				if (FindBaseElementByUId(child.UId) != null) {
					RemoveElementByUIdWithChangeDependecies(child, removedElementUIds, changedElements);
				}
			}
			if (element is ProcessSchemaSequenceFlow removedFlow) {
				removedFlow.SourceRefUId = Guid.Empty;
				removedFlow.TargetRefUId = Guid.Empty;
			} else if (element is ProcessSchemaFlowNode) {
				foreach (ProcessSchemaSequenceFlow flow in GetFlowElements().OfType<ProcessSchemaSequenceFlow>().ToList()) {
					if (flow.SourceRefUId == uid) {
						flow.SourceRefUId = Guid.Empty;
						changedElements.Add(new KeyValuePair<Guid, string>(flow.UId, "SourceRefUId"));
					}
					if (flow.TargetRefUId == uid) {
						flow.TargetRefUId = Guid.Empty;
						changedElements.Add(new KeyValuePair<Guid, string>(flow.UId, "TargetRefUId"));
					}
				}
			}
			IProcessSchemaFlowElementsContainer container = element.Container;
			if (element is ProcessSchemaLaneSet laneSet) {
				LaneSets.Remove(laneSet);
			} else if (element is ProcessSchemaLane lane) {
				((ProcessSchemaLaneSet)GetBaseElementByUId(lane.ContainerUId)).Lanes.Remove(lane);
			} else if (element is ProcessSchemaParameter parameter) {
				if (!Parameters.Remove(parameter) && !ExecutionContexts.Remove(parameter)) {
					var owner = FindBaseElementByUId(parameter.ContainerUId) as IParametrizedProcessSchemaElement;
					owner?.Parameters.Remove(parameter);
				}
			} else if (element is ProcessSchemaArtifact artifact) {
				container.Artifacts.Remove(artifact);
			} else {
				container.FlowElements.Remove((ProcessSchemaFlowElement)element);
			}
			removedElementUIds.Add(uid);
			for (int i = changedElements.Count - 1; i >= 0; i--) {
				if (changedElements[i].Key == uid) {
					changedElements.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Removes the mappings (<see cref="BaseProcessSchema.Mappings"/>) whose target is one of
		/// <paramref name="parameters"/>.
		/// </summary>
		public void RemoveParametersMappingInfo(ProcessSchemaParameterCollection parameters) {
			foreach (ProcessSchemaParameter parameter in parameters) {
				ProcessSchemaMapping mapping;
				while ((mapping = Mappings.FindByTargetUId(parameter.UId)) != null) {
					Mappings.Remove(mapping);
				}
			}
		}

		/// <summary>
		/// Returns the sequence flows that end in the element with the given identifier.
		/// </summary>
		public IEnumerable<ProcessSchemaSequenceFlow> GetSourceFlowNodes(Guid flowNodeUId) {
			return GetFlowElements().OfType<ProcessSchemaSequenceFlow>()
				.Where(flow => flow.TargetRefUId == flowNodeUId).ToList();
		}

		/// <summary>
		/// Returns the nodes that the sequence flows leaving the given element lead to.
		/// </summary>
		public IEnumerable<ProcessSchemaFlowNode> GetTargetFlowNodes(Guid flowNodeUId) {
			var result = new List<ProcessSchemaFlowNode>();
			foreach (ProcessSchemaSequenceFlow flow in GetFlowElements().OfType<ProcessSchemaSequenceFlow>()) {
				if (flow.SourceRefUId == flowNodeUId && flow.TargetRef != null) {
					result.Add(flow.TargetRef);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the names of the script methods of the process.
		/// </summary>
		public List<string> GetMethodNames() {
			var result = new List<string>();
			foreach (SchemaMethod method in Methods) {
				result.Add(method.Name);
			}
			foreach (ProcessSchemaScriptTask scriptTask in GetFlowElements().OfType<ProcessSchemaScriptTask>()) {
				result.Add(scriptTask.Name);
			}
			return result;
		}

		/// <summary>
		/// Brings the values of the process parameters and of the element parameters to the
		/// current format before the schema is saved.
		/// </summary>
		public void ActualizeFormatData() {
			foreach (ProcessSchemaParameter parameter in Parameters) {
				parameter.SourceValue?.ActualizeFormatData();
			}
			foreach (IParametrizedProcessSchemaElement element in GetParametrizedElements()) {
				if (element.Parameters == null) {
					continue;
				}
				foreach (ProcessSchemaParameter parameter in element.Parameters) {
					parameter.SourceValue?.ActualizeFormatData();
				}
			}
		}

		/// <summary>
		/// Brings the parameter values to the current format (<see cref="ActualizeFormatData()"/>) and, when
		/// <paramref name="convertLocalizableStringToParameter"/> is set, moves each localizable string of the schema
		/// into a parameter of the localizable string type.
		/// </summary>
		public void ActualizeFormatData(bool convertLocalizableStringToParameter) {
			ActualizeFormatData();
			if (!convertLocalizableStringToParameter) {
				return;
			}
			foreach (SchemaLocalizableString localizableString in LocalizableStrings.ToList()) {
				Parameters.Add(new ProcessSchemaParameter(localizableString));
				LocalizableStrings.Remove(localizableString);
			}
		}

		/// <summary>
		/// Creates an instance of the compiled class of the process from the workspace assembly.
		/// </summary>
		public virtual Process CreateProcess(UserConnection userConnection) {
			System.Reflection.Assembly assembly = userConnection.Workspace.WorkspaceAssembly;
			string typeName = ProcessSchemaManager.Namespace + "." + Name;
			Type processType = assembly == null ? null : assembly.GetType(typeName, false);
			if (processType == null) {
				throw new ItemNotFoundException(typeName);
			}
			var process = (Process)Activator.CreateInstance(processType, userConnection);
			process.BaseProcessSchema = this;
			return process;
		}

		/// <summary>
		/// Collects the process parameters from the parameters of the flow elements.
		/// </summary>
		public override void SynchronizeParameters() {
			foreach (ProcessSchemaFlowElement element in GetFlowElements()) {
				element.SynchronizeParameters();
			}
		}

		public override void InitializePrimaryInfo() {
			InitializeProperties();
			InitializeParameters();
			InitializeBaseElements();
			base.InitializePrimaryInfo();
		}

		public override void GetMetaItems(ICollection<IMetaItem> metaItems) {
			base.GetMetaItems(metaItems);
			ExecutionContexts.GetMetaItems(metaItems);
			LaneSets.GetMetaItems(metaItems);
			FlowElements.GetMetaItems(metaItems);
			Artifacts.GetMetaItems(metaItems);
		}

		public override void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName = null) {
			base.InitializeLocalizableValues(resourceManagerName, resourceGroupName);
			foreach (ProcessSchemaBaseElement element in GetBaseElements()) {
				if (element is ProcessSchemaParameter) {
					continue;
				}
				element.InitializeLocalizableValues(Storage, resourceManagerName,
					StringUtilities.ConcatIfNotEmpty(new[] { resourceGroupName, "BaseElements", element.Name }, "."));
			}
		}

		public override void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			foreach (ProcessSchemaBaseElement element in GetBaseElements()) {
				if (!(element is ProcessSchemaParameter)) {
					element.GetLocalizableValues(values, includeInherited);
				}
			}
		}

		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			foreach (ProcessSchemaBaseElement element in GetBaseElements()) {
				if (!(element is ProcessSchemaParameter)) {
					element.LoadLocalizableValues();
				}
			}
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(EnabledMetaIndex, Enabled, true);
			writer.WriteValue(TagMetaIndex, Tag, string.Empty);
			writer.WriteValue(IsInterpretableMetaIndex, IsInterpretable, false);
			writer.WriteValue(UseForceCompileMetaIndex, UseForceCompile, false);
			writer.WriteValue(CreatedInVersionMetaIndex, CreatedInSchemaVersion, string.Empty);
			writer.WriteValue(IsCreatedInSvgMetaIndex, IsCreatedInSvg, false);
			writer.WriteValue(UserDefinedCodeMetaIndex, UserDefinedCode, string.Empty);
			writer.WriteValue(MethodsBodyMetaIndex, MethodsBody, string.Empty);
			writer.WriteValue(CompiledMethodsBodyMetaIndex, CompiledMethodsBody, string.Empty);
			if (ExecutionContexts.Count > 0) {
				writer.WriteStartCollection(ExecutionContextsMetaIndex);
				ExecutionContexts.WriteMetaData(writer);
				writer.WriteFinishCollection();
			}
			if (LaneSets.Count > 0) {
				writer.WriteStartCollection(LaneSetsMetaIndex);
				LaneSets.WriteMetaData(writer);
				writer.WriteFinishCollection();
			}
			if (FlowElements.Count > 0) {
				writer.WriteStartCollection(FlowElementsMetaIndex);
				FlowElements.WriteMetaData(writer);
				writer.WriteFinishCollection();
			}
			if (Artifacts.Count > 0) {
				writer.WriteStartCollection(ArtifactsMetaIndex);
				Artifacts.WriteMetaData(writer);
				writer.WriteFinishCollection();
			}
		}

		public override object Clone() {
			return new ProcessSchema(this);
		}

		/// <summary>
		/// Takes the parent schema of the process.
		/// </summary>
		public bool AssignParentSchema(ProcessSchema parentSchema) {
			ParentSchema = parentSchema;
			return true;
		}

		#endregion

	}

	#endregion

}
