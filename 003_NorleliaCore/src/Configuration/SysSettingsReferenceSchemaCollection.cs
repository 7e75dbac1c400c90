/*
 * Keeps the reference-schema links of a system setting, defines the entity schema for the
 * SysSchemaSource table, and provides the entity class that reads and writes that table's columns.
 * In the collection, every add passes through InsertItem, which rejects a second item with the
 * same ReferenceSchemaUId and stamps the item with the parent setting's Id; removing or clearing
 * items resets that Id to Guid.Empty. ParentSysSettings must be assigned before items are added,
 * because InsertItem reads its Id. The schema builds the Name, Source and SysSchema columns, and
 * CreateEntity returns the matching SysSchemaSource entity.
 */
using System;
using System.Collections.ObjectModel;
using Norlelia.Common;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Configuration
{
	#region Class: SysSettingsReferenceSchemaCollection

	public class SysSettingsReferenceSchemaCollection : ObservableCollection<SysSettingsReferenceSchema>
	{
		private UserConnection _userConnection;
		private SysSettings _parentSysSettings;

		public SysSettingsReferenceSchemaCollection(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		/// <summary>
		/// The parent is copied before the loop because each Add runs InsertItem, which needs
		/// ParentSysSettings.Id to stamp the copied items.
		/// </summary>
		public SysSettingsReferenceSchemaCollection(SysSettingsReferenceSchemaCollection source) {
			_userConnection = source._userConnection;
			_parentSysSettings = source._parentSysSettings;
			foreach (var newSysSettingsReferenceSchema in source) {
				Add(newSysSettingsReferenceSchema);
			}
		}

		internal virtual SysSettings ParentSysSettings {
			get => _parentSysSettings;
			// Reassigning the parent restamps every item already in the collection, so each
			// SysSettingsId follows the current owner.
			set {
				_parentSysSettings = value;
				foreach (var newSysSettingsReferenceSchema in this) {
					newSysSettingsReferenceSchema.SysSettingsId = _parentSysSettings.Id;
				}
			}
		}

		protected override void InsertItem(int index, SysSettingsReferenceSchema item) {
			// The duplicate check runs before the insert, so a repeated UId raises
			// ItemAlreadyExistException and leaves the collection unchanged.
			if (FindByReferenceSchemaUId(item.ReferenceSchemaUId) != null) {
				throw new ItemAlreadyExistException(item.ReferenceSchemaUId.ToString());
			}
			item.SysSettingsId = ParentSysSettings.Id;
			base.InsertItem(index, item);
		}

		protected override void ClearItems() {
			// Each item is detached by clearing its SysSettingsId before the base class empties
			// the list.
			foreach (SysSettingsReferenceSchema newSysSettingsReferenceSchema in this) {
				newSysSettingsReferenceSchema.SysSettingsId = Guid.Empty;
			}
			base.ClearItems();
		}

		protected override void RemoveItem(int index) {
			// The item is read through its index before the base removal, while that index still
			// points to it.
			this[index].SysSettingsId = Guid.Empty;
			base.RemoveItem(index);
		}

		/// <summary>
		/// Only the incoming item is stamped with the parent Id, and this happens after the base
		/// class has put it in place.
		/// </summary>
		protected override void SetItem(int index, SysSettingsReferenceSchema item) {
			base.SetItem(index, item);
			item.SysSettingsId = ParentSysSettings.Id;
		}

		/// <summary>
		/// Equality ignores order, so {A, B} equals {B, A}. Equal counts plus each of the other
		/// collection's UIds being present here is enough, because InsertItem keeps UIds unique
		/// within a collection.
		/// </summary>
		public override bool Equals(object obj) {
			var sysSettingsReferenceSchemaCollection = obj as SysSettingsReferenceSchemaCollection;
			if (sysSettingsReferenceSchemaCollection == null) {
				return false;
			}
			if (sysSettingsReferenceSchemaCollection.Count != Count) {
				return false;
			}
			if (Count == 0) {
				return true;
			}
			for (var i = 0; i < Count; i++) {
				if (FindByReferenceSchemaUId(sysSettingsReferenceSchemaCollection[i].ReferenceSchemaUId) == null) {
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// The new link gets a fresh Id. Add sends it through InsertItem, which throws
		/// ItemAlreadyExistException if this UId is already present.
		/// </summary>
		public SysSettingsReferenceSchema AddReferenceSchema(Guid referenceSchemaUId) {
			var sysSettingsReferenceSchema = new SysSettingsReferenceSchema(_userConnection) {
				Id = Guid.NewGuid(),
				ReferenceSchemaUId = referenceSchemaUId
			};
			Add(sysSettingsReferenceSchema);
			return sysSettingsReferenceSchema;
		}

		/// <summary>
		/// The duplicate check in InsertItem compares the ReferenceSchemaUId the item holds after
		/// this initializer has run.
		/// </summary>
		public SysSettingsReferenceSchema AddReferenceSchema(EntitySchema referenceSchema) {
			var sysSettingsReferenceSchema = new SysSettingsReferenceSchema(_userConnection) {
				Id = Guid.NewGuid(),
				ReferenceSchema = referenceSchema
			};
			Add(sysSettingsReferenceSchema);
			return sysSettingsReferenceSchema;
		}

		public void AddReferenceSchema(SysSettingsReferenceSchema sysSettingsReferenceSchema) {
			Add(sysSettingsReferenceSchema);
		}

		public void RemoveByReferenceSchemaUId(Guid referenceSchemaUId) {
			// Only the first match is removed. The method returns right after Remove, so the
			// foreach never steps on after the collection has changed, which would throw
			// InvalidOperationException.
			foreach (SysSettingsReferenceSchema newSysSettingsReferenceSchema in this) {
				if (newSysSettingsReferenceSchema.ReferenceSchemaUId.Equals(referenceSchemaUId)) {
					Remove(newSysSettingsReferenceSchema);
					return;
				}
			}
			// The UId is formatted with "B", which puts it in braces, and ToUpper makes its hex
			// digits upper case.
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"SysSettingsReferenceSchemaCollection.Exception.ItemNotFoundBy.ReferenceSchemaUId"),
				referenceSchemaUId.ToString("B").ToUpper());
		}

		public bool ContainsReferenceSchema(Guid referenceSchemaUId) {
			foreach (SysSettingsReferenceSchema sysSettingsReferenceSchema in this) {
				if (referenceSchemaUId.Equals(sysSettingsReferenceSchema.ReferenceSchemaUId)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The match uses referenceSchema.UId, so a null argument throws as soon as the loop
		/// reaches its first item.
		/// </summary>
		public bool ContainsReferenceSchema(EntitySchema referenceSchema) {
			foreach (SysSettingsReferenceSchema sysSettingsReferenceSchema in this) {
				if (referenceSchema.UId.Equals(sysSettingsReferenceSchema.ReferenceSchemaUId)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null when nothing matches; InsertItem depends on this to detect duplicates.
		/// </summary>
		public SysSettingsReferenceSchema FindByReferenceSchemaUId(Guid referenceSchemaUId) {
			foreach (SysSettingsReferenceSchema sysSettingsReferenceSchema in this) {
				if (referenceSchemaUId.Equals(sysSettingsReferenceSchema.ReferenceSchemaUId)) {
					return sysSettingsReferenceSchema;
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as FindByReferenceSchemaUId, but a miss throws ItemNotFoundException instead
		/// of returning null.
		/// </summary>
		public SysSettingsReferenceSchema GetByReferenceSchemaUId(Guid referenceSchemaUId) {
			foreach (SysSettingsReferenceSchema sysSettingsReferenceSchema in this) {
				if (referenceSchemaUId.Equals(sysSettingsReferenceSchema.ReferenceSchemaUId)) {
					return sysSettingsReferenceSchema;
				}
			}
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"SysSettingsReferenceSchemaCollection.Exception.ItemNotFoundBy.ReferenceSchemaUId"),
				referenceSchemaUId.ToString("B").ToUpper());
		}

		/// <summary>
		/// Compares each item's ReferenceSchema.Name ordinally, which is case-sensitive, and
		/// returns null when nothing matches.
		/// </summary>
		public SysSettingsReferenceSchema FindByReferenceSchemaName(string referenceSchemaName) {
			foreach (SysSettingsReferenceSchema sysSettingsReferenceSchema in this) {
				if (string.Equals(sysSettingsReferenceSchema.ReferenceSchema.Name, referenceSchemaName, StringComparison.Ordinal)) {
					return sysSettingsReferenceSchema;
				}
			}
			return null;
		}

		public virtual SysSettingsReferenceSchema GetByReferenceSchemaName(string referenceSchemaName) {
			// A null or empty name is rejected before any item's ReferenceSchema is read.
			if (string.IsNullOrEmpty(referenceSchemaName)) {
				throw new ArgumentNullOrEmptyException("name");
			}
			foreach (SysSettingsReferenceSchema sysSettingsReferenceSchema in this) {
				if (string.Equals(sysSettingsReferenceSchema.ReferenceSchema.Name, referenceSchemaName, StringComparison.Ordinal)) {
					return sysSettingsReferenceSchema;
				}
			}
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
				"SysSettingsReferenceSchemaCollection.Exception.ItemNotFoundBy.ReferenceSchemaName"),
				referenceSchemaName);
		}

	}
	#endregion
	#region Class: SysSchemaSourceSchema

	public class SysSchemaSourceSchema : SysBaseEntitySchema
	{
		public SysSchemaSourceSchema(EntitySchemaManager entitySchemaManager)
		: base(entitySchemaManager) {
		}
		
		public SysSchemaSourceSchema(SysSchemaSourceSchema source)
			: base(source) {
		}

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// CreatedInSchemaUId and ModifiedInSchemaUId on every column below repeat this
			// schema's UId.
			UId = new Guid("{E527F0BA-2048-4f2d-A99D-C50D87B280C9}");
			Name = "SysSchemaSource";
			ParentSchemaUId = new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}");
		}

		protected override void InitializePrimaryDisplayColumn() {
			base.InitializePrimaryDisplayColumn();
			// The Name column becomes the primary display column, and InitializeColumns later adds
			// this same column object to Columns.
			PrimaryDisplayColumn = CreateNameColumn();
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(PrimaryDisplayColumn);
			Columns.Add(CreateSourceColumn());
			Columns.Add(CreateSysSchemaColumn());
		}

		protected virtual EntitySchemaColumn CreateNameColumn() {
			// Text column that is required at application level.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{2559CBA5-274F-45e3-83DC-65A89D0D4AF6}"),
				Name = "Name",
				RequirementType = EntitySchemaColumnRequirementType.ApplicationLevel,
				CreatedInSchemaUId = new Guid("E527F0BA-2048-4f2d-A99D-C50D87B280C9"),
				ModifiedInSchemaUId = new Guid("E527F0BA-2048-4f2d-A99D-C50D87B280C9"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateSourceColumn() {
			// Binary column holding the source content.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Binary")) {
				UId = new Guid("{0395193D-8C5E-440c-8D5C-BA3058E96644}"),
				Name = "Source",
				CreatedInSchemaUId = new Guid("E527F0BA-2048-4f2d-A99D-C50D87B280C9"),
				ModifiedInSchemaUId = new Guid("E527F0BA-2048-4f2d-A99D-C50D87B280C9"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateSysSchemaColumn() {
			// Lookup to the schema whose UId is given here, resolved through
			// SystemEntitySchemaManager. It is indexed and marked IsCascade.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}"),
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				UId = new Guid("{11AC8FD8-EBB8-4845-8E58-83CC40F143A7}"),
				Name = "SysSchema",
				IsIndexed = true,
				IsCascade = true,
				CreatedInSchemaUId = new Guid("E527F0BA-2048-4f2d-A99D-C50D87B280C9"),
				ModifiedInSchemaUId = new Guid("E527F0BA-2048-4f2d-A99D-C50D87B280C9"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// Ties the schema to its entity class, so entities created from this schema are
		/// SysSchemaSource instances.
		/// </summary>
		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysSchemaSource(userConnection);
		}

		public override object Clone() {
			return new SysSchemaSourceSchema(this);
		}
	}
	#endregion

	#region Class: SysSchemaSource

	public class SysSchemaSource : SysBaseEntity
	{
		public SysSchemaSource(UserConnection userConnection)
			: base(userConnection) {
			// SchemaName links the entity to the schema whose Name is set in
			// SysSchemaSourceSchema.InitializeProperties.
			SchemaName = "SysSchemaSource";
		}

		public SysSchemaSource(SysSchemaSource source) : base(source) { }

		public string Name {
			get {
				return GetTypedColumnValue<string>("Name");
			}
			set { SetColumnValue("Name", value); }
		}

		public Guid SysSchemaId {
			get {
				return GetTypedColumnValue<Guid>("SysSchemaId");
			}
			// Clearing the cached SysSchema makes the next read of SysSchema fetch the lookup
			// entity for the new Id, not the old one.
			set {
				SetColumnValue("SysSchemaId", value);
				_sysSchema = null;
			}
		}

		private SysSchema _sysSchema;

		public SysSchema SysSchema {
			get {
				// The lookup entity is cached after the first read. If the cast yields null,
				// nothing is cached, so the next read tries again.
				return _sysSchema ?? (_sysSchema =
					LookupColumnEntities.GetEntity("SysSchema") as SysSchema);
			}
		}

		public override object Clone() {
			return new SysSchemaSource(this);
		}
	}
	#endregion
}
