/*
 * Models a connection between two process flow nodes. It stores each end as a UId and resolves the
 * node object lazily through ProcessSchema. Setting SourceRefUId or TargetRefUId also keeps the
 * nodes' Outgoings and Incomings lists in step. The flow is written to metadata under short keys
 * and to UI data under full property names, and it is read back through ApplyMetaDataValue and
 * ApplyUIDataValue. Because those setters look nodes up by UId, ProcessSchema must be set before a
 * non-empty UId is assigned; ProcessSchemaSequenceFlowCollection does this when an item is
 * inserted.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using Norlelia.Common;
	using Norlelia.Core;

	#region Class: ProcessSchemaSequenceFlow

	/// <summary>
	/// Представляет последовательность потоков выполнения в элементах процесса.
	/// </summary>
	[MetaTypeAttribute("{1954FE5C-69C6-4f08-A0C8-56D272542CED}")]
	[DesignModeClass(ResourceManager = "Norlelia.Core",
		DefNamePrefix = "SequenceFlow", DefCaptionPrefix = "")]
	[DesignModeGroup(Name = "Behaviour", Position = 3)]
	[DesignModeProperty(Name = "SourceRefUId", UsageType = DesignModeUsageType.NotVisible,
		MetaPropertyName = SourceRefUIdPropertyName)]
	[DesignModeProperty(Name = "TargetRefUId", UsageType = DesignModeUsageType.NotVisible,
		MetaPropertyName = TargetRefUIdPropertyName)]
	[DesignModeProperty(Name = "ConditionExpression", UsageType = DesignModeUsageType.None,
		MetaPropertyName = ConditionExpressionPropertyName)]
	[DesignModeProperty(Name = "FlowType", IsReadOnly = true, UsageType = DesignModeUsageType.None,
		MetaPropertyName = FlowTypePropertyName)]
	[DesignModeProperty(Name = "StrokeColor",
		MetaPropertyName = StrokeColorPropertyName, UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "VisualType", IsReadOnly = true, UsageType = DesignModeUsageType.None,
		MetaPropertyName = VisualTypePropertyName)]
	[DesignModeProperty(Name = "SourceSequenceFlowPointLocalPosition",
		UsageType = DesignModeUsageType.NotVisible,
		MetaPropertyName = SourceSequenceFlowPointLocalPositionPropertyName)]
	[DesignModeProperty(Name = "TargetSequenceFlowPointLocalPosition",
		UsageType = DesignModeUsageType.NotVisible,
		MetaPropertyName = TargetSequenceFlowPointLocalPositionPropertyName)]
	[DesignModeProperty(Name = "CurveCenterPosition", UsageType = DesignModeUsageType.None,
		MetaPropertyName = CurveCenterPositionPropertyName)]
	[DesignModeProperty(Name = "PolylinePointPositions",
		UsageType = DesignModeUsageType.NotVisible,
		MetaPropertyName = PolylinePointPositionsPropertyName)]
	public class ProcessSchemaSequenceFlow : ProcessSchemaFlowElement
	{
		#region Constants: Private

		// These short keys are shared by WriteMetaData and ApplyMetaDataValue, so renaming one
		// breaks the reading of metadata already stored under the old key; UI data uses full
		// property names instead.
		private const string SourceRefUIdPropertyName = "CI1";
		private const string TargetRefUIdPropertyName = "CI2";
		private const string ConditionExpressionPropertyName = "CI3";
		private const string FlowTypePropertyName = "CI4";
		private const string StrokeColorPropertyName = "CI5";
		private const string VisualTypePropertyName = "CI6";
		private const string SourceSequenceFlowPointLocalPositionPropertyName = "CI7";
		private const string TargetSequenceFlowPointLocalPositionPropertyName = "CI8";
		private const string CurveCenterPositionPropertyName = "CI9";
		private const string PolylinePointPositionsPropertyName = "CI10";

		#endregion

		#region Fields: Private

		// The cached node is valid only while this flag is true; the UId setter clears the flag so
		// the next SourceRef read looks the node up again.
		private bool _isSourceRefInitialized;
		private ProcessSchemaFlowNode _sourceRef;
		private Guid _sourceRefUId;

		private bool _isTargetRefInitialized;
		private ProcessSchemaFlowNode _targetRef;
		private Guid _targetRefUId;
		private Collection<Point> _polylinePointPositions;
		// The same ARGB value is passed as the default in WriteMetaData and WriteUIData, so a
		// change here must be made in all three places.
		private Color _strokeColor = Color.FromArgb(0xFF, 147, 149, 152);

		#endregion

		#region Constructors: Public

		public ProcessSchemaSequenceFlow() {
			Initialize();
		}

        /// <param name="processSchema">Схема процесса.</param>
        /// <param name="flowType">Тип потока.</param>
        public ProcessSchemaSequenceFlow(ProcessSchema processSchema, ProcessSchemaEditSequenceFlowType flowType)
			: base(processSchema) {
			// FlowType is assigned before Initialize, which sets only BpmnElementName and
			// IsSequenceFlow and so leaves it unchanged.
			FlowType = flowType;
			Initialize();
		}

		public ProcessSchemaSequenceFlow(ProcessSchemaSequenceFlow source)
			: base(source) {
			// The UId fields are assigned directly rather than through the setters, so the copy is
			// not added to any node's Outgoings or Incomings, and its SourceRef and TargetRef are
			// resolved lazily later.
			_sourceRefUId = source.SourceRefUId;
			_targetRefUId = source.TargetRefUId;
			ConditionExpression = source.ConditionExpression;
			FlowType = source.FlowType;
			StrokeColor = source.StrokeColor;
			VisualType = source.VisualType;
			SourceSequenceFlowPointLocalPosition = source.SourceSequenceFlowPointLocalPosition;
			TargetSequenceFlowPointLocalPosition = source.TargetSequenceFlowPointLocalPosition;
			CurveCenterPosition = source.CurveCenterPosition;
			// Copies the points into a new list so edits to the copy's polyline don't change the
			// source; reading source.PolylinePointPositions creates an empty collection on the
			// source if it had none.
			_polylinePointPositions = new Collection<Point>(
				new System.Collections.Generic.List<Point>(source.PolylinePointPositions));
			Initialize();
		}

		#endregion

		#region Properties: Public

		[Core.MetaTypeProperty("{9F005712-485D-4ce2-92DC-34F656062C63}")]
		public string ConditionExpression
		{
			get; set;
		}

		// Resolves the node on first read and caches it, even when the result is null. For
		// example, a flow with SourceRefUId equal to Guid.Empty returns null without calling
		// ProcessSchema.
		public ProcessSchemaFlowNode SourceRef {
			get {
				if (!_isSourceRefInitialized) {
					_sourceRef = (SourceRefUId == Guid.Empty)
						? null
						: (ProcessSchemaFlowNode)ProcessSchema.GetBaseElementByUId(SourceRefUId);
					_isSourceRefInitialized = true;
				}
				return _sourceRef;
			}
			set {
				// Compares by reference. Unlike the SourceRefUId setter, this setter updates only
				// the field and the UId, and leaves the nodes' Outgoings lists untouched.
				if (_sourceRef == value) {
					return;
				}
				_sourceRef = value;
				_sourceRefUId = (_sourceRef == null)
					? Guid.Empty
					: _sourceRef.UId;
				_isSourceRefInitialized = true;
			}
		}


		[Core.MetaTypeProperty("{5B066ADD-6D07-4909-ABDE-7E2C24E1AB35}")]
		public Guid SourceRefUId {
			get {
				return _sourceRefUId;
			}
			set {
				// Assigning the current value does nothing, which keeps this flow from being added
				// twice to the same node's Outgoings.
				if (Equals(_sourceRefUId, value)) {
					return;
				}
				// Detaches this flow from the previous source node before switching. This relies
				// on ProcessSchema being set and on the old UId still resolving to a flow node.
				if (!_sourceRefUId.Equals(Guid.Empty)) {
					((ProcessSchemaFlowNode)ProcessSchema.GetBaseElementByUId(SourceRefUId)).Outgoings.Remove(this);
				}
				_sourceRefUId = value;
				// Drops the cached node, so the SourceRef getter resolves the new UId on its next
				// read.
				_isSourceRefInitialized = false;
				_sourceRef = null;
				// Guid.Empty means the flow has no source, so there is no node to attach it to.
				if (_sourceRefUId.Equals(Guid.Empty)) {
					return;
				}
				((ProcessSchemaFlowNode)ProcessSchema.GetBaseElementByUId(_sourceRefUId)).Outgoings.Add(this);
			}
		}

		// Works like SourceRef: the node is resolved lazily, and the setter doesn't change the
		// node's Incomings.
		public ProcessSchemaFlowNode TargetRef {
			get {
				if (!_isTargetRefInitialized) {
					_targetRef = (TargetRefUId == Guid.Empty)
						? null
						: (ProcessSchemaFlowNode)ProcessSchema.GetBaseElementByUId(TargetRefUId);
					_isTargetRefInitialized = true;
				}
				return _targetRef;
			}
			set {
				if (_targetRef == value) {
					return;
				}
				_targetRef = value;
				_targetRefUId = (_targetRef == null)
					? Guid.Empty
					: _targetRef.UId;
				_isTargetRefInitialized = true;
			}
		}


		[Core.MetaTypeProperty("{05989D9B-1751-465f-A6FD-7E91EC3AB5D4}")]
		public Guid TargetRefUId {
			get {
				return _targetRefUId;
			}
			set {
				// Mirrors the SourceRefUId setter, working on the target node's Incomings: the
				// flow is removed from the old node, the cache is reset, and the flow is added to
				// the new node unless the new UId is Guid.Empty.
				if (Equals(_targetRefUId, value)) {
					return;
				}
				if (!_targetRefUId.Equals(Guid.Empty)) {
					((ProcessSchemaFlowNode)ProcessSchema.GetBaseElementByUId(_targetRefUId)).Incomings.Remove(this);
				}
				_targetRefUId = value;
				_isTargetRefInitialized = false;
				_targetRef = null;
				if (_targetRefUId.Equals(Guid.Empty)) {
					return;
				}
				((ProcessSchemaFlowNode)ProcessSchema.GetBaseElementByUId(_targetRefUId)).Incomings.Add(this);
			}
		}

		[Core.MetaTypeProperty("{2F4EC433-ED9E-40d2-A410-1C7E42A75EFA}")]
		public ProcessSchemaEditSequenceFlowType FlowType {
			get; set;
		}

		/// <summary>
		/// Цвет ребра.
		/// </summary>
		[Core.MetaTypeProperty("{B71B96BF-4F2B-41c9-99F6-A058D089FBCE}")]
		public Color StrokeColor {
			get {
				return _strokeColor;
			}
			set {
				_strokeColor = value;
			}
		}

		/// <summary>
		/// Определяет тип отображения связующей линии.
		/// </summary>
		[Core.MetaTypeProperty("{523BCBC3-415D-4a2b-A3CE-C910E15806D2}")]
		public ProcessSchemaSequenceFlowVisualType VisualType {
			get; set;
		}

		/// <summary>
		/// Расположение точки начала линии в редакторе процесса.
		/// </summary>
		[Core.MetaTypeProperty("{AB5D48A5-035A-4c27-8323-D0F6D9C53FD9}")]
		public Point SourceSequenceFlowPointLocalPosition {
			get; set;
		}

		/// <summary>
		/// Расположение точки конца линии в редакторе процесса.
		/// </summary>
		[Core.MetaTypeProperty("{082C042D-CCA6-4296-A449-688D3C85B5C8}")]
		public Point TargetSequenceFlowPointLocalPosition {
			get; set;
		}

		/// <summary>
		/// Центр кривой безье.
		/// </summary>
		[Core.MetaTypeProperty("{9E76D2AB-47BA-48a7-A592-2CA230B3E956}")]
		public Point CurveCenterPosition {
			get; set;
		}

		/// <summary>
		/// Промежуточные точки ломанной.
		/// </summary>
		[Core.MetaTypeProperty("{ECB895BA-0CF1-4906-BCD1-FA206EC221EF}")]
		public Collection<Point> PolylinePointPositions {
			get {
				// Reading this property on a flow without points allocates an empty collection, so
				// callers that only need to test for points should use HasPolylinePointPositions.
				return _polylinePointPositions ?? (_polylinePointPositions = new Collection<Point>());
			}
		}

		/// <summary>
		/// Определяет, есть ли промежуточные точки?
		/// </summary>
		public bool HasPolylinePointPositions {
			get {
				// Checks the field directly so that the test doesn't allocate a collection.
				return (_polylinePointPositions != null) && (_polylinePointPositions.Count > 0);
			}
		}

		#endregion

		#region Methods: Private

		// Called by every constructor, and last in the copy constructor, so these two values are
		// never taken from the source object.
		private void Initialize() {
			BpmnElementName = "SF";
			IsSequenceFlow = true;
		}

		#endregion

		#region Methods: Protected

		/// <inheritdoc />
		protected override string GetContainerType() {
			// An empty container type matches ApplyUIDataValue, which resets ContainerUId to
			// Guid.Empty.
			return string.Empty;
		}

		/// <inheritdoc />
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles the common properties first; any names not listed here fall
			// through without effect.
			base.ApplyMetaDataValue(reader);
			string readerCurrentName = reader.CurrentName;
			switch (readerCurrentName) {
				case SourceRefUIdPropertyName:
					// Goes through the setter, so loading also adds this flow to the source node's
					// Outgoings; ProcessSchema must be set and the node must be resolvable by
					// then.
					SourceRefUId = reader.GetGuidValue();
					break;
				case TargetRefUIdPropertyName:
					TargetRefUId = reader.GetGuidValue();
					break;
				case ConditionExpressionPropertyName:
					ConditionExpression = reader.GetStringValue();
					break;
				case FlowTypePropertyName:
					FlowType = reader.GetEnumValue<ProcessSchemaEditSequenceFlowType>();
					break;
				case StrokeColorPropertyName:
					StrokeColor = reader.GetValue<Color>();
					break;
				case VisualTypePropertyName:
					VisualType = reader.GetEnumValue<ProcessSchemaSequenceFlowVisualType>();
					break;
				case SourceSequenceFlowPointLocalPositionPropertyName:
					SourceSequenceFlowPointLocalPosition = reader.GetValue<Point>();
					break;
				case TargetSequenceFlowPointLocalPositionPropertyName:
					TargetSequenceFlowPointLocalPosition = reader.GetValue<Point>();
					break;
				case CurveCenterPositionPropertyName:
					CurveCenterPosition = reader.GetValue<Point>();
					break;
				case PolylinePointPositionsPropertyName:
					// ReadInto and ReadOut enclose the nested object that WriteMetaData creates
					// with WriteStartObject and an "Item" value; the loaded collection replaces
					// the field entirely.
					reader.ReadInto();
					_polylinePointPositions = reader.GetValue<Collection<Point>>();
					reader.ReadOut();
					break;
			}
		}

		/// <inheritdoc />
		protected override void ApplyUIDataValue(DataReader reader) {
			base.ApplyUIDataValue(reader);
			string readerCurrentName = reader.CurrentName;
			switch (readerCurrentName) {
				case "SourceRefUId":
					SourceRefUId = reader.GetGuidValue();
					break;
				case "TargetRefUId":
					TargetRefUId = reader.GetGuidValue();
					break;
				case "SourceSequenceFlowPointLocalPosition":
					SourceSequenceFlowPointLocalPosition = reader.GetValue<Point>();
					break;
				case "TargetSequenceFlowPointLocalPosition":
					TargetSequenceFlowPointLocalPosition = reader.GetValue<Point>();
					break;
				case "CurveCenterPosition":
					CurveCenterPosition = reader.GetValue<Point>();
					break;
				case "PolylinePointPositions":
					reader.ReadInto();
					_polylinePointPositions = reader.GetValue<Collection<Point>>();
					reader.ReadOut();
					break;
				// Whatever value is sent, the container is cleared.
				case "ContainerUId":
					ContainerUId = Guid.Empty;
					break;
			}
		}

		#endregion

		#region Methods: Internal {inheritdoc}

		// Builds the runtime flow element with this flow's UId and Name and copies only the two
		// end UIds, not the resolved nodes.
		internal override SequenceFlow CreateSequenceFlowElement(FlowSchema flowSchema) {
			ValidateUtilities.CheckArgumentNull(flowSchema, "flowSchema");
			var sequenceFlow = flowSchema.CreateSequenceFlow(UId, Name);
			sequenceFlow.TargetFlowElementUId = TargetRefUId;
			sequenceFlow.SourceFlowElementUId = SourceRefUId;
			return sequenceFlow;
		}

		#endregion

		#region Methods: Public {inheritdoc}

		/// <inheritdoc />
		public override void AddToProcessSchema() {
			// Adds the flow only to ProcessSchema.FlowElements; the links to nodes are made by the
			// UId setters.
			ProcessSchema.FlowElements.Add(this);
		}

		/// <inheritdoc />
		public override void AddToProcessSchema(System.Collections.Generic.Dictionary<string, object> propertyValues) {
			// Only the two UId keys are used. A null value clears the end, a Guid sets it, and a
			// value of any other type is ignored; for example, {"SourceRefUId": "abc"} leaves
			// SourceRefUId unchanged. The nodes are updated before the flow is added to
			// FlowElements.
			foreach (var item in propertyValues) {
				if (string.CompareOrdinal(item.Key, "SourceRefUId") == 0) {
					if (item.Value == null) {
						SourceRefUId = Guid.Empty;
					} else if (item.Value is Guid) {
						SourceRefUId = (Guid)item.Value;
					}
				} else if (string.CompareOrdinal(item.Key, "TargetRefUId") == 0) {
					if (item.Value == null) {
						TargetRefUId = Guid.Empty;
					} else if (item.Value is Guid) {
						TargetRefUId = (Guid)item.Value;
					}
				}
			}
			AddToProcessSchema();
		}

		#endregion

		#region Methods: Public

		#region Methods: Public :: SequenceFlow :: Serialization

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each value is written with its default, matching the property names that
			// ApplyMetaDataValue reads back.
			writer.WriteValue(SourceRefUIdPropertyName, SourceRefUId, Guid.Empty);
			writer.WriteValue(TargetRefUIdPropertyName, TargetRefUId, Guid.Empty);
			writer.WriteValue(ConditionExpressionPropertyName, ConditionExpression, string.Empty);
			writer.WriteValue(FlowTypePropertyName, FlowType, ProcessSchemaEditSequenceFlowType.Sequence);
			writer.WriteValue(StrokeColorPropertyName, typeof(Color), StrokeColor, Color.FromArgb(0xFF, 147, 149, 152));
			writer.WriteValue(VisualTypePropertyName, ProcessSchemaSequenceFlowVisualType.AutoPolyline,
				ProcessSchemaSequenceFlowVisualType.Curve);
			writer.WriteValue(SourceSequenceFlowPointLocalPositionPropertyName,
				typeof(Point), SourceSequenceFlowPointLocalPosition, Point.Empty);
			writer.WriteValue(TargetSequenceFlowPointLocalPositionPropertyName,
				typeof(Point), TargetSequenceFlowPointLocalPosition, Point.Empty);
			writer.WriteValue(CurveCenterPositionPropertyName, typeof(Point),
				CurveCenterPosition, Point.Empty);
			// When there are no points the key is written not at all, so a reload leaves the field
			// null until the getter first creates it.
			if (HasPolylinePointPositions) {
				writer.WriteStartObject(PolylinePointPositionsPropertyName);
				writer.WriteValue("Item", typeof(Collection<Point>), PolylinePointPositions, null);
				writer.WriteFinishObject();
			}
		}

		public override void WriteUIData(DataWriter writer) {
			base.WriteUIData(writer);
			// A Data flow accepts drops only from the "Data" group; every other flow type instead
			// lists the groups it refuses.
			if (FlowType == ProcessSchemaEditSequenceFlowType.Data) {
				WriteAllowedDropGroupNamesUIData(writer, new[] { "Data" });
			} else {
				WriteUnallowedDropGroupNamesUIData(writer,
					new[] { "Data", "Group", "TextAnnotation", "Lane", "LaneSet",
						"EventSubProcess" });
			}
			writer.WriteValue("ConditionExpression", ConditionExpression, string.Empty);
			// In UI data FlowType is written as its enum name string, whereas the metadata writes
			// the enum value.
			writer.WriteValue("FlowType", FlowType.ToString(), ProcessSchemaEditSequenceFlowType.Sequence.ToString());
			writer.WriteValue("SourceRefUId", SourceRefUId, Guid.Empty);
			writer.WriteValue("TargetRefUId", TargetRefUId, Guid.Empty);
			writer.WriteValue("SourceSequenceFlowPointLocalPosition",
				typeof(Point), SourceSequenceFlowPointLocalPosition, Point.Empty);
			writer.WriteValue("TargetSequenceFlowPointLocalPosition",
				typeof(Point), TargetSequenceFlowPointLocalPosition, Point.Empty);
			writer.WriteValue("VisualType", ProcessSchemaSequenceFlowVisualType.AutoPolyline.ToString(), string.Empty);
			writer.WriteValue("CurveCenterPosition", typeof(Point), CurveCenterPosition,
				Point.Empty);
			if (HasPolylinePointPositions) {
				writer.WriteStartObject("PolylinePointPositions");
				writer.WriteValue("Item", typeof(Collection<Point>),
					PolylinePointPositions, null);
				writer.WriteFinishObject();
			}
			writer.WriteValue("StrokeColor", typeof(Color), StrokeColor, Color.FromArgb(0xFF, 147, 149, 152));
		}

		#endregion

		#region Methods: Public :: ProcessSchemaSequenceFlow :: Serialization

		// Writes one property after the base class has written its part; the
		// "PolylinePointPositions" case writes the object even when it is empty, because the
		// getter creates the collection.
		public override void WriteUIPropertyData(DataWriter writer, string propertyName) {
			base.WriteUIPropertyData(writer, propertyName);
			switch (propertyName) {
				case "SourceRefUId":
					writer.WriteValue("SourceRefUId", SourceRefUId, Guid.Empty);
					break;
				case "TargetRefUId":
					writer.WriteValue("TargetRefUId", TargetRefUId, Guid.Empty);
					break;
				case "SourceSequenceFlowPointLocalPosition":
					writer.WriteValue("SourceSequenceFlowPointLocalPosition",
						typeof(Point), SourceSequenceFlowPointLocalPosition, Point.Empty);
					break;
				case "TargetSequenceFlowPointLocalPosition":
					writer.WriteValue("TargetSequenceFlowPointLocalPosition",
						typeof(Point), TargetSequenceFlowPointLocalPosition, Point.Empty);
					break;
				case "VisualType":
					writer.WriteValue("VisualType", VisualType.ToString(),
						ProcessSchemaSequenceFlowVisualType.AutoPolyline.ToString());
					break;
				case "CurveCenterPosition":
					writer.WriteValue("CurveCenterPosition", typeof(Point),
						CurveCenterPosition, Point.Empty);
					break;
				case "PolylinePointPositions":
					writer.WriteStartObject("PolylinePointPositions");
					writer.WriteValue("Item", typeof(Collection<Point>),
						PolylinePointPositions, null);
					writer.WriteFinishObject();
					break;
			}
		}

		#endregion

		#region Methods: Public :: {InheritDoc}

		/// <inheritdoc />
		public override object Clone() {
			// Cloning uses the copy constructor, so the clone shares the UIds but is not linked
			// into any node's Outgoings or Incomings.
			return new ProcessSchemaSequenceFlow(this);
		}

		#endregion

		#endregion
	}

	/// <summary>
	/// Коллекция потоков выполнения.
	/// </summary>
	public class ProcessSchemaSequenceFlowCollection : ProcessSchemaFactoryMetaItemCollection<ProcessSchemaSequenceFlow>
	{
		public ProcessSchemaSequenceFlowCollection() { }

		/// <summary>
		/// ParentMetaSchema is copied before the items are added, so InsertItem can give each
		/// copied flow this collection's ProcessSchema.
		/// </summary>
		public ProcessSchemaSequenceFlowCollection(ProcessSchemaSequenceFlowCollection source) {
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (ProcessSchemaSequenceFlow item in source) {
				Add(new ProcessSchemaSequenceFlow(item));
			}
		}

		/// <inheritdoc />
		protected override void InsertItem(int index, ProcessSchemaSequenceFlow item) {
			// Only a ProcessSchema parent is assigned; otherwise the item keeps the ProcessSchema
			// it already had. This runs before the base insert, so the item has its schema once it
			// is in the list.
			ProcessSchema processSchema = ParentMetaSchema as ProcessSchema;
			if (processSchema != null) {
				item.ProcessSchema = processSchema;
			}
			base.InsertItem(index, item);
		}

		/// <inheritdoc />
		protected override void RemoveItem(int index) {
			// The item is read before removal, because after base.RemoveItem the index refers to a
			// different item or to none.
			ProcessSchemaSequenceFlow itemToRemove = this[index];
			base.RemoveItem(index);
			// Only the parent link is cleared; the removed flow stays in its nodes' Outgoings and
			// Incomings lists.
			itemToRemove.ParentMetaSchema = null;
		}

		/// <summary>
		/// Deep-copies the collection through the copy constructor, with each flow cloned by its
		/// own copy constructor.
		/// </summary>
		public object Clone() {
			return new ProcessSchemaSequenceFlowCollection(this);
		}
	}

	#endregion
}
