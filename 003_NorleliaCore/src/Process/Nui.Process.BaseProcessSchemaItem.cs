namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using global::Common.Logging;
	using Norlelia.Common;

	/// <summary>
	/// Represents the base class for items of all types of process.
	/// </summary>
	[DesignModeGroup(Name = "Appearance")]
	[DesignModeProperty(Name = "TypeName", UsageType = DesignModeUsageType.None, MetaPropertyName = TypeNamePropertyName)]
	[DesignModeProperty(Name = "UId", UsageType = DesignModeUsageType.NotVisible)]
	[System.Diagnostics.DebuggerDisplay("Name = {Name} UId = {UId}")]
	[DesignModeProperty(Name = "IsValid", UsageType = DesignModeUsageType.NotVisible, MetaPropertyName = IsValidMetaIndex)]
	public class BaseProcessSchemaItem : MetaItem, IFlowElementFactory, IFlowElement {

		#region Constants: Private

		private const string IsValidMetaIndex = "BL11";

		#endregion

		#region Fields: Private

		private Type _type;

		#endregion

		#region Constructors: Protected

		protected BaseProcessSchemaItem() {
			IsValid = true;
		}
		protected BaseProcessSchemaItem(BaseProcessSchemaItem source) : base(source) {
			IsValid = source.IsValid;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Gets the type of the current class.
		/// </summary>
		protected Type Type {
			get {
				return _type ?? (_type = GetType());
			}
		}

		#endregion

		#region Constants: Public

		internal const string TypeNamePropertyName = "BL1";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the name of the current class type.
		/// </summary>
		public virtual string TypeName {
			get {
				return Type.FullName;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether the process item is valid.
		/// </summary>
		[MetaTypeProperty("{67DADC8C-4552-4A9D-B9B0-EE477DE0AA58}", DefValue = true)]
		public bool IsValid { get; set; }

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			string index = reader.CurrentName;
			// Handles only the validity flag; every other index, including the type name, falls
			// through to the base class.
			if (index == IsValidMetaIndex) {
				IsValid = reader.GetBoolValue();
				return;
			}
			base.ApplyMetaDataValue(reader);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Clones the base process item.
		/// </summary>
		public override object Clone() {
			// Derived items must override Clone, or a clone of them is created as this base class
			// and loses its derived type.
			return new BaseProcessSchemaItem(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			// The type name must be written first because the collection reads it as the first
			// value to choose which class to create.
			writer.WriteValue(TypeNamePropertyName, TypeName, string.Empty);
			base.WriteMetaData(writer);
			// The default is true, matching the constructor, so a valid item stores no flag and a
			// missing flag reads back as valid.
			writer.WriteValue(IsValidMetaIndex, IsValid, true);
		}

		public virtual void GetMetaItems(ICollection<IMetaItem> metaItems) {
			// Derived items can override this to add their nested items as well as themselves.
			metaItems.Add(this);
		}

		public virtual FlowElement CreateFlowElement(FlowSchema flowSchema) {
			throw new NotImplementedException();
		}

		#endregion

	}

} 
