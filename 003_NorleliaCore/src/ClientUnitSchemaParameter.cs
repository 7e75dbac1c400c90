/*
 * Describes one parameter of a client unit schema: its caption, data value type, referenced entity
 * schema and result flag. The data value type is held both as an identifier and as a lazily
 * resolved object. Setting the identifier drops the resolved object, setting the object rewrites
 * the identifier, and the getter resolves through DataValueTypeManager on first read. Meta data
 * carries the identifier, the reference and the flag, while the caption is bound to resources by
 * InitializeLocalizableValues.
 */
namespace Norlelia.Core
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using Norlelia.Common;
	using Norlelia.Core.Process.Configuration;

	[MetaType("{9A18C329-E55D-4F44-A03E-E37293095667}")]
	[DesignModeClass(DefNamePrefix = "Parameter")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeProperty(Name = "UId", UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = "CreatedInSchemaUId", UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = "ModifiedInSchemaUId", UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = "CreatedInPackageId", UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = "Name",
		Position = 1,
		Group = "General",
		IsRequired = true,
		AllowEditInherited = false,
		UsageType = DesignModeUsageType.General)]
	[DesignModeProperty(Name = "Caption",
		Position = 2,
		Group = "General",
		AllowEditInherited = false,
		MetaPropertyName = CaptionPropertyName,
		ValuesProvider = "LocalizableStringProvider",
		Editor = "xtype=localizabletextedit",
		ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "IsResult",
		Group = "General",
		UsageType = DesignModeUsageType.General,
		MetaPropertyName = IsResultPropertyName,
		Position = 3,
		AllowEditInherited = false)]
	[DesignModeProperty(Name = "DataValueType",
		UsageType = DesignModeUsageType.General,
		Group = "General",
		ValuesProvider = "DataValueTypeManagerInstanceValuesProvider",
		IsRequired = true,
		AllowEditInherited = false,
		Position = 4,
		MetaPropertyName = DataValueTypeUIdPropertyName)]
	[DesignModeProperty(Name = "ReferenceSchemaUId",
		Group = "General",
		Position = 5,
		ValuesProvider = "EntitySchemaManagerUIdValuesProvider",
		UsageType = DesignModeUsageType.General,
		OverrideResources = true,
		MetaPropertyName = ReferenceSchemaUIdPropertyName,
		AllowEditInherited = false)]
	public class ClientUnitSchemaParameter : MetaItem
	{
		#region Constants: Private

		private const string DataValueTypeUIdPropertyName = "HX3";
		private const string ReferenceSchemaUIdPropertyName = "HX4";
		private const string CaptionPropertyName = "HX5";
		private const string IsResultPropertyName = "HX6";
		private LocalizableString _caption;
		private Guid _dataValueTypeUId;
		private DataValueType _dataValueType;
		private Guid _referenceSchemaUId;

		// Default written alongside the type identifier. It is Guid.Empty here and protected, so a
		// derived type can set another default.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Matches Specifications: Optimization of query")]
		[CLSCompliant(false)]
		protected Guid _defaultDataValueTypeUId = Guid.Empty;

		// Default for the reference identifier, used in the same way by WriteMetaData.
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Matches Specifications: Optimization of query")]
		[CLSCompliant(false)]
		protected Guid _defaultReferenceSchemaUId = Guid.Empty;

		#endregion

		#region Constructors: Public

		public ClientUnitSchemaParameter()
		{
		}

		public ClientUnitSchemaParameter(ClientUnitSchemaParameter source)
			: base(source)
		{
			// The copy gets the type identifier and manager, the reference identifier,
			// its own copy of the caption and the result flag.
			ParentMetaSchema = source.ParentMetaSchema;
			DataValueTypeUId = source.DataValueTypeUId;
			// Copying the manager lets the copy resolve DataValueType lazily from the copied
			// identifier.
			DataValueTypeManager = source.DataValueTypeManager;
			ReferenceSchemaUId = source.ReferenceSchemaUId;
			Caption = source.Caption == null ? null : new LocalizableString(source.Caption);
			IsResult = source.IsResult;
		}

		#endregion

		#region Properties: Public

		[MetaTypeProperty("{39E30920-1726-443F-9933-E0DEC72212B4}")]
		public virtual LocalizableString Caption
		{
			get
			{
				return _caption;
			}
			set
			{
				// Combines the new value with the current caption through LocalizableString.Merge
				// rather than storing it directly.
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		public Guid DataValueTypeUId
		{
			get
			{
				return _dataValueTypeUId;
			}
			set
			{
				// Assigning the same identifier keeps the resolved object. A new identifier clears
				// it, so the next DataValueType read resolves again.
				if (_dataValueTypeUId == value) {
					return;
				}
				_dataValueTypeUId = value;
				_dataValueType = null;
			}
		}

		[MetaTypeProperty("{F572D325-F7EB-4459-A439-BEDFA869E510}", Manager = "DataValueTypeManager")]
		public DataValueType DataValueType
		{
			get
			{
				// Resolves only when an identifier is set; an empty identifier yields null. This
				// path needs DataValueTypeManager, which the parameter collection fills on insert.
				if (_dataValueType == null && DataValueTypeUId.IsNotEmpty()) {
					_dataValueType = DataValueTypeManager.GetInstanceByUId(DataValueTypeUId);
				}
				return _dataValueType;
			}
			set
			{
				if (_dataValueType == value) {
					return;
				}
				_dataValueType = value;
				// Assigning null resets the identifier to Guid.Empty.
				_dataValueTypeUId = _dataValueType == null ? Guid.Empty : _dataValueType.UId;
			}
		}

		public Guid ReferenceSchemaUId
		{
			get
			{
				return _referenceSchemaUId;
			}
			set
			{
				if (_referenceSchemaUId == value) {
					return;
				}
				_referenceSchemaUId = value;
			}
		}

		[MetaTypeProperty("{F95A295C-3BC9-11E3-AEBC-0C136288709B}")]
		public bool IsResult { get; set; }

		public DataValueTypeManager DataValueTypeManager
		{
			get;
			set;
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			// The caption is not read here, and keys not listed fall through unchanged.
			switch (reader.CurrentName) {
				case DataValueTypeUIdPropertyName:
					DataValueTypeUId = reader.GetGuidValue();
					break;
				case ReferenceSchemaUIdPropertyName:
					ReferenceSchemaUId = reader.GetGuidValue();
					break;
				case IsResultPropertyName:
					IsResult = reader.GetBoolValue();
					break;
			}
		}

		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName)
		{
			// A caption is created first when missing, so that resource info always has a target.
			if (Caption == null) {
				Caption = new LocalizableString();
			}
			Caption.SetResourceInfo(storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Caption", "."), false);
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(DataValueTypeUIdPropertyName, DataValueTypeUId, _defaultDataValueTypeUId);
			writer.WriteValue(ReferenceSchemaUIdPropertyName, ReferenceSchemaUId, _defaultReferenceSchemaUId);
			// The caption is not written here; only the two identifiers and the flag are written,
			// each against its default.
			writer.WriteValue(IsResultPropertyName, IsResult, false);
		}

		public override object Clone()
		{
			return new ClientUnitSchemaParameter(this);
		}

		#endregion

	}
}
