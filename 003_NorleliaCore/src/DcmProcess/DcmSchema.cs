/*
 * Models a case schema whose stages hold elements that each wrap a process flow element, along
 * with transitions, stage connections and generated change-stage tasks. DcmSchema reads and writes
 * these parts through DataReader and DataWriter under shared property names. It lazily builds
 * fixed elements that GetBaseSchemaElements hands out with the stages: a start signal on entity
 * insert, a catch signal on stage column updates, a stage-transition task, a default stage and a
 * terminate event. Those fixed elements capture EntitySchemaUId, Filters and StageColumnUId on
 * first access. DcmSchemaBaseElements also matches case elements by their wrapped elements, and
 * DcmSchemaElement passes parameters, localization and flow building to its wrapped element.
 */
namespace Norlelia.Core.DcmProcess
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;

	/// <summary>
	/// Представляет схему кейса.
	/// </summary>
	[MetaType("62044685-EFAA-417D-845E-A4EE1D72EB7F")]
	[DesignModeProperty(Name = "Name", IsRequired = true)]
	[DesignModeProperty(Name = "Caption", OverrideResources = true,
		ForeignPackageEditMode = ForeignPackageEditMode.Edit, IsRequired = true)]
	[DesignModeProperty(Name = "IsLogging", UsageType = DesignModeUsageType.General, MetaPropertyName = "IJ3")]
	[DesignModeProperty(Name = "SerializeToDB", UsageType = DesignModeUsageType.General, MetaPropertyName = "IJ1")]
	[DesignModeProperty(Name = "SerializeToMemory", UsageType = DesignModeUsageType.General, MetaPropertyName = "IJ4")]
	[DesignModeProperty(Name = "MaxLoopCount", UsageType = DesignModeUsageType.Advanced, MetaPropertyName = "IJ2",
		DefValue = 0)]
	[DesignModeProperty(Name = "Stages", MetaPropertyName = "Stages", UsageType = DesignModeUsageType.General)]
	[DesignModeProperty(Name = "Transitions", MetaPropertyName = "Transitions", UsageType = DesignModeUsageType.General,
		MixedCollectionItemTypesProvider = typeof(DcmSchemaTransitionsTypesProvider))]
	[DesignModeProperty(Name = "StageConnections", MetaPropertyName = "StageConnections",
		UsageType = DesignModeUsageType.General)]
	[DesignModeProperty(Name = "StageColumnUId", UsageType = DesignModeUsageType.Advanced,
		MetaPropertyName = "StageColumnUId")]
	[DesignModeProperty(Name = "Filters", MetaPropertyName = "Filters", UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = "IsActiveVersion", MetaPropertyName = "IJ7", UsageType = DesignModeUsageType.General, 
		IsRequired = true)]
	[DesignModeProperty(Name = "IsDelivered", MetaPropertyName = "IJ8", UsageType = DesignModeUsageType.General)]
	[DesignModeProperty(Name = "SystemElements", MetaPropertyName = "SystemElements",
		UsageType = DesignModeUsageType.None)]
	public class DcmSchema : BaseProcessSchema, ISchemaManagerSchema<DcmSchema>
	{
		#region Constants: Private

		// ApplyMetaDataValue and WriteMetaData both use these names as keys, so renaming one on a
		// single side breaks reading of stored schemas.
		private const string StagesPropertyName = "Stages";
		private const string TransitionsPropertyName = "Transitions";
		private const string StageConnectionsPropertyName = "StageConnections";
		private const string FiltersPropertyName = "Filters";
		private const string SystemElementsPropertyName = "SystemElements";

		#endregion

		#region Constants: Internal

		internal const string EnabledPropertyName = "Enabled";
		internal const string StageColumnUIdPropertyName = "StageColumnUId";

		#endregion

		#region Fields: Private

		// Built on the first use of DependencyFactory and kept for the life of the schema.
		private IProcessSchemaDependencyFactory _dependencyFactory;
		// Each fixed element is built once and reused, so later changes to the schema's properties
		// don't reach an element that is already built.
		private ProcessSchemaStartSignalEvent _startSignal;
		private ProcessSchemaIntermediateCatchSignalEvent _intermediateCatchSignal;
		private DcmSchemaStageTransitionUserTask _dcmStageTransitionUserTask;
		private DcmSchemaStage _defaultStage;
		private ProcessSchemaTerminateEvent _terminateEvent;
		// Kept apart from _parentSchema; the ParentSchemaUId getter replaces an empty value with
		// the manager's default schema UId.
		private Guid _parentSchemaUId;
		// Tells an unresolved parent apart from one resolved to null, so a null result is not
		// looked up again.
		private bool _isParentSchemaInitialized;
		private DcmSchema _parentSchema;
		// Each collection is created on first access with this schema as its parent.
		private BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaStage> _stages;
		private DcmSchemaStageConnections _stageConnections;
		private BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaElementTransition> _transitions;
		private BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaChangeStageUserTask> _systemElements;

		#endregion

		#region Constructors: Private

		// Clone uses this copy constructor: stages and stage connections are cloned, while
		// StageColumnUId, Filters and Enabled are copied as values.
		private DcmSchema(DcmSchema source) : base(source) {
			foreach (DcmSchemaStage sourceStage in source.Stages) {
				var clonedStage = (DcmSchemaStage)sourceStage.Clone();
				// Setting the parent here ties each cloned stage to the new schema, whatever
				// parent the clone carried.
				clonedStage.ParentMetaSchema = this;
				Stages.Add(clonedStage);
			}
			// This assigns the field directly, so the lazy getter doesn't create an empty
			// collection first.
			_stageConnections = (DcmSchemaStageConnections)source.StageConnections.Clone();
			StageColumnUId = source.StageColumnUId;
			Filters = source.Filters;
			Enabled = source.Enabled;
		}

		#endregion

		#region Constructors: Public

		// Empty Filters and a true Enabled are the same values that WriteMetaData passes as the
		// defaults of these properties.
		public DcmSchema(ISchemaManager schemaManager) : base(schemaManager) {
			Filters = string.Empty;
			Enabled = true;
		}

		#endregion

		#region Properties: Internal

		internal override IProcessSchemaDependencyFactory DependencyFactory {
			get { return _dependencyFactory ?? (_dependencyFactory = new DcmSchemaDependencyFactory(this)); }
		}

		// A new DcmSchemaBaseElements is built on each access rather than cached.
		internal override IBaseProcessSchemaElements BaseElements {
			get { return new DcmSchemaBaseElements(this); }
		}

		// Built on first access from the current EntitySchemaUId and Filters.
		internal ProcessSchemaStartSignalEvent StartSignal {
			get { return _startSignal ?? (_startSignal = GetStartSignalEvent()); }
		}

		internal ProcessSchemaIntermediateCatchSignalEvent IntermediateCatchSignal {
			get { return _intermediateCatchSignal ?? (_intermediateCatchSignal = GetIntermediateCatchSignalEvent()); }
		}

		internal DcmSchemaStageTransitionUserTask DcmStageTransitionUserTask {
			get {
				return _dcmStageTransitionUserTask ?? (_dcmStageTransitionUserTask = GetDcmStageTransitionUserTask());
			}
		}

		internal DcmSchemaStage DefaultStage {
			get { return _defaultStage ?? (_defaultStage = GetDefaultStage()); }
		}

		internal ProcessSchemaTerminateEvent TerminateEvent {
			get { return _terminateEvent ?? (_terminateEvent = GetProcessTerminateEvent()); }
		}

		#endregion

		#region Properties: Public

		// Fixed at true; the setter can't change it.
		public override bool SerializeToDB {
			get { return true; }
		}

		// Only true is accepted: assigning false throws NotSupportedException, and assigning true
		// does nothing.
		public override bool IsInterpretable {
			get { return true; }
			set {
				if (!value) {
					throw new NotSupportedException();
				}
			}
		}

		public override Guid ParentSchemaUId {
			get {
				// An empty stored UId is replaced by the manager's default schema UId, and that
				// value is kept, so later reads don't ask the manager again.
				if (Norlelia.Common.GuidUtilities.IsEmpty(_parentSchemaUId)) {
					_parentSchemaUId = SchemaManager.GetDefSchemaUId();
				}
				return _parentSchemaUId;
			}
			set {
				_parentSchemaUId = value;
				// Clearing the cached parent makes ParentSchema resolve the new UId on its next
				// read.
				_parentSchema = null;
				_isParentSchemaInitialized = false;
			}
		}

		[MetaTypeProperty("{DB51B63E-0308-4786-92CA-7703D5FC2102}", IsExtraProperty = true)]
		public override Guid EntitySchemaUId { get; set; }

		[MetaTypeProperty("{A3718FA1-E03F-4125-B05D-B4A14C275C5E}", IsExtraProperty = true, IsUserProperty = true)]
		public bool Enabled { get; set; }

		[MetaTypeProperty("{BD94454F-AE86-4979-BD96-A33195C472D1}", IsExtraProperty = true)]
		public Guid StageColumnUId { get; set; }

		public DcmSchema ParentSchema {
			get {
				// Once resolved, the cached result is returned, even when it is null.
				if (_isParentSchemaInitialized) {
					return _parentSchema;
				}
				var schemaManager = ((DcmSchemaManager)SchemaManager);
				// The default UId maps to the manager's DefSchema instance, and any other UId is
				// loaded from metadata. For example, with no parent set, ParentSchemaUId yields
				// the default UId and DefSchema is returned.
				_parentSchema = Norlelia.Common.GuidUtilities.IsEmpty(ParentSchemaUId)
					|| ParentSchemaUId == schemaManager.GetDefSchemaUId()
						? schemaManager.DefSchema
						: schemaManager.GetInstanceFromMetaData(ParentSchemaUId);
				_isParentSchemaInitialized = true;
				return _parentSchema;
			}
			set {
				// A null value stores the default schema UId but caches null, so ParentSchema
				// returns null until ParentSchemaUId is assigned, which clears the cache.
				_parentSchemaUId = value == null ? SchemaManager.GetDefSchemaUId() : value.UId;
				_parentSchema = value;
				_isParentSchemaInitialized = true;
			}
		}

		// Each lazily created collection takes this schema as its ParentMetaSchema, so the items
		// added belong to it.
		public BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaStage> Stages {
			get {
				return _stages ??
					(_stages = new BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaStage> { ParentMetaSchema = this });
			}
		}

		public DcmSchemaStageConnections StageConnections {
			get {
				return _stageConnections ??
					(_stageConnections = new DcmSchemaStageConnections() { ParentMetaSchema = this });
			}
		}

		public BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaElementTransition> Transitions {
			get {
				return _transitions ??
					(_transitions = new BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaElementTransition>() {
						ParentMetaSchema = this
					});
			}
		}

		public BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaChangeStageUserTask> SystemElements {
			get {
				return _systemElements ??
					(_systemElements = new BaseProcessSchemaFactoryMetaItemCollection<DcmSchemaChangeStageUserTask>() {
						ParentMetaSchema = this
					});
			}
		}

		[MetaTypeProperty("{A46AE32B-1799-4A0E-9189-FF0B985AB7D5}", DefValue = "")]
		public string Filters { get; set; }

		#endregion

		#region Methods: Private

		// The start signal waits for an insert of an entity of EntitySchemaUId. Filtering is on
		// only when Filters has text, so an empty Filters gives HasEntityFilters false.
		private ProcessSchemaStartSignalEvent GetStartSignalEvent() {
			return new ProcessSchemaStartSignalEvent {
				UId = new Guid("{1CBEA23E-D9D3-421B-AB49-D992D8516977}"),
				Name = "DcmSchemaStartSignal",
				ParentMetaSchema = this,
				EntitySchemaUId = EntitySchemaUId,
				EntityFilters = Filters,
				HasEntityFilters = Norlelia.Common.StringUtilities.IsNotNullOrEmpty(Filters),
				WaitingEntitySignal = true,
				EntitySignal = EntityChangeType.Inserted
			};
		}

		// The signal waits for updates of the entity, but only those that change the stage column,
		// which is listed in its string form.
		private ProcessSchemaIntermediateCatchSignalEvent GetIntermediateCatchSignalEvent() {
			return new ProcessSchemaIntermediateCatchSignalEvent {
				UId = new Guid("{E29B648C-1DB0-4D38-9566-833F9E68DF98}"),
				Name = "DcmSchemaIntermediateCatchSignal",
				ParentMetaSchema = this,
				EntitySchemaUId = EntitySchemaUId,
				EntitySignal = EntityChangeType.Updated,
				WaitingEntitySignal = true,
				WaitingRandomSignal = false,
				HasEntityColumnChange = true,
				EntityChangedColumns = { StageColumnUId.ToString() }
			};

		}

		// EntitySchemaUId and StageColumnUId are copied from the schema at the moment of creation.
		private DcmSchemaStageTransitionUserTask GetDcmStageTransitionUserTask() {
			return new DcmSchemaStageTransitionUserTask {
				UId = new Guid("{E7A10E48-E93D-4354-8ABD-8927AA91DFC6}"),
				Name = "DcmStageTransitionUserTask1",
				ParentMetaSchema = this,
				EntitySchemaUId = EntitySchemaUId,
				StageColumnUId = StageColumnUId
			};
		}

		// The default stage uses one fixed value for UId, Id and RealUId, has no stage record and
		// is flagged IsDefault.
		private DcmSchemaStage GetDefaultStage() {
			return new DcmSchemaStage {
				UId = new Guid("594c33b3-9134-43c0-b8a1-621dac71efc0"),
				Name = "DefaultStage",
				Id = new Guid("594c33b3-9134-43c0-b8a1-621dac71efc0"),
				RealUId = new Guid("594c33b3-9134-43c0-b8a1-621dac71efc0"),
				StageRecordId = Guid.Empty,
				IsDefault = true
			};
		}

		// Only identity and parent are set on the terminate event.
		private ProcessSchemaTerminateEvent GetProcessTerminateEvent() {
			return new ProcessSchemaTerminateEvent {
				UId = new Guid("{397DD728-BC13-44E6-8B64-614DC8C13CED}"),
				Name = "DcmSchemaTerminateEvent",
				ParentMetaSchema = this
			};
		}

		// Returns null for an empty collection; otherwise it returns the last stage in collection
		// order, which GetIsFinalStage treats as the final one.
		private DcmSchemaStage FindLastStage() {
			if (Norlelia.Common.CollectionUtilities.IsNullOrEmpty(Stages)) {
				return null;
			}
			return Stages.Last();
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			// A schema read from metadata keeps its stored identity; the fixed UId, name and
			// caption apply only to a schema built in code.
			if (IsSerializedFromMetaData) {
				return;
			}
			UId = new Guid("51B280EB-D8A3-4932-81B9-EF61A0877AAB");
			Name = "DcmSchema";
			Caption = new LocalizableString("Norlelia.Core", "DcmSchema.Caption");
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			// Collection and object entries are nested, so ReadInto and ReadOut bracket each
			// nested read and return the reader to the schema level. Scalar entries are read in
			// place, and names not listed go to the base class.
			switch (reader.CurrentName) {
				case StagesPropertyName :
					reader.ReadInto();
					Stages.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case TransitionsPropertyName :
					reader.ReadInto();
					Transitions.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case StageConnectionsPropertyName :
					reader.ReadInto();
					StageConnections.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case EnabledPropertyName :
					Enabled = reader.GetBoolValue();
					break;
				case StageColumnUIdPropertyName :
					StageColumnUId = reader.GetGuidValue();
					break;
				case FiltersPropertyName:
					Filters = reader.GetStringValue();
					break;
				case SystemElementsPropertyName :
					reader.ReadInto();
					SystemElements.ReadMetaData(reader);
					reader.ReadOut();
					break;
				default :
					base.ApplyMetaDataValue(reader);
					break;
			}
		}

		#endregion

		#region Methods: Internal

		// The case schema has a single start signal, the cached StartSignal.
		internal override IEnumerable<IProcessSchemaSignalEvent> GetStartSignalsMetaInfo() {
			return new List<IProcessSchemaSignalEvent> {
				StartSignal
			};
		}

		// Whether the schema may start depends on Enabled alone.
		internal override bool GetIsEnabled() {
			return Enabled;
		}

		// This is a lazy iterator, so nothing is read until it is enumerated, and the fixed
		// elements are built then if not yet cached. Order: base elements; each stage followed by
		// its elements and every element's parameters; schema parameters; mappings; the five fixed
		// elements; then the system elements.
		internal override IEnumerable<BaseProcessSchemaElement> GetBaseSchemaElements() {
			IEnumerable<BaseProcessSchemaElement> baseSchemaElements = base.GetBaseSchemaElements();
			foreach (BaseProcessSchemaElement element in baseSchemaElements) {
				yield return element;
			}
			foreach (DcmSchemaStage stage in Stages) {
				yield return stage;
				foreach (DcmSchemaElement element in stage.Elements) {
					yield return element;
					// ForceGetParameters returns an empty collection for elements without
					// parameter info, so this inner loop yields nothing for them.
					ProcessSchemaParameterCollection elementParameters = element.ForceGetParameters();
					foreach (ProcessSchemaParameter parameter in elementParameters) {
						yield return parameter;
					}
				}
			}
			foreach (ProcessSchemaParameter parameter in Parameters) {
				yield return parameter;
			}
			foreach (ProcessSchemaMapping mapping in Mappings) {
				yield return mapping;
			}
			yield return StartSignal;
			yield return TerminateEvent;
			yield return IntermediateCatchSignal;
			yield return DefaultStage;
			yield return DcmStageTransitionUserTask;
			foreach (ProcessSchemaFlowElement flowElement in SystemElements) {
				yield return flowElement;
			}
		}

		// A stage counts as final when it is the last stage, is the parent of the last stage, or
		// shares the last stage's non-empty parent. For example, if the last stage L has parent P,
		// then stage P is final and any sibling with parent P is final. If P is empty, only L
		// itself matches, so two top-level stages aren't treated as siblings.
		internal bool GetIsFinalStage(DcmSchemaStage stage) {
			DcmSchemaStage lastStage = FindLastStage();
			// A null stage, or no stages at all, gives false.
			if (stage == null || lastStage == null) {
				return false;
			}
			Guid stageUId = stage.UId;
			Guid lastParentStageUId = lastStage.ParentStageUId;
			return lastStage.UId == stageUId || lastParentStageUId == stageUId
				|| Norlelia.Common.GuidUtilities.IsNotEmpty(lastParentStageUId)
					&& lastParentStageUId == stage.ParentStageUId;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Rebuilds the system elements: one change-stage user task for each next stage that the conditions of the
		/// stage elements name ("nextStageId" of each entry of the JSON array), named by
		/// <see cref="FlowSchemaGeneratorUtilities.GetDcmChangeStageUserTaskName"/>. A task that exists already keeps
		/// its identifier; the tasks of removed conditions are dropped.
		/// </summary>
		public void ReinitializeSystemElements() {
			// Existing tasks are indexed by name before the collection is cleared, so a task whose
			// name is generated again is reused with its UId and creation data.
			var existingTasks = new Dictionary<string, DcmSchemaChangeStageUserTask>();
			foreach (DcmSchemaChangeStageUserTask task in SystemElements) {
				existingTasks[task.Name] = task;
			}
			SystemElements.Clear();
			foreach (DcmSchemaStage stage in Stages) {
				foreach (DcmSchemaElement element in stage.Elements) {
					// Elements without conditions add no tasks.
					if (string.IsNullOrEmpty(element.Conditions)) {
						continue;
					}
					// Conditions must be a JSON array whose entries each carry GUID text under
					// nextStageId. A non-array, a missing key or a bad GUID throws, and because
					// the collection was cleared above, only the tasks added before that point
					// remain.
					foreach (Newtonsoft.Json.Linq.JToken condition in Newtonsoft.Json.Linq.JArray.Parse(element.Conditions)) {
						var nextStageId = new Guid(condition["nextStageId"].ToString());
						string name = FlowSchemaGeneratorUtilities.GetDcmChangeStageUserTaskName(element.UId, nextStageId);
						// Two conditions of one element that name the same next stage give the
						// same name, so only the first adds a task.
						if (SystemElements.FindByName(name) != null) {
							continue;
						}
						if (!existingTasks.TryGetValue(name, out DcmSchemaChangeStageUserTask task)) {
							task = new DcmSchemaChangeStageUserTask {
								UId = Guid.NewGuid(),
								Name = name,
								CreatedInSchemaUId = UId,
								ModifiedInSchemaUId = UId
							};
						}
						// These values are refreshed on reused tasks too, so they follow the
						// current stage column and entity schema.
						task.NextStageId = nextStageId;
						task.EntitySchemaUId = EntitySchemaUId;
						task.StageColumnUId = StageColumnUId;
						SystemElements.Add(task);
					}
				}
			}
		}

		// Each stage and parameter gets a key under its own name. For example, with group "Grp", a
		// stage named "Review" uses "Grp.Stages.Review" and a parameter "Amount" uses
		// "Grp.Parameters.Amount".
		public override void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName) {
			base.InitializeLocalizableValues(resourceManagerName, resourceGroupName);
			// A null or empty group gives an empty prefix, e.g.
			// "Grp" gives "Grp.Stages" and null gives "Stages".
			string stagesGroupName = Norlelia.Common.StringUtilities.ConcatIfNotEmpty(resourceGroupName,
				StagesPropertyName, ".");
			string parametersGroupName = Norlelia.Common.StringUtilities.ConcatIfNotEmpty(resourceGroupName,
				"Parameters", ".");
			Norlelia.Common.CollectionUtilities.ForEach(Stages, stage =>
				stage.InitializeLocalizableValues(Storage, resourceManagerName, stagesGroupName + "." + stage.Name));
			Norlelia.Common.CollectionUtilities.ForEach(Parameters, parameter =>
				parameter.InitializeLocalizableValues(Storage, resourceManagerName,
					parametersGroupName + "." + parameter.Name));
		}

		public override void InitializeLocalizableValues(string resourceManagerName) {
			// Passing null makes the keys start at "Stages" and "Parameters" with no group prefix.
			InitializeLocalizableValues(resourceManagerName, null);
		}
		
		public override void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			// Stages and schema parameters add their values after the base values.
			Norlelia.Common.CollectionUtilities.ForEach(Stages, item => item.GetLocalizableValues(values, includeInherited));
			Norlelia.Common.CollectionUtilities.ForEach(Parameters, item => item.GetLocalizableValues(values, includeInherited));
		}

		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			// Besides the base values, only the stages are loaded here.
			Norlelia.Common.CollectionUtilities.ForEach(Stages, stage => stage.LoadLocalizableValues());
		}
		
		// Writes the same property names that ApplyMetaDataValue reads. Stage connections are
		// written as a single object, and stages, transitions and system elements as collections.
		// Each scalar is passed with its default: true for Enabled, an empty GUID for
		// StageColumnUId and an empty string for Filters.
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteStartCollection(StagesPropertyName);
			Stages.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteStartCollection(TransitionsPropertyName);
			Transitions.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteStartObject(StageConnectionsPropertyName);
			StageConnections.WriteMetaData(writer);
			writer.WriteFinishObject();
			writer.WriteValue(EnabledPropertyName, Enabled, true);
			writer.WriteValue(StageColumnUIdPropertyName, StageColumnUId, Guid.Empty);
			writer.WriteValue(FiltersPropertyName, Filters, string.Empty);
			writer.WriteStartCollection(SystemElementsPropertyName);
			SystemElements.WriteMetaData(writer);
			writer.WriteFinishCollection();
		}

		/// <summary>
		/// Makes <paramref name="parentSchema"/> the parent of the schema.
		/// </summary>
		public bool AssignParentSchema(DcmSchema parentSchema) {
			// This goes through the ParentSchema setter, so null stores the default schema UId
			// with a null cached parent. The result is true in every case.
			ParentSchema = parentSchema;
			return true;
		}

		public override object Clone() {
			// The copy constructor decides which parts are cloned and which are copied.
			return new DcmSchema(this);
		}
		public override void GetMetaItems(ICollection<IMetaItem> metaItems) {
			// Stage and transition items are added after the base items.
			base.GetMetaItems(metaItems);
			Stages.GetMetaItems(metaItems);
			Transitions.GetMetaItems(metaItems);
		}
		public override void SynchronizeParameters() {
			// Each element of each stage is synchronized through the element it wraps.
			foreach (DcmSchemaStage stage in Stages) {
				foreach (DcmSchemaElement element in stage.Elements) {
					element.SynchronizeParameters();
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Element lookup for a case schema that also matches a DcmSchemaElement by the flow element it
	/// wraps, so a search by UId or name finds the wrapper when either identity fits.
	/// </summary>
	internal class DcmSchemaBaseElements : BaseProcessSchemaElements<DcmSchema>
	{
		#region Constructors: Public

		public DcmSchemaBaseElements(DcmSchema schema) : base(schema) {}

		#endregion

		#region Methods: Private

		#region Fields: Private

		/// <summary>
		/// Reads the private ProcessFlowElement property of DcmSchemaElement by reflection.
		/// Renaming that property leaves this null and breaks the lookups below.
		/// </summary>
		private static readonly System.Reflection.PropertyInfo _processFlowElementProperty =
			typeof(DcmSchemaElement).GetProperty("ProcessFlowElement",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

		#endregion

		private static bool CompareByFunction(BaseProcessSchemaElement element,
				Func<BaseProcessSchemaElement, bool> comparer) {
			// The element's own identity is tried first, and only on a miss is the wrapped flow
			// element compared. For example, a wrapper named "Stage1Task" wrapping an activity
			// named "Activity1" is found by either name.
			bool result = comparer(element);
			if (!result && element is DcmSchemaElement) {
				var flowElement = (BaseProcessSchemaElement)_processFlowElementProperty.GetValue(element);
				result = comparer(flowElement);
			}
			return result;
		}

		#endregion

		#region Methods: Public

		public override BaseProcessSchemaElement FindByUId(Guid uid) {
			// Find receives a predicate that tries the element and, for a case element, also the
			// element it wraps.
			return Find((element) => CompareByFunction(element, (item) => item.UId == uid));
		}

		public override BaseProcessSchemaElement FindByName(string name) {
			return Find((element) => CompareByFunction(element, (item) => item.Name == name));
		}

		#endregion
	}

	/// <summary>
	/// Представляет элемент схемы кейса.
	/// </summary>
	[MetaType("7B018E97-BB5D-45C4-A639-8C4C9D77D464")]
	public class DcmSchemaElement : BaseProcessSchemaElement, IProcessElementMetaInfo, IProcessParametersMetaInfo,
		IMetaItem
	{
		#region Constants: Private

		/// <summary>
		/// Reading matches these names in both Pascal and camel case, while writing uses only the
		/// Pascal forms.
		/// </summary>
		private const string ProcessFlowElementPropertyName = "ProcessFlowElement";
		private const string RequiredTypePropertyName = "RequiredType";
		private const string ConditionsPropertyName = "Conditions";

		#endregion

		#region Constructors: Private

		/// <summary>
		/// The wrapped flow element is cloned rather than shared, so the copy and the source each
		/// hold their own instance.
		/// </summary>
		private DcmSchemaElement(DcmSchemaElement source) : base(source) {
			RequiredType = source.RequiredType;
			Conditions = source.Conditions;
			BaseProcessSchemaElement toClone = source.ProcessFlowElement;
			if (toClone != null) {
				ProcessFlowElement = (BaseProcessSchemaElement)toClone.Clone();
			}
		}

		#endregion

		#region Constructors: Internal

		internal DcmSchemaElement(BaseProcessSchemaElement flowElement) {
			// Null is rejected here, so elements made through this constructor wrap a flow
			// element. The parameterless constructor leaves it unset until metadata supplies it.
			Norlelia.Common.ValidateUtilities.CheckArgumentNull(flowElement, "flowElement");
			ProcessFlowElement = flowElement;
		}

		#endregion

		#region Constructors: Public

		public DcmSchemaElement() {}

		#endregion

		#region Properties: Private

		/// <summary>
		/// This property is private, yet DcmSchemaBaseElements reads it by reflection, so its name
		/// must stay as it is.
		/// </summary>
		private BaseProcessSchemaElement ProcessFlowElement { get; set; }

		#endregion

		#region Properties: Public

		public RequiredType RequiredType { get; set; }

		/// <summary>
		/// Delegates to ForceGetParameters, so when the wrapped element has no parameter info, each
		/// read returns a new empty collection and items added to it are not kept.
		/// </summary>
		public ProcessSchemaParameterCollection Parameters {
			get { return ForceGetParameters(); }
		}

		public string Conditions { get; set; }

		#endregion

		#region Methods: Private

		private BaseProcessSchemaElement CreateProcessFlowElement(DataReader reader) {
			string typeName = reader.GetStringValue();
			// The current value is the full type name, which is instantiated from the assembly of
			// Type. It must derive from ProcessSchemaActivity or the cast throws, and an unknown
			// name makes CreateInstance return null, so the next line throws.
			var flowElement = (ProcessSchemaActivity)Type.Assembly.CreateInstance(typeName);
			// The parent is set before ReadMetaData runs on the new element.
			flowElement.ParentMetaSchema = ParentMetaSchema;
			return flowElement;
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			switch (reader.CurrentName) {
				case ProcessFlowElementPropertyName:
				case "processFlowElement" : 
					reader.ReadInto();
					ProcessFlowElement = CreateProcessFlowElement(reader);
					ProcessFlowElement.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case RequiredTypePropertyName:
				case "requiredType" : 
					RequiredType = reader.GetEnumValue<RequiredType>();
					break;
				case ConditionsPropertyName:
				case "conditions" : 
					Conditions = reader.GetStringValue();
					break;
				default :
					base.ApplyMetaDataValue(reader);
					break;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Only a wrapped element that implements IParametrizedProcessSchemaElement is
		/// synchronized; others are left as they are.
		/// </summary>
		internal void SynchronizeParameters() {
			var synchronizer = ProcessFlowElement as IParametrizedProcessSchemaElement;
			if (synchronizer != null) {
				synchronizer.SynchronizeParameters();
			}
		}

		/// <summary>
		/// The factory builds the runtime element from the wrapped element. Name and
		/// SchemaElementUId are then overwritten with the wrapper's, so the runtime element reports
		/// the case element rather than the activity.
		/// </summary>
		internal ProcessFlowElement CreateProcessElement(DcmProcessElementFactory factory) {
			ProcessFlowElement processElement = factory.CreateProcessElement(ProcessFlowElement);
			processElement.Name = Name;
			processElement.SchemaElementUId = UId;
			return processElement;
		}
		protected internal override void InitializeLocalizableValues(Norlelia.Common.IResourceStorage storage,
				string resourceManagerName, string resourceGroupName) {
			base.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName);
			// The wrapped element's keys sit under the element's group, so group "G" gives
			// "G.ProcessFlowElement". These localization methods expect a wrapped element to be
			// present.
			string flowElementName = Norlelia.Common.StringUtilities.ConcatIfNotEmpty(resourceGroupName,
				ProcessFlowElementPropertyName, ".");
			ProcessFlowElement.InitializeLocalizableValues(storage, resourceManagerName, flowElementName);
		}

		protected internal override void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			ProcessFlowElement.GetLocalizableValues(values, includeInherited);
		}

		protected internal override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			ProcessFlowElement.LoadLocalizableValues();
		}
		
		public override void WriteMetaData(Norlelia.Common.DataWriter writer) {
			base.WriteMetaData(writer);
			// RequiredType is written as its integer value with -1 as the default, and Conditions
			// with null as the default. The wrapped element is nested as an object only when it is
			// present.
			writer.WriteValue(RequiredTypePropertyName, (int)RequiredType, -1);
			writer.WriteValue(ConditionsPropertyName, Conditions, null);
			if (ProcessFlowElement != null) {
				writer.WriteStartObject(ProcessFlowElementPropertyName);
				ProcessFlowElement.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new DcmSchemaElement(this);
		}
		public override FlowElement CreateFlowElement(FlowSchema flowSchema) {
			// As in CreateProcessElement, the built flow element takes the wrapper's UId and Name
			// in place of the wrapped element's.
			FlowElement element = ProcessFlowElement.CreateFlowElement(flowSchema);
			element.UId = UId;
			element.Name = Name;
			return element;
		}
		/// <summary>
		/// These flow methods assume the wrapped element is a ProcessSchemaFlowNode; any other
		/// element type makes the cast throw.
		/// </summary>
		// The base returns default flows, as ProcessSchemaGenerator reads them; net48 has no covariant returns.
		public override IEnumerable<ProcessSchemaDefaultFlow> GetOutgoingsDefaultFlows() {
			return ((ProcessSchemaFlowNode)ProcessFlowElement).GetOutgoingsDefaultFlows();
		}
		public override IEnumerable<ProcessSchemaDefaultFlow> GetOutgoingsDefaultFlows(
				ProcessSchemaFlowNode flowNode) {
			return ((ProcessSchemaFlowNode)ProcessFlowElement).GetOutgoingsDefaultFlows(flowNode);
		}
		public override IEnumerable<ProcessSchemaConditionalFlow> GetOutgoingsConditionalFlows() {
			return ((ProcessSchemaFlowNode)ProcessFlowElement).GetOutgoingsConditionalFlows();
		}
		public override IEnumerable<ProcessSchemaConditionalFlow> GetOutgoingsConditionalFlows(
				ProcessSchemaFlowNode flowNode) {
			return ((ProcessSchemaFlowNode)ProcessFlowElement).GetOutgoingsConditionalFlows(flowNode);
		}
		public ProcessSchemaParameterCollection ForceGetParameters() {
			// Parameters come from the wrapped element when it implements
			// IProcessParametersMetaInfo. Otherwise, each call makes a new empty collection tied
			// to this element's schema.
			var metaInfo = ProcessFlowElement as IProcessParametersMetaInfo;
			return (metaInfo == null)
				? new ProcessSchemaParameterCollection { ParentMetaSchema = (MetaSchema)ParentMetaSchema }
				: metaInfo.ForceGetParameters();
		}

		#endregion
	}

	/// <summary>
	/// DcmSchema's Transitions attribute names this class as MixedCollectionItemTypesProvider; it
	/// lists the transition item types that collection may hold.
	/// </summary>
	public class DcmSchemaTransitionsTypesProvider
	{
		#region Methods: Public

		/// <summary>
		/// Adds the default and the after transition types; the workspace argument is not used.
		/// </summary>
		public static void GetMixedCollectionItemTypes(SysWorkspace workspace, ICollection<Type> itemTypes) {
			itemTypes.Add(typeof(DefaultDcmSchemaElementTransition));
			itemTypes.Add(typeof(AfterDcmSchemaElementTransition));
		}

		#endregion
	}
}
