namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Attributes: Class

	/// <summary>
	/// Предоставляет базовую реализацию элемента метасхемы процесса.
	/// </summary>
	[DesignModeGroup(Name = "Appearance")]
	[DesignModeProperty(Name = "ContainerUId",
		UsageType = DesignModeUsageType.NotVisible,
		MetaPropertyName = "IL2")]
	[DesignModeProperty(Name = "Name", IsRequired = true, Group = "General")]
	[DesignModeProperty(Name = "Caption", Position = 3, Group = "Appearance",
		MetaPropertyName = "BL10",
		ValuesProvider = "LocalizableStringProvider",
		Editor = "xtype=localizabletextedit",
		ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	#endregion
	public class BaseProcessSchemaElement : BaseProcessSchemaItem
	{
		#region Constants: Private

		private const string CaptionMetaIndex = "BL10";

		#endregion

		#region Constants: Internal

		internal const string ContainerUIdMetaIndex = "IL2";

		#endregion

		#region Fields: Private

		private LocalizableString _caption;

		#endregion

		#region Constructors: Protected

		protected BaseProcessSchemaElement() { }

		protected BaseProcessSchemaElement(BaseProcessSchemaElement source)
			: base(source) {
			ContainerUId = source.ContainerUId;
			// The caption is copied into a new LocalizableString so the copy does not share it
			// with the source.
			if (source.Caption != null) {
				Caption = new LocalizableString(source.Caption);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Описание.
		///</summary>
		[MetaTypeProperty("{986581DA-EF45-45ee-9A1C-D37BA84D3D24}")]
		public virtual LocalizableString Caption {
			get {
				return _caption;
			}
			set {
				// Setting merges with the current caption instead of replacing it, so assigning a
				// value keeps what is not in it.
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		/// <summary>
		/// Уникальный идентификатор контейнера.
		/// </summary>
		[MetaTypeProperty("{A95BFCE7-4970-424c-8563-751E5EC82CBA}")]
		public virtual Guid ContainerUId { get; set; }

		/// <summary>
		/// Признак того, что схема элемента описывает исходящий поток.
		/// </summary>
		public bool IsSequenceFlow { get; protected set; }

		/// <summary>
		/// Имя элемента в соответствии со стандартом BPMN.
		/// </summary>
		public string BpmnElementName { get; protected set; }

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == CaptionMetaIndex) {
				Caption = reader.GetStringValue();
			}
			if (reader.CurrentName == ContainerUIdMetaIndex) {
				ContainerUId = reader.GetGuidValue();
			}
		}

		#endregion

		#region Methods: Public

		protected internal virtual void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName) {
			// A caption is created when missing so resource info can always be attached; its group
			// is "<group>.Caption", or just "Caption" with an empty group.
			if (Caption == null) {
				Caption = new LocalizableString();
			}
			Caption.SetResourceInfo(storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Caption", "."));
		}

		protected internal virtual void GetLocalizableValues(ICollection<LocalizableValue> values) {
			GetLocalizableValues(values, false);
		}

		protected internal virtual void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			if (Caption != null) {
				values.Add(Caption);
			}
		}

		protected internal virtual void LoadLocalizableValues() {
			if (Caption != null) {
				Caption.LoadCultureValues();
			}
		}

		/// <summary>
		/// Returns the default (unconditional) outgoing flows of the element.
		/// </summary>
		public virtual IEnumerable<ProcessSchemaDefaultFlow> GetOutgoingsDefaultFlows() {
			return new ProcessSchemaDefaultFlow[0];
		}

		/// <summary>
		/// Returns the default outgoing flows of the element that lead to <paramref name="flowNode"/>.
		/// </summary>
		public virtual IEnumerable<ProcessSchemaDefaultFlow> GetOutgoingsDefaultFlows(ProcessSchemaFlowNode flowNode) {
			return new ProcessSchemaDefaultFlow[0];
		}

		/// <summary>
		/// Returns the conditional outgoing flows of the element.
		/// </summary>
		public virtual IEnumerable<ProcessSchemaConditionalFlow> GetOutgoingsConditionalFlows() {
			return new ProcessSchemaConditionalFlow[0];
		}

		/// <summary>
		/// Returns the conditional outgoing flows of the element that lead to <paramref name="flowNode"/>.
		/// </summary>
		public virtual IEnumerable<ProcessSchemaConditionalFlow> GetOutgoingsConditionalFlows(ProcessSchemaFlowNode flowNode) {
			return new ProcessSchemaConditionalFlow[0];
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Only the container UId is written here, and only when not empty.
			writer.WriteValue(ContainerUIdMetaIndex, ContainerUId, Guid.Empty);
		}

		#endregion
	}
}
