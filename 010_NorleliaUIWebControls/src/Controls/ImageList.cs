/*
 * Defines an image list control for page schemas, the collection that holds its entries, and the
 * entry type, which carries a caption and an image. Entries and the collection record which schema
 * created and last modified them, and they compare those UIds with the parent schema's UId to
 * report whether they are inherited or overridden. Metadata is read from the list into the
 * collection and then into each entry through ReadMetaData and ApplyMetaDataValue, and is written
 * back the same way with short keys. The collection passes ParentSchema and design mode down to
 * entries as they are added or inserted, and clears ParentSchema when they are removed. Each
 * entry's caption and image are registered as resources under a group path built from the list's
 * group, "Items" and the entry's UId.
 */
#define CODE_ANALYSIS

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.UI;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.UI.WebControls.Utilities.Json;
using Norlelia.UI.WebControls.Utilities.Json.Converters;

namespace Norlelia.UI.WebControls.Controls
{
	/// <summary>
	/// One image entry in an ImageList, with a localizable caption and image and schema-tracking
	/// UIds. Each entry is written to metadata as its own object, and a copy is made through the
	/// copy constructor.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.ImageListItem")]
	[PageDesigner(typeof(ImageListItemControlDesigner))]
	[DesignModeClass(DefProperty = "Caption", ResourceManager = "Norlelia.UI.WebControls", UsageType = DesignModeUsageType.Basic)]
	[DesignModeProperty(Name = "Caption", Group = "General", Position = 2, UsageType = DesignModeUsageType.Advanced, ValuesProvider = "LocalizableStringProvider", Editor = "xtype=localizabletextedit", ForeignPackageEditMode = ForeignPackageEditMode.Editable)]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeGroup(Name = "Appearance", Position = 2)]
	[DesignModeProperty(Name = "Image", Group = "General", Position = 3, UsageType = DesignModeUsageType.Advanced, Editor = "xtype=fileuploadedit")]
	[DesignModeGroup(Name = "Data", Position = 3)]
	[DesignModeGroup(Name = "Behaviour", Position = 4)]
	[DesignModeProperty(Name = "Name", Group = "General", IsRequired = true, Position = 1, UsageType = DesignModeUsageType.Advanced, MetaPropertyName = "EY3")]
	public class ImageListItem : StateManagedItem, IDesignItem, IPageSchemaControlInstance, ICloneable, IMetaItem {
		/// <summary>
		/// Metadata keys for this entry's own values. ApplyMetaDataValue matches on them when
		/// reading and WriteMetaData uses them when writing, so both must keep the same strings.
		/// </summary>
		private const string IdPropertyName = "EY1";
		private const string UidPropertyName = "EY2";
		private const string NamePropertyName = "EY3";
		private const string CreatedInSchemaUIdPropertyName = "EY4";
		private const string ModifiedInSchemaUIdPropertyName = "EY5";
		private const string CreatedInPackageIdPropertyName = "EY6";

		/// <summary>
		/// Image the copy constructor treats as the default. A source image that is the same
		/// reference is not copied.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected NorleliaImage _defaultImage;
		private AppConnection _appConnection;
		[DefaultValue("")]
		private LocalizableString _caption;
		[DefaultValue(null)]
		private LocalizableImage _image;
		/// <summary>
		/// Each "Initialized" flag marks that its paired value has been computed from ParentSchema
		/// and cached.
		/// </summary>
		private bool _isIsInheritedInitialized;
		private bool _isInherited;
		private bool _isIsOverrideInitialized;
		private bool _isOverride;
		private string _name;
		private IMetaSchema _parentSchema;
		private bool _isDesignMode;
		private bool _isSerializedFromMetaData;
		/// <summary>
		/// Fallback for Name when no name has been assigned. It is also the default passed to the
		/// writer for the name key.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultName = string.Empty;
		/// <summary>
		/// Caption text the copy constructor treats as the default. A source caption whose value
		/// equals it is not copied.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultCaption = string.Empty;

		public ImageListItem() {
		}

		/// <summary>
		/// Copies identity and schema UIds directly. Caption and image are copied as new
		/// localizable objects only when the source holds a non-default value, so the copy never
		/// shares those objects with the source. The inherited and override caches are not copied
		/// and are recomputed on first read. Example: a source caption whose value is "" matches
		/// _defaultCaption (string.Empty from its initializer), so the copy keeps a lazily created
		/// empty caption.
		/// </summary>
		public ImageListItem(ImageListItem source) {
			ID = source.ID;
			UId = source.UId;
			_name = source._name;
			if (source._caption != null && source._caption.HasValue && source._caption.Value != _defaultCaption) {
				Caption = new LocalizableString(source.Caption);
			}
			if (source._image != null && source._image.HasValue && !ReferenceEquals(source._image.Value, _defaultImage)) {
				Image = new LocalizableImage(source.Image);
			}
			CreatedInSchemaUId = source.CreatedInSchemaUId;
			ModifiedInSchemaUId = source.ModifiedInSchemaUId;
		}

		public override bool IsVisibleControl {
			get {
				return false;
			}
		}

		/// <summary>
		/// Resolved once and cached. Without a parent schema it comes from the web application
		/// state; otherwise it comes from the schema's workspace, which requires ParentSchema to be
		/// a PageSchema. Setting ParentSchema later does not re-resolve a cached value.
		/// </summary>
		public override AppConnection AppConnection {
			get {
				if (_appConnection == null) {
					_appConnection = ParentSchema == null
						? HttpContext.Current.Application["AppConnection"] as AppConnection
						: ((PageSchema)ParentSchema).SchemaManagerProvider.Workspace.AppConnection;
				}
				return _appConnection;
			}
		}

		/// <summary>
		/// The getter creates an empty caption on first access. The setter merges the new value
		/// into the existing one through LocalizableString.Merge instead of simply replacing the
		/// reference.
		/// </summary>
		public virtual LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		public virtual LocalizableImage Image {
			get {
				return _image ?? (_image = new LocalizableImage());
			}
			set {
				_image = LocalizableImage.Merge(_image, value);
			}
		}

		public string ID {
			get;
			set;
		}

		/// <summary>
		/// True when the entry was created in a schema other than its parent. Without a parent it
		/// returns false and caches nothing, so a later parent assignment is still taken into
		/// account. Once cached, the value no longer changes.
		/// </summary>
		public bool IsInherited {
			get {
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				if (ParentSchema == null) {
					return false;
				}
				_isInherited = !CreatedInSchemaUId.Equals(ParentSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		/// <summary>
		/// True only when the parent schema last modified an entry that a different schema created.
		/// Example: created in A and modified in parent B gives true; created and modified in B
		/// gives false.
		/// </summary>
		public bool IsOverride {
			get {
				if (_isIsOverrideInitialized) {
					return _isOverride;
				}
				if (ParentSchema == null) {
					return false;
				}
				_isOverride = ModifiedInSchemaUId.Equals(ParentSchema.UId) && !ModifiedInSchemaUId.Equals(CreatedInSchemaUId);
				_isIsOverrideInitialized = true;
				return _isOverride;
			}
		}

		public Guid UId {
			get;
			set;
		}

		/// <summary>
		/// The getter falls back to _defaultName and stores it in _name. Setting a name also
		/// overwrites ID, so both stay equal unless ID is set afterwards.
		/// </summary>
		public string Name {
			get {
				return _name ?? (_name = _defaultName);
			}
			set {
				ID = value;
				_name = value;
			}
		}

		public Guid CreatedInSchemaUId {
			get;
			set;
		}

		public Guid ModifiedInSchemaUId {
			get;
			set;
		}

		public IMetaSchema ParentSchema {
			get {
				return _parentSchema;
			}
			// Design-mode initialization runs only when IsDesignMode is true at the moment of
			// assignment. Outside design mode this setter leaves the schema UIds untouched.
			set {
				_parentSchema = value;
				if (IsDesignMode) {
					InitializeInnerPropertiesParentSchema();
				}
			}
		}

		public IMetaSchema ParentMetaSchema {
			get;
			set;
		}

		public Guid CreatedInPackageId {
			get;
			set;
		}

		/// <summary>
		/// Follows the owning PageControl's design mode when the owner is one. Otherwise it falls
		/// back to the locally stored flag.
		/// </summary>
		public bool IsDesignMode {
			get {
				PageControl pageControl = Owner as PageControl;
				if (pageControl == null) {
					return _isDesignMode;
				}
				return pageControl.IsDesignMode;
			}
			set {
				_isDesignMode = value;
			}
		}

		public bool IsSerializedFromMetaData {
			get {
				return _isSerializedFromMetaData;
			}
		}

		public string NamePrefix {
			get {
				return string.Empty;
			}
		}

		public void HandleNameChanging(string oldName) {
		}

		/// <summary>
		/// When the entry has no creation schema yet, it stamps the parent's UId as both creator
		/// and modifier. It then pushes design mode and parent schema into every inner property
		/// that the design-mode resolver reports for this type.
		/// </summary>
		private void InitializeInnerPropertiesParentSchema() {
			if (_parentSchema == null) {
				return;
			}
			if (GuidUtilities.IsEmpty(CreatedInSchemaUId)) {
				CreatedInSchemaUId = ModifiedInSchemaUId = _parentSchema.UId;
			}
			DesignModeClassDescriptor classDescriptor = AppConnection.DesignModeClassResolver.ResolveClass(GetType(),
				DesignModeItemKind.All, DesignModeUsageType.Advanced | DesignModeUsageType.Hidden, null, null);
			foreach (DesignModePropertyDescriptor propertyDescriptor in classDescriptor.InnerProperties) {
				IDesignItem designItem = propertyDescriptor.PropertyInfo.GetValue(this, null) as IDesignItem;
				designItem.IsDesignMode = IsDesignMode;
				designItem.ParentSchema = _parentSchema;
			}
		}

		/// <summary>
		/// Called per metadata property after the base handles it. Keys not listed here are left to
		/// the base.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case IdPropertyName:
					ID = reader.GetStringValue();
					break;
				case UidPropertyName:
					UId = reader.GetGuidValue();
					break;
				case NamePropertyName:
					Name = reader.GetStringValue();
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

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		/// <summary>
		/// Resource names are built by appending "Caption" or "Image" to the group with a "."
		/// separator. Example: the group "Items.&lt;uid&gt;" yields "Items.&lt;uid&gt;.Caption".
		/// </summary>
		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName, bool resetCachedValue) {
			Caption.SetResourceInfo(storage, resourceManagerName, StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Caption", "."), resetCachedValue);
			Image.SetResourceInfo(storage, resourceManagerName, StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Image", "."), resetCachedValue);
		}

		internal void GetLocalizableValues(ICollection<LocalizableValue> values) {
			values.Add(Caption);
			values.Add(Image);
		}

		internal void LoadLocalizableValues() {
			Caption.LoadCultureValues();
			Image.LoadCultureValues();
		}

		/// <summary>
		/// The flag is set before the base reads values, so it is already true while
		/// ApplyMetaDataValue runs for this entry.
		/// </summary>
		public override void ReadMetaData(DataReader reader) {
			_isSerializedFromMetaData = true;
			base.ReadMetaData(reader);
		}

		/// <summary>
		/// Each value is written together with its default: empty string, Guid.Empty or
		/// _defaultName.
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(IdPropertyName, ID, string.Empty);
			writer.WriteValue(UidPropertyName, UId, Guid.Empty);
			writer.WriteValue(NamePropertyName, Name, _defaultName);
			writer.WriteValue(CreatedInSchemaUIdPropertyName, CreatedInSchemaUId, Guid.Empty);
			writer.WriteValue(ModifiedInSchemaUIdPropertyName, ModifiedInSchemaUId, Guid.Empty);
			writer.WriteValue(CreatedInPackageIdPropertyName, CreatedInPackageId, Guid.Empty);
		}

		public object Clone() {
			return new ImageListItem(this);
		}
	}

	/// <summary>
	/// Ordered collection of ImageListItem that mirrors the item's schema-tracking members. It owns
	/// the attach and detach of ParentSchema for its entries.
	/// </summary>
	[PageDesigner(typeof(ImageListItemControlDesigner))]
	public class ImageListItemCollection : StateManagedCollection<ImageListItem>, IDesignItem, IContainerControl {
		private AppConnection _appConnection;
		private LocalizableString _caption;
		private bool _isIsInheritedInitialized;
		private bool _isInherited;
		private bool _isIsOverrideInitialized;
		private bool _isOverride;
		private IMetaSchema _parentSchema;
		private bool _isDesignMode;

		public ImageListItemCollection() {
		}

		/// <summary>
		/// Resolved lazily and cached, in the same way as ImageListItem.AppConnection.
		/// </summary>
		public AppConnection AppConnection {
			get {
				if (_appConnection == null) {
					_appConnection = ParentSchema == null
						? HttpContext.Current.Application["AppConnection"] as AppConnection
						: ((PageSchema)ParentSchema).SchemaManagerProvider.Workspace.AppConnection;
				}
				return _appConnection;
			}
		}

		public string ID {
			get;
			set;
		}

		public Guid UId {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		public LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		public bool IsInherited {
			get {
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				if (ParentSchema == null) {
					return false;
				}
				_isInherited = !CreatedInSchemaUId.Equals(ParentSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		public bool IsOverride {
			get {
				if (_isIsOverrideInitialized) {
					return _isOverride;
				}
				if (ParentSchema == null) {
					return false;
				}
				_isOverride = ModifiedInSchemaUId.Equals(ParentSchema.UId) && !ModifiedInSchemaUId.Equals(CreatedInSchemaUId);
				_isIsOverrideInitialized = true;
				return _isOverride;
			}
		}

		public Guid CreatedInSchemaUId {
			get;
			set;
		}

		public Guid ModifiedInSchemaUId {
			get;
			set;
		}

		public IMetaSchema ParentSchema {
			get {
				return _parentSchema;
			}
			// Unlike the item's setter, this one stamps an empty CreatedInSchemaUId with the
			// parent's UId whenever a non-null parent is set, whether or not design mode is on.
			// The cascade to inner properties and entries still happens only in design mode.
			set {
				_parentSchema = value;
				if (_parentSchema != null) {
					if (GuidUtilities.IsEmpty(CreatedInSchemaUId)) {
						CreatedInSchemaUId = ModifiedInSchemaUId = _parentSchema.UId;
					}
					if (IsDesignMode) {
						InitializeInnerPropertiesParentSchema();
					}
				}
			}
		}

		public bool IsDesignMode {
			get {
				PageControl pageControl = Owner as PageControl;
				if (pageControl == null) {
					return _isDesignMode;
				}
				return pageControl.IsDesignMode;
			}
			set {
				_isDesignMode = value;
			}
		}

		/// <summary>
		/// Propagates design mode and parent schema first to the inner properties the resolver
		/// reports, then to every entry currently in the collection.
		/// </summary>
		private void InitializeInnerPropertiesParentSchema() {
			DesignModeClassDescriptor classDescriptor = AppConnection.DesignModeClassResolver.ResolveClass(GetType(),
				DesignModeItemKind.All, DesignModeUsageType.Advanced | DesignModeUsageType.Hidden, null, null);
			foreach (DesignModePropertyDescriptor propertyDescriptor in classDescriptor.InnerProperties) {
				IDesignItem designItem = propertyDescriptor.PropertyInfo.GetValue(this, null) as IDesignItem;
				designItem.IsDesignMode = IsDesignMode;
				designItem.ParentSchema = _parentSchema;
			}
			foreach (IDesignItem item in this) {
				item.IsDesignMode = IsDesignMode;
				item.ParentSchema = _parentSchema;
			}
		}

		/// <summary>
		/// Detaches the entry at the given position from its parent schema before removing it from
		/// the base collection.
		/// </summary>
		protected virtual void Remove(int index) {
			ImageListItem item = this[index];
			if (item != null) {
				item.ParentSchema = null;
			}
			base.Remove(item);
		}

		/// <summary>
		/// Each entry gets a group path made of this group plus its UId. Example: the group "Items"
		/// and the UId u give "Items.u", so its caption resource becomes "Items.u.Caption".
		/// Changing an entry's UId therefore changes where its resources are looked up.
		/// </summary>
		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName, bool resetCachedValue) {
			foreach (ImageListItem item in this) {
				item.InitializeLocalizableValues(storage, resourceManagerName,
					StringUtilities.ConcatIfNotEmpty(new[] { resourceGroupName, item.UId.ToString() }, "."), resetCachedValue);
			}
		}

		internal void GetLocalizableValues(ICollection<LocalizableValue> values) {
			foreach (ImageListItem item in this) {
				item.GetLocalizableValues(values);
			}
		}

		internal void LoadLocalizableValues() {
			foreach (ImageListItem item in this) {
				item.LoadLocalizableValues();
			}
		}

		/// <summary>
		/// The parent is assigned before the entry enters the list. Add assigns it after; both
		/// leave the entry attached to this collection's schema.
		/// </summary>
		public override void Insert(int index, ImageListItem item) {
			item.ParentSchema = ParentSchema;
			base.Insert(index, item);
		}

		/// <summary>
		/// Clears the entry's ParentSchema before removal, so a removed entry no longer reports
		/// itself as inherited or overridden from this schema.
		/// </summary>
		public override bool Remove(ImageListItem item) {
			item.ParentSchema = null;
			return base.Remove(item);
		}

		public override void Add(ImageListItem item) {
			base.Add(item);
			item.ParentSchema = ParentSchema;
		}

		/// <summary>
		/// The uid string must parse as a Guid, or the Guid constructor throws FormatException.
		/// Because the Name setter also writes ID, ID ends up equal to name.
		/// </summary>
		public void Add(string uid, string caption, string name) {
			Add(new ImageListItem {
				UId = new Guid(uid),
				Caption = (LocalizableString)caption,
				Name = name,
				ID = name
			});
		}

		public virtual ImageListItem CreateItem() {
			return new ImageListItem();
		}

		/// <summary>
		/// Linear search that returns the first entry with a matching UId, or null when none
		/// matches.
		/// </summary>
		public ImageListItem FindByUId(Guid uid) {
			foreach (ImageListItem item in this) {
				if (item.UId.Equals(uid)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as FindByUId, but throws ItemNotFoundException with the requested UId
		/// instead of returning null.
		/// </summary>
		public ImageListItem GetByUId(Guid uid) {
			foreach (ImageListItem item in this) {
				if (item.UId.Equals(uid)) {
					return item;
				}
			}
			throw new ItemNotFoundException(
				(string)new LocalizableString("Norlelia.UI.WebControls", "ImageListItemCollection.Exception.ImageListItemNotFound"),
				new[] { uid.ToString() });
		}

		/// <summary>
		/// Name comparison uses the current culture. An empty or null name returns null without
		/// searching, and with duplicate names the first entry wins.
		/// </summary>
		public ImageListItem FindByName(string name) {
			if (string.IsNullOrEmpty(name)) {
				return null;
			}
			foreach (ImageListItem item in this) {
				if (item.Name.Equals(name, StringComparison.CurrentCulture)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Throws ItemNotFoundException for an empty name as well as for a name with no match.
		/// </summary>
		public ImageListItem GetByName(string name) {
			if (string.IsNullOrEmpty(name)) {
				throw new ItemNotFoundException(
					(string)new LocalizableString("Norlelia.UI.WebControls", "ImageListItemCollection.Exception.ImageListItemNotFound"),
					new[] { name });
			}
			foreach (ImageListItem item in this) {
				if (item.Name.Equals(name, StringComparison.CurrentCulture)) {
					return item;
				}
			}
			throw new ItemNotFoundException(
				(string)new LocalizableString("Norlelia.UI.WebControls", "ImageListItemCollection.Exception.ImageListItemNotFound"),
				new[] { name });
		}

		/// <summary>
		/// Replaces the contents. It loops while the reader is positioned on a named object, and
		/// each entry is added before its values are read. In design mode, adding stamps the
		/// parent's UId into an empty CreatedInSchemaUId, and the values read next then overwrite
		/// that stamp with the stored UIds.
		/// </summary>
		public virtual void ReadMetaData(DataReader reader) {
			Clear();
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				ImageListItem item = CreateItem();
				reader.ReadInto();
				Add(item);
				item.ReadMetaData(reader);
				reader.ReadOut();
				reader.Read();
			}
		}

		/// <summary>
		/// Entries are written as objects named by 1-based position. Example: three entries produce
		/// a1, a2 and a3. ReadMetaData does not check these names, so only the order matters.
		/// </summary>
		public virtual void WriteMetaData(DataWriter writer) {
			int index = 1;
			foreach (ImageListItem item in this) {
				writer.WriteStartObject(string.Format("a{0}", index));
				item.WriteMetaData(writer);
				writer.WriteFinishObject();
				index++;
			}
		}
	}

	/// <summary>
	/// Client-side image list control whose design-time inner property is Items. It serializes its
	/// collection to metadata and to the initial client config.
	/// </summary>
	[DesignModeProperty(Name = "Items", InnerProperty = true, UsageType = DesignModeUsageType.Basic)]
	[DefaultProperty("Items")]
	[DesignModeProperty(Name = "Caption", Group = "Appearance", Position = 1, UsageType = DesignModeUsageType.Basic, ForeignPackageEditMode = ForeignPackageEditMode.Editable)]
	[DesignModeClass(UsageType = DesignModeUsageType.Hidden, DefCaptionPrefix = "")]
	[PageDesigner(typeof(ImageListControlDesigner))]
	[InstanceOf(ClassName = "Norlelia.ImageList")]
	public class ImageList : Observable, IContainerControl {
		/// <summary>
		/// Metadata keys used by ApplyMetaDataValue and WriteMetaData. The pairs must stay in sync.
		/// </summary>
		private const string AjaxEventsPropertyName = "EX1";
		private const string ItemUIdsPropertyName = "EX2";
		private const string ItemUIdPropertyName = "EX3";
		private const string ItemsCreatedInSchemaUIdPropertyName = "EX4";
		private const string ItemsModifiedInSchemaUIdPropertyName = "EX5";
		private const string ItemsUIdPropertyName = "EX6";
		private const string ItemsIDPropertyName = "EX7";

		private ImageListItemCollection _items;
		private ImageListAjaxEvents _ajaxEvents;

		public ImageList() {
		}

		/// <summary>
		/// Copies the collection's identity, then attaches the owner and parent schema before
		/// cloning entries, so that Add passes the parent schema on to each cloned entry. Each
		/// entry is copied through ImageListItem's copy constructor.
		/// </summary>
		public ImageList(ImageList source)
			: base(source) {
			if (source._ajaxEvents != null) {
				AjaxEvents = new ImageListAjaxEvents(source._ajaxEvents);
			}
			Items.ID = source.Items.ID;
			Items.UId = source.Items.UId;
			Items.CreatedInSchemaUId = source.Items.CreatedInSchemaUId;
			Items.ModifiedInSchemaUId = source.Items.ModifiedInSchemaUId;
			Items.Clear();
			Items.Owner = this;
			Items.ParentSchema = source.ParentSchema;
			foreach (ImageListItem item in source.Items) {
				Items.Add(item.Clone() as ImageListItem);
			}
		}

		public override string XTypeName {
			get {
				return "imagelist";
			}
		}

		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		[DefaultValue(null)]
		public virtual ImageListItemCollection Items {
			// Created on first access with this control as owner. IsDesignMode on the collection
			// depends on that owner.
			get {
				if (_items == null) {
					_items = new ImageListItemCollection();
					_items.Owner = this;
				}
				return _items;
			}
		}

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public ImageListAjaxEvents AjaxEvents {
			// Created lazily. If this control already tracks view state, the new events object
			// starts tracking too, so later changes to it are recorded.
			get {
				if (_ajaxEvents == null) {
					_ajaxEvents = new ImageListAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState) {
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
			// Only the copy constructor assigns here. It rebinds the parent and owners to this
			// control so a copy does not point back at its source.
			private set {
				_ajaxEvents = value;
				_ajaxEvents.ParentControl = this;
				_ajaxEvents.InitOwners(this);
				if (IsTrackingViewState) {
					((IStateManager)_ajaxEvents).TrackViewState();
				}
			}
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				// The items block resets the collection and gives it a fresh UId and an ID of "c"
				// plus the UId's 32 hex digits. WriteMetaData writes the EX6 and EX7 keys after
				// this block, so on reading, stored values replace the generated ones.
				case ItemUIdsPropertyName:
					Items.Clear();
					Items.UId = Guid.NewGuid();
					Items.ID = "c" + Items.UId.ToString("N");
					reader.ReadInto();
					Items.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case AjaxEventsPropertyName:
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ItemsUIdPropertyName:
					Items.UId = reader.GetGuidValue();
					break;
				case ItemsIDPropertyName:
					Items.ID = reader.GetStringValue();
					break;
				case ItemsCreatedInSchemaUIdPropertyName:
					Items.CreatedInSchemaUId = reader.GetGuidValue();
					break;
				case ItemsModifiedInSchemaUIdPropertyName:
					Items.ModifiedInSchemaUId = reader.GetGuidValue();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
		}

		/// <summary>
		/// Items are registered under the group followed by "Items". Example: the group "G" gives
		/// "G.Items", and each entry then adds its own UId.
		/// </summary>
		protected override void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName, bool resetCachedValue) {
			base.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, resetCachedValue);
			Items.InitializeLocalizableValues(storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(new[] { resourceGroupName, "Items" }, "."), resetCachedValue);
		}

		/// <summary>
		/// Sends the entries to the client under "imagesConfig" through the collection's JSON
		/// converter.
		/// </summary>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("imagesConfig", new ImageListItemCollectionJsonConverter(), Items, null);
		}

		/// <summary>
		/// The items block is written before the collection's UIds, an order ApplyMetaDataValue
		/// relies on so that stored identity wins over the values it generates.
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteStartObject(ItemUIdsPropertyName);
			Items.WriteMetaData(writer);
			writer.WriteFinishObject();
			writer.WriteValue(ItemsUIdPropertyName, Items.UId, Guid.Empty);
			writer.WriteValue(ItemsIDPropertyName, Items.ID, string.Empty);
			writer.WriteValue(ItemsCreatedInSchemaUIdPropertyName, Items.CreatedInSchemaUId, Guid.Empty);
			writer.WriteValue(ItemsModifiedInSchemaUIdPropertyName, Items.ModifiedInSchemaUId, Guid.Empty);
			if (AjaxEvents != null) {
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		public override object Clone() {
			return new ImageList(this);
		}

		public override void GetLocalizableValues(ICollection<LocalizableValue> values) {
			base.GetLocalizableValues(values);
			Items.GetLocalizableValues(values);
		}

		public override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			Items.LoadLocalizableValues();
		}

		public virtual void AddItem(IDesignItem item) {
			Items.Add((ImageListItem)item);
		}

		public virtual void InsertItem(int index, IDesignItem item) {
			Items.Insert(index, (ImageListItem)item);
		}

		public virtual void RemoveItem(IDesignItem item) {
			Items.Remove((ImageListItem)item);
		}

		/// <summary>
		/// Finds the list that currently owns the entry. Moving within the same list to the same
		/// index does nothing. Otherwise the entry is removed first, so the index refers to
		/// positions after removal. Example: [x, y, z] with x moved to 2 becomes [y, z] and then
		/// [y, z, x]. Removal detaches the parent schema, and insertion attaches this list's parent
		/// schema.
		/// </summary>
		public virtual void MoveItem(int index, IDesignItem item) {
			ImageListItem listItem = (ImageListItem)item;
			ImageList ownerList = listItem.Owner as ImageList;
			int currentIndex = ownerList.Items.IndexOf(listItem);
			if (ownerList == this) {
				if (currentIndex == index) {
					return;
				}
				RemoveItem(listItem);
			} else {
				ownerList.RemoveItem(listItem);
			}
			InsertItem(index, listItem);
		}
	}
}
