/*
 * Meta item for a schema's using entry, with an optional Alias stored in metadata under the
 * AliasPropertyName key. It reads and writes that alias alongside the base meta data, and the copy
 * constructor and Clone copy it. IsInherited compares the schema the item was created in with its
 * parent schema.
 */
namespace Norlelia.Core
{
	using System;
	using Norlelia.Common;

	[DesignModeClass(ResourceManager = "Norlelia.Core")]
	[DesignModeProperty(Name = "Name", IsRequired = true, CaptionResourceItem = "SchemaUsing.Name.Caption")]
	[DesignModeProperty(Name = "Alias", UsageType = DesignModeUsageType.General, MetaPropertyName = AliasPropertyName)]
	public class SchemaUsing : MetaItem
	{
		private const string AliasPropertyName = "GF1";
		private bool _isInherited;
		private bool _isIsInheritedInitialized;

		public SchemaUsing() {}
		public SchemaUsing(string path) {}

		public SchemaUsing(string alias, string path) {
			Alias = alias;
		}

		public SchemaUsing(SchemaUsing source)
			: base(source) {
			Alias = source.Alias;
		}

		public string Alias { get; set; }

		/// <summary>
		/// True when CreatedInSchemaUId is non-empty and differs from the parent schema's UId; an
		/// empty value gives false. The answer is cached once a parent exists, while with no parent
		/// false is returned uncached, so attaching a parent later recomputes it.
		/// </summary>
		public bool IsInherited {
			get {
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				if (ParentMetaSchema == null) {
					return false;
				}
				var createdInSchemaUId = CreatedInSchemaUId;
				if (!createdInSchemaUId.IsEmpty()) {
					_isInherited = !createdInSchemaUId.Equals(ParentMetaSchema.UId);
				}
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		protected override void CheckIsNameValidIdentifier(string name) {
			if (!StringUtilities.IsValidUsingName(name)) {
				throw new InvalidNameException(string.Format(new LocalizableString("Norlelia.Core", "SchemaUsing.Exception.UsingNameIsNotValid"), name));
			}
		}

		/// <summary>
		/// Base handling runs first; Alias is then set only when the reader is positioned on the
		/// alias property.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			string propertyName = reader.CurrentName;
			if (propertyName == AliasPropertyName) {
				Alias = reader.GetStringValue();
			}
		}

		#region ISchemaBuilderMetaData Members

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(AliasPropertyName, Alias, string.Empty);
		}

		#endregion

		public override object Clone() {
			return new SchemaUsing(this);
		}
	}
}
