/*
 * Defines a campaign as a process schema whose content is a tree of campaign flow elements. The
 * flow elements and four scalar settings are read from metadata by ApplyMetaDataValue and written
 * back by WriteMetaData under the same property names. A synthetic start event and terminate event
 * are built lazily with fixed UIds and appended to the flow elements in GetBaseSchemaElements.
 * ValidateElements records messages in ValidationResults, and IsValid, IsSchemaValid and the
 * message properties read from that list. GetFireTime picks the earliest time proposed by the
 * start-like elements. Two helper classes plug campaign lookup, flow generation and element
 * creation into the base process machinery through BaseElements and DependencyFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlelia.Common;
using Norlelia.Core.Process;

namespace Norlelia.Core.Campaign
{
	/// <summary>
	/// Provides API for managing the campaign schema.
	/// </summary>
	[DesignModeProperty(Name = FlowElementsPropertyName, UsageType = DesignModeUsageType.None,
		MetaPropertyName = FlowElementsPropertyName)]
	[DesignModeProperty(Name = EntityIdPropertyName, MetaPropertyName = EntityIdPropertyName,
		UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = DefaultCampaignFirePeriodPropertyName,
		MetaPropertyName = DefaultCampaignFirePeriodPropertyName, UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = DefaultCampaignFirePeriodIdPropertyName,
		MetaPropertyName = DefaultCampaignFirePeriodIdPropertyName, UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = IsExpandedPropertyName, UsageType = DesignModeUsageType.None,
		MetaPropertyName = IsExpandedPropertyName)]
	[DesignModeProperty(Name = "IsLogging", UsageType = DesignModeUsageType.General,
		MetaPropertyName = "IJ3", DefValue = false)]
	public class CampaignSchema : BaseProcessSchema, ISchemaManagerSchema<CampaignSchema>, IFlowElementsContainer
	{

		#region Constants: Private

		/// <summary>
		/// These names are shared by the DesignModeProperty attributes, ApplyMetaDataValue and
		/// WriteMetaData, so a value written under one name is read back only if the reader matches
		/// that same string.
		/// </summary>
		private const string FlowElementsPropertyName = "FlowElements";
		private const string EntityIdPropertyName = "EntityId";
		private const string IsExpandedPropertyName = "IsExpanded";
		private const string StartEventName = "CampaignSchemaStartEvent";
		/// <summary>
		/// The start event gets the same UId on every build, so each instance's start event has a
		/// stable identifier; the terminate event UId below works the same way.
		/// </summary>
		private readonly Guid _startEventUId = new Guid("{696DC0AC-F6A0-450B-A010-2F125F8D8DBF}");
		private const string TerminateEventName = "CampaignSchemaTerminateEvent";
		private readonly Guid _terminateEventUId = new Guid("{9D19804A-E9B7-4D32-B209-80A50EB53E79}");
		private const string DefaultCampaignFirePeriodPropertyName = "DefaultCampaignFirePeriod";
		private const string DefaultCampaignFirePeriodIdPropertyName = "DefaultCampaignFirePeriodId";
		/// <summary>
		/// Joins validation messages pairwise: messages A, B and C aggregate to "A\nB" and then to
		/// "A\nB\nC".
		/// </summary>
		private const string ValidationStringFormat = "{0}\n{1}";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Created on the first read of DependencyFactory and then reused for this instance.
		/// </summary>
		private IProcessSchemaDependencyFactory _dependencyFactory;

		/// <summary>
		/// Filled on the first read of StartEventSchema or TerminateEventSchema, so repeated
		/// GetBaseSchemaElements calls return the same event objects.
		/// </summary>
		private ProcessSchemaTerminateEvent _terminateEventSchema;
		private ProcessSchemaStartEvent _startEventSchema;
		/// <summary>
		/// Stays null until FlowElements is first read or Copy fills it.
		/// </summary>
		private FlowElementCollection _flowElements;

		#endregion

		#region Constructors: Private

		/// <summary>
		/// Used by both Clone and Copy, and both copy the scalar settings and start with empty
		/// configuration and validation lists. Only Copy, where isClone is false, copies the flow
		/// elements into this schema and keeps the source as InitialSchema. A clone leaves
		/// _flowElements null, so its FlowElements later builds an empty collection.
		/// </summary>
		private CampaignSchema(CampaignSchema source, bool isClone = true) : base(source) {
			CampaignConfiguration = new Dictionary<string, object>();
			ValidationResults = new List<ElementValidationInfo>();
			DefaultCampaignFirePeriod = source.DefaultCampaignFirePeriod;
			DefaultCampaignFirePeriodId = source.DefaultCampaignFirePeriodId;
			EntityId = source.EntityId;
			IsExpanded = source.IsExpanded;
			if (!isClone) {
				InitialSchema = source;
				_flowElements = source.FlowElements.Copy(this);
			}
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes new instance of the <see cref="CampaignSchema"/> class.
		/// </summary>
		/// <param name="schemaManager">The manager of schemas.</param>
		public CampaignSchema(ISchemaManager schemaManager) : base(schemaManager) {
			// Flow elements are not built here; the FlowElements getter creates them on first
			// access.
			CampaignConfiguration = new Dictionary<string, object>();
			ValidationResults = new List<ElementValidationInfo>();
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// A new wrapper is built on every read, with no caching.
		/// </summary>
		internal override IBaseProcessSchemaElements BaseElements => new CampaignSchemaBaseElements(this);

		internal override IProcessSchemaDependencyFactory DependencyFactory =>
			_dependencyFactory ?? (_dependencyFactory = new CampaignSchemaDependencyFactory(this));

		internal ProcessSchemaTerminateEvent TerminateEventSchema => _terminateEventSchema
			?? (_terminateEventSchema = GetProcessSchemaTerminateEvent());

		internal ProcessSchemaStartEvent StartEventSchema =>
			_startEventSchema ?? (_startEventSchema = GetProcessSchemaStartEvent());

		#endregion

		#region Properties: Public

		/// <inheritdoc cref = "ProcessSchema" />
		public override bool IsLogging => false;

		/// <inheritdoc cref = "ProcessSchema" />
		public override bool IsInterpretable {
			// Always reports true; the setter accepts true silently and throws on false.
			get => true;

			set {
				if (value == false) {
					throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		/// Any recorded result, warning or error, makes this false even when the base flag is true.
		/// The setter writes only the base flag and leaves ValidationResults as it is.
		/// </summary>
		public bool IsValid {
			get => base.IsValid && ValidationResults.IsNullOrEmpty();
			set => base.IsValid = value;
		}

		/// <summary>
		/// Returns collection of schema parameters.
		/// </summary>
		/// <value>The parameters collection of schema.</value>
		public Dictionary<string, object> CampaignConfiguration { get; set; }

		/// <inheritdoc cref="BaseProcessSchema.ParentSchema"/>
		public CampaignSchema ParentSchema {
			// The parent is always the manager's DefSchema, which requires SchemaManager to be a
			// SchemaManager<CampaignSchema> or the cast throws. The setter accepts only a value
			// equal to that schema and throws for anything else.
			get => ((SchemaManager<CampaignSchema>)(object)SchemaManager).DefSchema;
			set {
				if (value != ((SchemaManager<CampaignSchema>)(object)SchemaManager).DefSchema) {
					throw new InvalidOperationException();
				}
			}
		}

		/// <summary>
		/// Created on first access with this schema as the parent meta schema of the collection.
		/// </summary>
		public virtual FlowElementCollection FlowElements => _flowElements ?? (_flowElements =
			new FlowElementCollection(this) { ParentMetaSchema = this });

		public bool IsExpanded { get; set; }

		public Guid EntityId { get; set; }

		public int DefaultCampaignFirePeriod { get; set; }

		public Guid DefaultCampaignFirePeriodId { get; set; }

		public Guid StatusId { get; set; }

		public bool IsInProgress { get; set; }

		public CampaignSchema InitialSchema { get; set; }

		public List<ElementValidationInfo> ValidationResults { get; }

		/// <summary>
		/// Includes every result, both warnings and errors.
		/// </summary>
		public string ValidationMessage => GetValidationString(ValidationResults, ValidationStringFormat);

		/// <summary>
		/// The error messages of the validation, one a line.
		/// </summary>
		public string ErrorValidationMessage =>
			GetValidationString(ValidationResults.Where(result => !result.IsWarning), ValidationStringFormat);

		/// <summary>
		/// The warning messages of the validation, one a line.
		/// </summary>
		public string WarningValidationMessage =>
			GetValidationString(ValidationResults.Where(result => result.IsWarning), ValidationStringFormat);
		#endregion

		#region Methods: Private

		/// <summary>
		/// Finds element from container by its UId.
		/// </summary>
		/// <param name="uid">Unique identifier of finding element.</param>
		/// <param name="container">Container of element.</param>
		/// <returns>The schema element with specified Unique Identifier; or <b>null</b>, if it not exsists.</returns>
		private CampaignSchemaElement FindBaseElementFromContainerByUId(Guid uid, IFlowElementsContainer container) {
			// Searches depth first: each element is compared before its nested container is
			// searched, so the first match in collection order wins.
			foreach (CampaignSchemaElement element in container.FlowElements) {
				if (element.UId.Equals(uid)) {
					return element;
				}
				if (element is IFlowElementsContainer container2) {
					CampaignSchemaElement tmpElement = FindBaseElementFromContainerByUId(uid, container2);
					if (tmpElement != null) {
						return tmpElement;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets processing schema start node.
		/// </summary>
		/// <returns>The start event schema.</returns>
		private ProcessSchemaStartEvent GetProcessSchemaStartEvent() {
			// Returns a new object on each call; StartEventSchema caches the first one.
			return new ProcessSchemaStartEvent {
				UId = _startEventUId,
				Name = StartEventName,
				ParentMetaSchema = this
			};
		}

		/// <summary>
		/// Gets processing schema terminal node.
		/// </summary>
		/// <returns>The terminal schema.</returns>
		private ProcessSchemaTerminateEvent GetProcessSchemaTerminateEvent() {
			return new ProcessSchemaTerminateEvent {
				UId = _terminateEventUId,
				Name = TerminateEventName,
				ParentMetaSchema = this
			};
		}

		/// <summary>
		/// Generates formatted validation string.
		/// </summary>
		/// <param name="collection">The validations collection.</param>
		/// <param name="format">The format string.</param>
		/// <returns>The validation string.</returns>
		private string GetValidationString(IEnumerable<ElementValidationInfo> collection, string format) {
			// Returns an empty string for null or empty input. Without this check, Aggregate
			// without a seed would throw on an empty sequence.
			if (collection.IsNullOrEmpty()) {
				return string.Empty;
			}
			return collection.Select(x => x.ToString()).Aggregate((x, y) => string.Format(format, x, y));
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			// A schema loaded from metadata keeps its identity from the data. Otherwise the schema
			// gets a fixed UId, name and caption.
			if (IsSerializedFromMetaData) {
				return;
			}
			UId = new Guid("371C5D61-06ED-4BDA-A905-C00EA6D19551");
			Name = "CampaignSchema";
			Caption = new LocalizableString("Norlelia.Core", "ProcessSchema.Caption");
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base reads the common properties first, and the switch then handles only the
			// campaign-specific names. Names that match no case are ignored here.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case FlowElementsPropertyName:
					// ReadInto and ReadOut bracket the nested collection so the reader returns to
					// schema level for the next property.
					reader.ReadInto();
					FlowElements.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case EntityIdPropertyName:
					EntityId = reader.GetGuidValue();
					break;
				case DefaultCampaignFirePeriodPropertyName:
					DefaultCampaignFirePeriod = reader.GetIntValue();
					break;
				case DefaultCampaignFirePeriodIdPropertyName:
					DefaultCampaignFirePeriodId = reader.GetGuidValue();
					break;
				case IsExpandedPropertyName:
					IsExpanded = reader.GetBoolValue();
					break;
			}
		}

		internal override IEnumerable<IProcessSchemaSignalEvent> GetStartSignalsMetaInfo() {
			// A campaign exposes no start signals, so callers get an empty sequence.
			return new IProcessSchemaSignalEvent[0];
		}

		internal override List<string> GetInvalidElementNames(string ownerProcessSchemaName = null) {
			// When the schema is invalid, its own caption is added, or its Name if the caption has
			// no value. After that come the invalid top-level flow elements, named the same way.
			// Elements inside nested containers are not inspected here.
			List<string> invalidElements = base.GetInvalidElementNames(ownerProcessSchemaName);
			if (!IsValid) {
				string name = Caption != null && Caption.HasValue ? Caption.Value : Name;
				invalidElements.Add(name);
			}
			if (FlowElements == null || FlowElements.IsEmpty()) {
				return invalidElements;
			}
			IEnumerable<string> invalidFlowElements = FlowElements
				.Where(x => !x.IsValid)
				.Select(x => x.Caption != null && x.Caption.HasValue ? x.Caption.Value : x.Name);
			invalidElements.AddRange(invalidFlowElements);
			return invalidElements;
		}

		internal override bool GetIsEnabled() {
			return true;
		}

		internal override IEnumerable<BaseProcessSchemaElement> GetBaseSchemaElements() {
			// Order of the output: base elements, flow elements, then the start and terminate
			// events.
			var elements = base.GetBaseSchemaElements();
			foreach (var element in elements) {
				yield return element;
			}
			foreach (var element in FlowElements) {
				yield return element;
			}
			yield return StartEventSchema;
			yield return TerminateEventSchema;
		}

		internal DateTime GetFireTime(DateTime? previousFireTime) {
			// Because && binds tighter than ||, this selects every Transition plus only those
			// StartEvents that have no outgoing connections.
			IEnumerable<CampaignSchemaElement> startElements = FlowElements.Where(x => x.ElementType ==
				CampaignSchemaElementType.Transition || x.ElementType == CampaignSchemaElementType.StartEvent &&
				!x.Outgoings.Any());
			// A missing previous time means this is the first run, and the current UTC time is the
			// base.
			bool isStartCondition = !previousFireTime.HasValue;
			DateTime utcNow = previousFireTime ?? DateTime.UtcNow;
			// Truncates to the minute, for example 10:42:37.5 becomes 10:42:00. The Kind is set to
			// Utc without converting the source value.
			DateTime fireTime = new DateTime(utcNow.Year, utcNow.Month, utcNow.Day, utcNow.Hour, utcNow.Minute, 0,
				DateTimeKind.Utc);
			int campaignDefaultFirePeriod = DefaultCampaignFirePeriod;
			// With no start elements the loop never runs and DateTime.MaxValue is returned.
			var minStartUpTime = DateTime.MaxValue;
			foreach (CampaignSchemaElement startElement in startElements) {
				// Each element computes its own candidate from the campaign default period and the
				// truncated base time, and the earliest one is kept.
				var startUpTime = startElement.GetFireTime(campaignDefaultFirePeriod, fireTime, isStartCondition);
				if (startUpTime < minStartUpTime) {
					minStartUpTime = startUpTime;
				}
			}
			return minStartUpTime;
		}

		#endregion

		#region Methods: Public
		#region Methods: Process Schema

		/// <summary>
		/// Writes campaign meta information to data writer.
		/// </summary>
		/// <param name="writer">Data writer.</param>
		public override void WriteMetaData(DataWriter writer) {
			// The base data is written first, then the flow collection, then the scalars. The
			// third argument of each WriteValue matches the value the property holds when nothing
			// was read for it.
			base.WriteMetaData(writer);
			writer.WriteStartCollection(FlowElementsPropertyName);
			FlowElements.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteValue(IsExpandedPropertyName, IsExpanded, false);
			writer.WriteValue(EntityIdPropertyName, EntityId, Guid.Empty);
			writer.WriteValue(DefaultCampaignFirePeriodIdPropertyName, DefaultCampaignFirePeriodId, Guid.Empty);
			writer.WriteValue(DefaultCampaignFirePeriodPropertyName, DefaultCampaignFirePeriod, 0);
		}

		/// <inheritdoc />
		public override void SynchronizeParameters() {}

		/// <summary>
		/// The parent of a campaign schema is always the default schema, so it is never changed.
		/// </summary>
		public bool AssignParentSchema(CampaignSchema parentSchema) {
			// Always returns false and never changes the parent, which stays the manager's
			// DefSchema.
			return false;
		}

		/// <inheritdoc cref = "ProcessSchema" />
		public override object Clone() {
			// Unlike Copy, the clone does not receive the flow elements.
			return new CampaignSchema(this);
		}

		/// <inheritdoc cref = "Norlelia.Common.ILocalizableObject" />
		public override void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName) {
			base.InitializeLocalizableValues(resourceManagerName, resourceGroupName);
			// A group "G" gives the prefix "G.", while a null or empty group leaves only "." and
			// TrimStart reduces it to "". Element resources therefore go under
			// "G.BaseElements.<name>" or "BaseElements.<name>".
			string resourceNamePrefix = (resourceGroupName + ".").TrimStart('.');
			var processElementsGroupName = resourceNamePrefix + "BaseElements";
			FlowElements.ForEach(item => item.InitializeLocalizableValues(Storage, resourceManagerName,
				processElementsGroupName + "." + item.Name));
		}

		/// <inheritdoc />
		public override void InitializeLocalizableValues(string resourceManagerName) {
			InitializeLocalizableValues(resourceManagerName, null);
		}

		/// <inheritdoc cref = "Norlelia.Common.ILocalizableObject" />
		public override void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			FlowElements.ForEach(item => item.GetLocalizableValues(values, includeInherited));
		}

		/// <inheritdoc />
		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			foreach (CampaignSchemaElement element in FlowElements) {
				element.LoadLocalizableValues();
			}
		}

		/// <inheritdoc cref = "ProcessSchema" />
		public override void GetMetaItems(ICollection<IMetaItem> metaItems) {
			base.GetMetaItems(metaItems);
			FlowElements.GetMetaItems(metaItems);
		}

		#endregion

		#region Methods: MetaSchemaManager

		/// <inheritdoc cref="Norlelia.Core.Process.BaseProcessSchema.Copy" />
		public CampaignSchema Copy() {
			// Copies the flow elements into the new schema and records this schema as its
			// InitialSchema.
			return new CampaignSchema(this, false);
		}

		/// <summary>
		/// Returns the schema element with the specified unique identifier.
		/// </summary>
		public CampaignSchemaElement GetBaseElementByUId(Guid uid) {
			// Searches nested containers as well, and throws ItemNotFoundException with the UId in
			// uppercase braced "B" format when nothing matches.
			CampaignSchemaElement resultElement = FindBaseElementFromContainerByUId(uid, this);
			if (resultElement != null) {
				return resultElement;
			}
			throw new ItemNotFoundException(
				new LocalizableString("Norlelia.Core", "MetaItemCollection.Exception.ItemNotFoundBy.UId"),
				uid.ToString("B").ToUpper());
		}

		/// <summary>
		/// Whether the schema is valid: it passes the base validation and the validation recorded no error, nor a
		/// warning unless <paramref name="allowWarnings"/> is set.
		/// </summary>
		public bool IsSchemaValid(bool allowWarnings) {
			// A result fails the check if it is an error, or if warnings are not allowed. With
			// only warnings recorded, allowWarnings true gives valid and false gives invalid.
			return base.IsValid && !ValidationResults.Any(result => !result.IsWarning || !allowWarnings);
		}

		/// <summary>
		/// Adds validation info message.
		/// </summary>
		public void AddValidationInfo(string message) {
			// Only the message is set on the new entry.
			var validationInfo = new ElementValidationInfo { Message = message };
			ValidationResults.Add(validationInfo);
		}

		/// <summary>
		/// Validates campaign elements.
		/// </summary>
		public void ValidateElements() {
			// An empty flow yields a single message and skips the per-element check.
			if (FlowElements.IsNullOrEmpty()) {
				var message = new LocalizableString("Norlelia.Core", "CampaignSchema.Exception.EmptyFlowSchema");
				AddValidationInfo(message);
				return;
			}
			// Nothing clears ValidationResults here, so results accumulate. Once any result exists
			// IsValid is false, so a repeated call also adds the schema's own name.
			List<string> invalidElements = GetInvalidElementNames();
			foreach (string invalidElement in invalidElements) {
				AddValidationInfo(invalidElement);
			}
		}
		#endregion

		#endregion

	}

	/// <summary>
	/// Gives the base process code campaign lookups by exact UId or exact name.
	/// </summary>
	internal class CampaignSchemaBaseElements : BaseProcessSchemaElements<CampaignSchema>
	{

		#region Constructors: Public

		public CampaignSchemaBaseElements(CampaignSchema schema) : base(schema) {
		}

		#endregion

		#region Methods Public

		public override BaseProcessSchemaElement FindByUId(Guid uid) {
			return Find(element => element.UId == uid);
		}

		public override BaseProcessSchemaElement FindByName(string name) {
			return Find(element => element.Name == name);
		}

		#endregion

	}

	/// <summary>
	/// Supplies the campaign flow generator and the campaign element factory to the base process
	/// machinery.
	/// </summary>
	internal class CampaignSchemaDependencyFactory : BaseProcessSchemaDependencyFactory<CampaignSchema>
	{
		#region Properties: Public

		/// <summary>
		/// Builds a new generator for this schema on every read.
		/// </summary>
		public override IFlowSchemaGenerator FlowSchemaGenerator => new CampaignFlowSchemaGenerator(Schema);

		#endregion

		#region Methods: Public

		public CampaignSchemaDependencyFactory(CampaignSchema schema) {
			Schema = schema;
		}

		public override IProcessElementFactory CreateProcessElementFactory(ProcessComponentSet process) {
			return new CampaignProcessElementFactory(process);
		}

		#endregion

	}
}
