/*
 * Holds the identity, name and serialization logic that all metadata items share: a UId that is
 * mirrored into RealUId when read, a validated Name, and Guids for the schema and package the item
 * came from. WriteMetaData and ReadMetaData exchange five keyed values through DataWriter and
 * DataReader, while the template pair exchanges only UId and Name. Both read methods loop over the
 * reader, pass each current key to a virtual Apply method and then call a completion hook, so
 * derived classes extend the format by overriding those methods. The protected copy constructor
 * copies identity, name, parent schema, origin fields and the serialization flag from another
 * item.
 */
namespace Norlelia.Core
{
	#region Using Directives

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: MetaItem

	/// <summary>
	/// This is an abstract base metaitem class for all meta data item classes.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core")]
	[DesignModeGroup(Name = "General")]
	[DesignModeProperty(Name = "UId", MetaPropertyName = "A1", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "Name", Position = 1, MetaPropertyName = "A2")]
	[DesignModeProperty(Name = "CreatedInSchemaUId", MetaPropertyName = "A3", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "ModifiedInSchemaUId", MetaPropertyName = "A4", UsageType = DesignModeUsageType.None)]
	[DesignModeProperty(Name = "CreatedInPackageId", MetaPropertyName = "A5", UsageType = DesignModeUsageType.None)]
	public abstract class MetaItem: IMetaItem, IMetaDataSerializable, ICloneable
	{

		#region Constructors: Protected

		protected MetaItem() {
		}

		/// <summary>
		/// Name goes through its setter here. A non-null source name is therefore revalidated and
		/// HandleNameChanging runs with a null old name, and any override of these virtual members
		/// runs before the derived constructor body.
		/// </summary>
		protected MetaItem(MetaItem source) {
			RealUId = source.RealUId;
			UId = source.UId;
			Name = source.Name;
			ParentMetaSchema = source.ParentMetaSchema;
			CreatedInSchemaUId = source.CreatedInSchemaUId;
			CreatedInPackageId = source.CreatedInPackageId;
			ModifiedInSchemaUId = source.ModifiedInSchemaUId;
			_isSerializedFromMetaData = source.IsSerializedFromMetaData;
		}

		#endregion

		#region Properties: Public

		public virtual Guid Id {
			get;
			set;
		}

		public virtual Guid UId {
			get;
			set;
		}

		/// <summary>
		/// UId is stored and read under this key in both metadata and template streams.
		/// </summary>
		private const string UIdPropertyName = "UId";
		/// <summary>
		/// Both readers set this together with UId, and the copy constructor copies it separately,
		/// so it differs from UId only when one of the two is assigned directly.
		/// </summary>
		public Guid RealUId {
			get;
			set;
		}

		private string _name;
		[MetaTypeProperty("{11B2AEB6-BC86-4aee-B7E0-AE1ED6D66641}")]
		public virtual string Name {
			get {
				return _name;
			}
			set {
				string oldValue = _name;
				// With an ordinal comparison, an identical value (or null over null) changes
				// nothing: no validation runs and the hook is not called.
				if (String.CompareOrdinal(oldValue, value) == 0) {
					return;
				}
				// Validation runs before assignment, so a rejected name throws and the old name
				// stays.
				CheckIsNameValidIdentifier(value);
				_name = value;
				// The hook runs after the new name is stored and receives the previous one. For
				// example, renaming "Foo" to "Bar" leaves Name as "Bar" and passes "Foo".
				HandleNameChanging(oldValue);
			}
		}

		private const string CreatedInSchemaUIdPropertyName = "A3";

		[MetaTypeProperty("{B0D50CD9-2558-4EE1-BECC-FDD374DA4508}")]
		public virtual Guid CreatedInSchemaUId {
			get;
			set;
		}

		private const string ModifiedInSchemaUIdPropertyName = "A4";

		[MetaTypeProperty("{15F6FFB4-45BB-4C28-AED6-982544C41D1C}")]
		public Guid ModifiedInSchemaUId {
			get;
			set;
		}

		/// <summary>Gets or sets the parent meta schema.</summary>
		/// <returns>Associated metaitem scheme (if it is) and null otherwise.</returns>
		public virtual IMetaSchema ParentMetaSchema {
			get;
			set;
		}

		private const string CreatedInPackageIdPropertyName = "A5";

		[MetaTypeProperty("{DD547E56-6892-4288-805B-2CA16A9D0EEF}")]
		public Guid CreatedInPackageId {
			get;
			set;
		}

		/// <summary>
		/// Determines whether this item was serialized from the metadata.
		/// </summary>
		public bool IsSerializedFromMetaData {
			get {
				return _isSerializedFromMetaData;
			}
			set {
				_isSerializedFromMetaData = value;
			}
		}

		public virtual string NamePrefix {
			get {
				return string.Empty;
			}
		}
		
		#endregion

		#region Methods: Public

		/// <summary>
		/// Clone this instance.
		/// </summary>
		/// <returns>Clone instance's <see cref="object"/>.</returns>
		public abstract object Clone();

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Applies the meta data value.
		/// </summary>
		/// <param name="reader">The reader.</param>
		protected virtual void ApplyMetaDataValue(DataReader reader) {
			string reading = reader.CurrentName;
			// Keys that match none of the cases are ignored here, which leaves derived overrides
			// free to handle their own keys.
			switch (reading) {
				case UIdPropertyName:
					UId = reader.GetGuidValue();
					RealUId = UId;
					break;
				case NamePropertyName:
					// This assigns the field directly, so names loaded from metadata skip
					// CheckIsNameValidIdentifier and HandleNameChanging, unlike on the template
					// path.
					_name = reader.GetStringValue();
					break;
				case CreatedInSchemaUIdPropertyName:
					CreatedInSchemaUId = reader.GetGuidValue();
					break;
				case ModifiedInSchemaUIdPropertyName:
					ModifiedInSchemaUId = reader.GetGuidValue();
					break;
				case CreatedInPackageIdPropertyName:
					CreatedInPackageId = reader.GetGuidValue();
					break;
			}
		}

		/// <summary>
		/// Applies the template data value.
		/// </summary>
		/// <param name="reader">The reader.</param>
		protected virtual void ApplyTemplateDataValue(DataReader reader) {
			string reading = reader.CurrentName;
			switch (reading) {
				case UIdPropertyName:
					UId = reader.GetGuidValue();
					RealUId = UId;
					break;
				case NamePropertyName:
					// This uses the property setter, so template names are validated and can
					// trigger HandleNameChanging.
					Name = reader.GetStringValue();
					break;
			}
		}

		/// <summary>
		/// Completes the applying template data values.
		/// </summary>
		protected virtual void CompleteApplyingTemplateDataValues() {
		}

		/// <summary>
		/// Completes the applying meta data values.
		/// </summary>
		protected virtual void CompleteApplyingMetaDataValues() {
		}

		/// <summary>
		/// Checks the is name valid identifier.
		/// </summary>
		/// <param name="name">Name that need check.</param>
		protected virtual void CheckIsNameValidIdentifier(string name) {
			if (!StringUtilities.IsValidIdentifierOrEmpty(name)) {
				// The localized message is formatted with the rejected name.
				throw new InvalidNameException(string.Format((string)new LocalizableString("Norlelia.Core", "MetaItem.Exception.NameIsNotValidIdentifier"), name));
			}
		}

		public virtual void WriteMetaData(DataWriter writer) {
			// These are the same five keys that ApplyMetaDataValue recognizes; each value is
			// passed with Guid.Empty or null as the third argument.
			writer.WriteValue(UIdPropertyName, UId, Guid.Empty);
			writer.WriteValue(NamePropertyName, Name, null);
			writer.WriteValue(CreatedInSchemaUIdPropertyName, CreatedInSchemaUId, Guid.Empty);
			writer.WriteValue(ModifiedInSchemaUIdPropertyName, ModifiedInSchemaUId, Guid.Empty);
			writer.WriteValue(CreatedInPackageIdPropertyName, CreatedInPackageId, Guid.Empty);
		}
		public virtual void ReadMetaData(DataReader reader) {
			// The flag is set before any value is applied, so Apply overrides already see
			// IsSerializedFromMetaData as true.
			_isSerializedFromMetaData = true;
			// Reads entries until CurrentName is null or empty, which requires the reader to start
			// on the first entry. Each pass applies the current entry and then advances.
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				ApplyMetaDataValue(reader);
				reader.Read();
			}
			// Runs once after the loop, even when no entries were read.
			CompleteApplyingMetaDataValues();
		}
		
		public virtual void WriteTemplateData(DataWriter writer) {
			// Writes only the two keys that ApplyTemplateDataValue handles.
			writer.WriteValue(UIdPropertyName, UId, Guid.Empty);
			writer.WriteValue(NamePropertyName, Name, null);
		}
		
		public virtual void ReadTemplateData(DataReader reader) {
			// Stops on the same null or empty CurrentName condition as ReadMetaData, but
			// IsSerializedFromMetaData is left unchanged.
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				ApplyTemplateDataValue(reader);
				reader.Read();
			}
			CompleteApplyingTemplateDataValues();
		}

		/// <summary>
		/// Empty by default; the Name setter calls it only after an actual change.
		/// </summary>
		public virtual void HandleNameChanging(string oldName) {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Gets the name of the resource manager.
		/// </summary>
		/// <returns>The item name.</returns>
		public virtual string GetResourceManagerName() {
			// By default the item's own name serves as the resource manager name.
			return Name;
		}

		#endregion

		#region Fields: Private

		private bool _isSerializedFromMetaData;
		private const string NamePropertyName = "A2";

		#endregion

	}

	#endregion
}
