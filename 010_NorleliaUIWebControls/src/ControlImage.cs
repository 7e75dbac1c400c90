/*
 * Describes where a web control's image comes from and turns that description into an image URL
 * and a content hash. The source can be an embedded localizable image, an item of an image-list
 * schema, an item of a page's image-list control, a resource manager entry, a plain URL or a
 * binary column of an entity record. Each setter that affects the hash clears the cached
 * `_imageHash`. `GetImageHash` then loads the image bytes for the current `Source`, hashes them
 * with MD5 and stores the result in the ASP.NET cache, and `GetImageUrl` appends it to the handler
 * URL. Settings are written and read as metadata under the short property names also declared in
 * the class attributes. The localization methods act only when `Source` is `Image`, and
 * `InitializeLocalizableValues` must run before `GetImageUrl` so that `ResourceName` is filled in.
 */
namespace Norlelia.UI.WebControls
{
	using System.Web;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Web.Caching;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Common;

	#region Attribute: ControlImage

	/// <include file="Help/Dictionary.xml" path="Dictionary/Engineering/Engineering[@id='controlImage']/Docs/*"/>
	[TypeConverter(typeof(ControlImageConverter))]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeProperty(Name = "Source", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ1", DefValue = ControlImageSource.None)]
	[DesignModeProperty(Name = "SchemaUId", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ3", DefValue = "00000000-0000-0000-0000-000000000000")]
	[DesignModeProperty(Name = "ItemUId", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ4", DefValue = "00000000-0000-0000-0000-000000000000")]
	[DesignModeProperty(Name = "ImageListUId", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ5", DefValue = "00000000-0000-0000-0000-000000000000")]
	[DesignModeProperty(Name = "ImageUId", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ6", DefValue = "00000000-0000-0000-0000-000000000000")]
	[DesignModeProperty(Name = "Url", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ7", DefValue = "")]
	[DesignModeProperty(Name = "ResourceManagerName", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ8", DefValue = "")]
	[DesignModeProperty(Name = "ResourceItemName", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ9", DefValue = "")]
	[DesignModeProperty(Name = "EntityPrimaryColumnValue", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ10", DefValue = "00000000-0000-0000-0000-000000000000")]
	[DesignModeProperty(Name = "UsePrimaryImageColumn", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ11", DefValue = true)]
	[DesignModeProperty(Name = "EntitySchemaColumnUId", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ12", DefValue = "00000000-0000-0000-0000-000000000000")]
	[DesignModeProperty(Name = "ImageHash", Group = "General", UsageType = DesignModeUsageType.Element,
		MetaPropertyName = "EQ13", DefValue = null)]
	public class ControlImage : ICloneable
	{
		#region Constants: Private

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='sourcePropertyName']/Docs/*"/>
		private const string SourcePropertyName = "EQ1";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='curSchemaUIdPropertyName']/Docs/*"/>
		private const string CurSchemaUIdPropertyName = "EQ2";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='schemaUIdPropertyName']/Docs/*"/>
		private const string SchemaUIdPropertyName = "EQ3";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='itemUIdPropertyName']/Docs/*"/>
		private const string ItemUIdPropertyName = "EQ4";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='imageListUIdPropertyName']/Docs/*"/>
		private const string ImageListUIdPropertyName = "EQ5";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='imageUIdPropertyName']/Docs/*"/>
		private const string ImageUIdPropertyName = "EQ6";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='urlPropertyName']/Docs/*"/>
		private const string UrlPropertyName = "EQ7";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='resourceManagerNamePropertyName']/Docs/*"/>
		private const string ResourceManagerNamePropertyName = "EQ8";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='resourceItemNamePropertyName']/Docs/*"/>
		private const string ResourceItemNamePropertyName = "EQ9";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='entityPrimaryColumnValuePropertyName']/Docs/*"/>
		private const string EntityPrimaryColumnValuePropertyName = "EQ10";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='usePrimaryImageColumnPropertyName']/Docs/*"/>
		private const string UsePrimaryImageColumnPropertyName = "EQ11";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='entitySchemaColumnUIdPropertyName']/Docs/*"/>
		private const string EntitySchemaColumnUIdPropertyName = "EQ12";

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='imageHashPropertyName']/Docs/*"/>
		private const string ImageHashPropertyName = "EQ13";

		#endregion

		#region Fields: Protected

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultImage']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected LocalizableImage _defaultImage = null;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultSource']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected ControlImageSource _defaultSource = ControlImageSource.None;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultCurSchemaUId']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultCurSchemaUId = Guid.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultSchemaUId']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultSchemaUId = Guid.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultItemUId']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultItemUId = Guid.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultImageListUId']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultImageListUId = Guid.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultImageUId']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultImageUId = Guid.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultUrl']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultUrl = string.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultResourceManagerName']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultResourceManagerName = string.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultResourceItemName']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultResourceItemName = string.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultResourceName']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultResourceName = string.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultEntityPrimaryColumnValue']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultEntityPrimaryColumnValue = Guid.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultUsePrimaryImageColumn']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected bool _defaultUsePrimaryImageColumn = true;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultSchemaColumnUId']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultEntitySchemaColumnUId = Guid.Empty;

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='defaultImageHash']/Docs/*"/>
		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultImageHash = null;

		#endregion

		#region Fields: Private

		// Embedded image used when `Source` is `Image`; it stays null until the `Image` getter
		// first creates it or a value is assigned.
		private LocalizableImage _image = null;

		///<summary>
		/// Ресурс, заголовок элемента.
		///</summary>
		private string _resourceName = string.Empty;

		// Connection set explicitly; while it is null, the `UserConnection` property falls back to
		// the one stored in the current session.
		private UserConnection _userConnection;
		
		// Selects which of the identifying properties below `GetImageHash` and `GetImageUrl` use;
		// `None` makes `IsEmpty` true.
		private ControlImageSource _source = ControlImageSource.None;
		
		///<summary>
		/// UId схемы элемента.
		///</summary>
		private Guid _schemaUId = Guid.Empty;
		
		// Only copied, written and read as metadata; neither the cache key, the hash nor the URL
		// uses it.
		private Guid _curSchemaUId = Guid.Empty;
		
		private Guid _itemUId = Guid.Empty;
		
		private Guid _imageListUId = Guid.Empty;
		
		private Guid _imageUId = Guid.Empty;
		
		// Null means "not set", so the `Url` getter returns `_defaultUrl` instead; this lets the
		// copy constructor and `WriteMetaData` compare against the default.
		private string _url = null;
		
		private string _resourceManagerName = null;
		
		private string _resourceItemName = null;
		
		private bool _usePrimaryImageColumn = true;
		
		private Guid _entityPrimaryColumnValue = Guid.Empty;
		
		private Guid _entitySchemaColumnUId = Guid.Empty;
		
		// Lazily computed hash; null means it must be recomputed on the next `ImageHash` read,
		// while an empty string is kept and means no image was found.
		private string _imageHash = null;


		#endregion

		#region Constructors: Public

		/// <include file="Help/Dictionary.xml" path="Dictionary/Base/Constructor[@id='controlImage']/Docs/*"/>
		public ControlImage() { }

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='controlImageSource']/Docs/*"/>
		public ControlImage(ControlImage source) {
			// The embedded image is copied into a new `LocalizableImage` only when it holds a
			// value, so a copy of an instance without image data keeps `_image` null and creates
			// it lazily.
			if (source._image != null && source._image.HasValue &&
					(source._image != _defaultImage)) {
				_image = new LocalizableImage(source._image);
			}
			// Each property is copied only when it differs from this new instance's default, so
			// default values go through no setter and unset strings stay null.
			if (source.Source != _defaultSource) {
				Source = source.Source;
			}
			if (source.SchemaUId != _defaultSchemaUId) {
				SchemaUId = source.SchemaUId;
			}
			if (source.CurSchemaUId != _defaultCurSchemaUId) {
				CurSchemaUId = source.CurSchemaUId;
			}
			if (source.ItemUId != _defaultItemUId) {
				ItemUId = source.ItemUId;
			}
			if (source.ImageListUId != _defaultImageListUId) {
				ImageListUId = source.ImageListUId;
			}
			if (source.ImageUId != _defaultImageUId) {
				ImageUId = source.ImageUId;
			}
			if (source.Url != _defaultUrl) {
				Url = source.Url;
			}
			if (source.ResourceManagerName != _defaultResourceManagerName) {
				ResourceManagerName = source.ResourceManagerName;
			}
			if (source.ResourceItemName != _defaultResourceItemName) {
				ResourceItemName = source.ResourceItemName;
			}
			if (source.ResourceName != _defaultResourceName) {
				ResourceName = source.ResourceName;
			}
			if (!source.EntityPrimaryColumnValue.Equals(_defaultEntityPrimaryColumnValue)) {
				EntityPrimaryColumnValue = source.EntityPrimaryColumnValue;
			}
			if (!source.EntitySchemaColumnUId.Equals(_defaultEntitySchemaColumnUId)) {
				EntitySchemaColumnUId = source.EntitySchemaColumnUId;
			}
			if (!source.UsePrimaryImageColumn.Equals(_defaultUsePrimaryImageColumn)) {
				UsePrimaryImageColumn = source.UsePrimaryImageColumn;
			}
			// Copied last on purpose: every setter above clears `_imageHash`, so assigning the
			// hash earlier would lose it. `UserConnection` is not copied, so the copy reads its
			// connection from the session unless one is assigned.
			_imageHash = source._imageHash;
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='controlImageSourceId']/Docs/*"/>
		public ControlImage(ControlImageSource source, Guid schemaUId, Guid itemUId, Guid imageListUId,
				Guid imageUId, string url, string resourceManagerName, string resourceItemName) {
			// Each assignment goes through its setter, so `_imageHash` is cleared whenever a value
			// differs from the field's current value.
			Source = source;
			SchemaUId = schemaUId;
			ItemUId = itemUId;
			ImageListUId = imageListUId;
			ImageUId = imageUId;
			Url = url;
			ResourceManagerName = resourceManagerName;
			ResourceItemName = resourceItemName;
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='controlImageSourceManagerIdEntitySchemaColumn']/Docs/*"/>
		public ControlImage(ControlImageSource source, Guid schemaUId, Guid itemUId, Guid imageListUId,
				Guid imageUId, string url, string resourceManagerName, string resourceItemName,
				Guid entityPrimaryColumnValue, Guid entitySchemaColumnUId, bool usePrimaryImageColumn) {
			// Same as the shorter overload, plus the entity-column settings that `GetImageHash`
			// and `GetImageUrl` use when `Source` is `EntityColumn`.
			Source = source;
			SchemaUId = schemaUId;
			ItemUId = itemUId;
			ImageListUId = imageListUId;
			ImageUId = imageUId;
			Url = url;
			ResourceManagerName = resourceManagerName;
			ResourceItemName = resourceItemName;
			UsePrimaryImageColumn = usePrimaryImageColumn;
			EntityPrimaryColumnValue = entityPrimaryColumnValue;
			EntitySchemaColumnUId = entitySchemaColumnUId;
		}

		#endregion

		#region Properties: Internal

		internal LocalizableImage Image {
			// Creates an empty `LocalizableImage` on first read, so callers such as
			// `InitializeLocalizableValues` never get null.
			get { return _image ?? (_image = new LocalizableImage()); }
			set {
				// Compared by reference; assigning a different image object clears the cached hash
				// so it is recomputed from the new bytes.
				if (_image == value) {
					return;
				}
				_imageHash = null;
				_image = value;
			}
		}

		#endregion

		#region Properties: Public

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='empty']/Docs/*"/>
		public static ControlImage Empty {
			// Returns a new instance on every call, so callers can change the result without
			// affecting other users of `Empty`.
			get { return new ControlImage(); }
		}

		public UserConnection UserConnection {
			get {
				// The fallback is looked up on every read and never stored in `_userConnection`,
				// so it always reflects the session of the current request.
				return _userConnection ?? HttpContext.Current.Session["UserConnection"] as UserConnection;
			}
			set {
				_userConnection = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='isEmpty']/Docs/*"/>
		public bool IsEmpty
		{
			// Only `Source` decides emptiness; an instance with identifiers set but `Source` equal
			// to `None` still counts as empty.
			get { return (Source == ControlImageSource.None); }
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/Localizing/Localizing[@id='resourceName']/Docs/*"/>
		public string ResourceName
		{
			get { return _resourceName; }
			private set { _resourceName = value; }
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='source']/Docs/*"/>
		[DefaultValue(ControlImageSource.None)]
		public ControlImageSource Source {
			get { return _source; }
			set {
				// Assigning the same value returns early so the cached hash survives; any real
				// change clears it because the hash depends on the source kind. The other
				// hash-relevant setters follow the same pattern.
				if (_source == value) {
					return;
				}
				_imageHash = null;
				_source = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='schemaUId']/Docs/*"/>
		public Guid SchemaUId {
			get { return _schemaUId; }
			set {
				if (_schemaUId == value) {
					return;
				}
				_imageHash = null;
				_schemaUId = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='curSchemaUId']/Docs/*"/>
		public Guid CurSchemaUId {
			get { return _curSchemaUId; }
			set {
				if (_curSchemaUId == value) {
					return;
				}
				_imageHash = null;
				_curSchemaUId = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='itemUId']/Docs/*"/>
		public Guid ItemUId {
			get { return _itemUId; }
			set {
				if (_itemUId == value) {
					return;
				}
				_imageHash = null;
				_itemUId = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='imageListUId']/Docs/*"/>
		public Guid ImageListUId {
			get { return _imageListUId; }
			set {
				if (_imageListUId == value) {
					return;
				}
				_imageHash = null;
				_imageListUId = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='imageUId']/Docs/*"/>
		public Guid ImageUId {
			get { return _imageUId; }
			set {
				if (_imageUId == value) {
					return;
				}
				_imageHash = null;
				_imageUId = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='url']/Docs/*"/>
		public string Url {
			// The setter does not clear the hash, and `Url` is not part of the cache key; the
			// `Url` source has no hash because `GetImageHash` finds no image for it.
			get { return _url ?? _defaultUrl; }
			set { _url = value; }
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='resourceManagerName']/Docs/*"/>
		public string ResourceManagerName {
			// A null field reads as `_defaultResourceManagerName`, so `GetImageUrl` can call
			// `Equals` on the result.
			get { return _resourceManagerName ?? _defaultResourceManagerName; }
			set {
				if (_resourceManagerName == value) {
					return;
				}
				_imageHash = null;
				_resourceManagerName = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='resourceItemName']/Docs/*"/>
		public string ResourceItemName {
			get { return _resourceItemName ?? _defaultResourceItemName; }
			set {
				if (_resourceItemName == value) {
					return;
				}
				_imageHash = null;
				_resourceItemName = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='usePrimaryImageColumn']/Docs/*"/>
		public bool UsePrimaryImageColumn {
			get { return _usePrimaryImageColumn; }
			set {
				if (_usePrimaryImageColumn == value) {
					return;
				}
				_imageHash = null;
				_usePrimaryImageColumn = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='entityPrimaryColumnValue']/Docs/*"/>
		public Guid EntityPrimaryColumnValue {
			get { return _entityPrimaryColumnValue; }
			set {
				if (_entityPrimaryColumnValue == value) {
					return;
				}
				_imageHash = null;
				_entityPrimaryColumnValue = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='schemaColumnUId']/Docs/*"/>
		public Guid EntitySchemaColumnUId {
			get { return _entitySchemaColumnUId; }
			set {
				if (_entitySchemaColumnUId == value) {
					return;
				}
				_imageHash = null;
				_entitySchemaColumnUId = value;
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='imageHash']/Docs/*"/>
		public string ImageHash {
			// Computes the hash once and keeps it, including an empty result. Assigning null
			// through the setter, or changing any hash-relevant property, forces recomputation on
			// the next read.
			get { return _imageHash ?? (_imageHash = GetImageHash()); }
			set { _imageHash = value; }
		}

		#endregion

		#region Methods: Private

		// The key is `Source` followed by the identifiers in "N" format (32 hex digits, no
		// hyphens), the resource names and the flag, joined by `StringUtilities.ConcatIfNotEmpty`
		// with ';'. Two instances with equal values therefore share one cache entry. `Url`,
		// `CurSchemaUId` and the embedded image content are not part of the key.
		private string GetControlImageCacheKey() {
			var cacheKey = StringUtilities.ConcatIfNotEmpty(new string[] {
				Source.ToString(),
				SchemaUId.ToString("N"), ItemUId.ToString("N"), ImageListUId.ToString("N"), ImageUId.ToString("N"),
				ResourceManagerName, ResourceItemName,
				EntityPrimaryColumnValue.ToString("N"), UsePrimaryImageColumn.ToString(), EntitySchemaColumnUId.ToString("N")
			}, ";");
			return cacheKey;
		}

		private string GetImageHash() {
			// The key is built before the lookup so the same string is used for the cache read and
			// for the insert at the end.
			var cacheKey = GetControlImageCacheKey();
			// Outside an HTTP request the shared cache is skipped and the hash is computed
			// directly each time `_imageHash` is null.
			if (HttpContext.Current != null) {
				var imageHash = (string)HttpContext.Current.Cache[cacheKey];
				if (imageHash != null) {
					return imageHash;
				}
			}
			// Each case below either returns an empty string early when a required identifier or
			// object is missing, or sets `image` for the common hashing step after the switch. The
			// `Url` source matches no case and ends with `image` still null.
			LocalizableImage image = null;
			switch (Source) {
				case ControlImageSource.None:
					return string.Empty;
				// Uses the lazily created embedded image; if it has no value, the check after the
				// switch returns an empty string.
				case ControlImageSource.Image: {
					image = Image;
					break;
				}
				case ControlImageSource.ImageListSchema: {
					// The schema manager is fetched before the `SchemaUId` check, so a session
					// connection is needed even when the result is empty.
					var schemaManager = (ImageListSchemaManager)UserConnection.GetSchemaManager("ImageListSchemaManager");
					if (SchemaUId.Equals(Guid.Empty)) {
						return string.Empty;
					}
					// The design instance for this connection is tried first, and the registered
					// instance is used only when no design instance is found.
					ImageListSchema imageListSchema = schemaManager.FindDesignInstance(UserConnection, SchemaUId) ??
						schemaManager.FindInstanceByUId(SchemaUId);
					if (imageListSchema == null) {
						return string.Empty;
					}
					// Reads the image of the image-list item whose UId equals `ItemUId`.
					ImageListSchemaItem imageListSchemaItem = imageListSchema.Items.GetByUId(ItemUId);
					image = imageListSchemaItem.Image;
					break;
				}
				case ControlImageSource.ImageList: {
					var pageSchemaManager = (PageSchemaManager)UserConnection.GetSchemaManager("PageSchemaManager");
					if (SchemaUId.Equals(Guid.Empty)) {
						return string.Empty;
					}
					// Opposite order to the image-list schema case: the registered page schema is
					// tried first, then the design instance for this connection.
					PageSchema pageSchema = pageSchemaManager.FindInstanceByUId(SchemaUId) ??
						pageSchemaManager.FindDesignInstance(UserConnection, SchemaUId);
					if (pageSchema == null) {
						return string.Empty;
					}
					// `ImageListUId` identifies the image-list control on the page, and `ImageUId`
					// identifies the item within that control.
					PageControl pageControl = pageSchema.FindPageControlByUId(ImageListUId);
					if (pageControl == null) {
						return string.Empty;
					}
					// The control type is not known here, so its `Items` collection is read by
					// reflection; a control without that property yields an empty hash.
					if (!ReflectionUtilities.TryGetPropertyValue(pageControl, "Items", out object value)) {
						return string.Empty;
					}
					var listItems = (IList)value;
					// Linear scan that stops at the first item whose UId equals `ImageUId`; when
					// no item matches, `image` stays null and the result is empty.
					foreach (IMetaItem metaItem in listItems) {
						if (metaItem.UId == ImageUId) {
							image = (LocalizableImage)ReflectionUtilities.GetPropertyValue(metaItem, "Image");
							break;
						}
					}
					break;
				}
				case ControlImageSource.ResourceManager: {
					// Builds the image from the resource manager and item names; whether it has a
					// value is checked after the switch.
					image = new LocalizableImage(ResourceManagerName, ResourceItemName);
					break;
				}
				case ControlImageSource.EntityColumn: {
					EntitySchemaManager schemaManager = UserConnection.EntitySchemaManager;
					if (SchemaUId.Equals(Guid.Empty)) {
						return string.Empty;
					}
					EntitySchema schema = schemaManager.FindInstanceByUId(SchemaUId);
					if (schema == null) {
						return string.Empty;
					}
					Stream stream = null;
					EntitySchemaColumn schemaColumn;
					// Either the schema's primary image column, or, when `UsePrimaryImageColumn`
					// is false, the column found by `EntitySchemaColumnUId`; an empty UId then
					// returns an empty hash.
					if (UsePrimaryImageColumn) {
						schemaColumn = schema.PrimaryImageColumn;
					} else {
						if (EntitySchemaColumnUId.Equals(Guid.Empty)) {
							return string.Empty;
						}
						schemaColumn = schema.Columns.FindByUId(EntitySchemaColumnUId);
					}
					if (schemaColumn == null) {
						return string.Empty;
					}
					// Builds a query that selects only the image column, filtered by the record's
					// primary column equal to `EntityPrimaryColumnValue`, so the reader's column 0
					// is the image value.
					var esq = new EntitySchemaQuery(schema);
					esq.AddColumn(schemaColumn.ColumnValueName);
					esq.Filters.Add(esq.CreateFilterWithParameters(FilterComparisonType.Equal,
							schema.GetDBPrimaryColumnName(), EntityPrimaryColumnValue));
					Select select = esq.GetSelectQuery(UserConnection);
					// The connection and the reader are disposed before the image is built; only
					// the copied byte array is carried out through the `MemoryStream`.
					using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
						using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
							// Only the first row is read; when no record matches, `stream` stays
							// null and the check below returns an empty string.
							if (reader.Read()) {
								object value = reader.GetValue(0);
								if (value == DBNull.Value) {
									return string.Empty;
								}
								// A database null, a non-binary value and a zero-length array all
								// count as "no image".
								if (!(value is byte[] bytes) || (bytes.Length == 0)) {
									return string.Empty;
								}
								stream = new MemoryStream(bytes);
							}
						}
					}
					if (stream == null) {
						return string.Empty;
					}
					// Decodes the bytes into an image; `NorleliaImage.FromStream` gets a stream
					// positioned at its start.
					image = new LocalizableImage(NorleliaImage.FromStream(stream));
					break;
				}
			}
			// Covers a missing item, an unmatched list entry, an unsupported source and an image
			// without data; these empty results are never put in the cache.
			if ((image == null) || !image.HasValue) {
				return string.Empty;
			}
			// The hash comes from the image bytes produced by `ToByteArray`, so equal bytes give
			// the same hash whichever source they came from.
			string hash = FileUtilities.GetMD5Hash(image.Value.ToByteArray());
			if (HttpContext.Current != null) {
				// Stored with no absolute or sliding expiration and high priority, so the entry
				// stays until `ResetCache` removes it or ASP.NET evicts it under memory pressure.
				HttpContext.Current.Cache.Insert(cacheKey, hash, null, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration,
					CacheItemPriority.High, null);
			}
			return hash;
		}

		#endregion

		#region Methods: Protected

		///<summary>
		/// Применяет одно значение, полученное из источника метаданных, к свойству объекта.
		///</summary>
		///<param name="reader">Чтец метаданных.</param>
		protected virtual void ApplyMetaDataValue(DataReader reader) {
			// Dispatches on the current metadata name. Names that match no constant are ignored,
			// so unknown entries are skipped without error.
			switch (reader.CurrentName) {
				case SourcePropertyName: {
					// Backing fields are assigned directly, bypassing the setters, so reading a
					// value never clears a hash read earlier from the same metadata.
					_source = reader.GetEnumValue<ControlImageSource>();
					break;
				}
				case CurSchemaUIdPropertyName: {
					_curSchemaUId = reader.GetGuidValue();
					break;
				}
				case SchemaUIdPropertyName: {
					_schemaUId = reader.GetGuidValue();
					break;
				}
				case ItemUIdPropertyName: {
					_itemUId = reader.GetGuidValue();
					break;
				}
				case ImageListUIdPropertyName: {
					_imageListUId = reader.GetGuidValue();
					break;
				}
				case ImageUIdPropertyName: {
					_imageUId = reader.GetGuidValue();
					break;
				}
				case UrlPropertyName: {
					_url = reader.GetStringValue();
					break;
				}
				case ResourceManagerNamePropertyName: {
					_resourceManagerName = reader.GetStringValue();
					break;
				}
				case ResourceItemNamePropertyName: {
					_resourceItemName = reader.GetStringValue();
					break;
				}
				case EntityPrimaryColumnValuePropertyName: {
					_entityPrimaryColumnValue = reader.GetGuidValue();
					break;
				}
				case EntitySchemaColumnUIdPropertyName: {
					_entitySchemaColumnUId = reader.GetGuidValue();
					break;
				}
				case UsePrimaryImageColumnPropertyName: {
					_usePrimaryImageColumn = reader.GetBoolValue();
					break;
				}
				// Restores the stored hash, so `ImageHash` can return it without loading the image
				// again as long as no setter changes a property afterwards.
				case ImageHashPropertyName: {
					_imageHash = reader.GetStringValue();
					break;
				}
			}
		}

		///<summary>
		/// Выполняет необходимое действие, завершающее применение значений из источника метаданных.
		///</summary>
		protected virtual void CompleteApplyingMetaDataValues() { }

		#endregion

		#region Methods: Internal

		// `resetCachedValue` is passed to the image's resource info. The public overload passes
		// false.
		internal virtual void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName, bool resetCachedValue) {
			// The resource name is the group name and "Image" joined with a dot; for `Image`
			// sources, `GetImageUrl` sends it as the `r` parameter.
			ResourceName = StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Image", ".");
			// Only embedded images come from resource storage, so the other sources get
			// `ResourceName` but no resource info.
			if (Source == ControlImageSource.Image) {
				Image.SetResourceInfo(storage, resourceManagerName,
					StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Image", "."), resetCachedValue);
			}
		}

		#endregion

		#region Methods: Public

		/// <include file="Help/Dictionary.xml" path="Dictionary/Localizing/Localizing[@id='clone']/Docs/*"/>
		public virtual object Clone() {
			// Uses the copy constructor, so the clone carries the same settings and cached hash
			// but no explicit `UserConnection`.
			return new ControlImage(this);
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/MetaData/MetaData[@id='writeMetaData']/Docs/*"/>
		public virtual void WriteMetaData(DataWriter writer) {
			// Reading `ImageHash` here may compute the hash, which can mean a schema lookup or a
			// database query for the `EntityColumn` source. Writing it lets `ReadMetaData` restore
			// it without recomputing.
			writer.WriteValue(ImageHashPropertyName, ImageHash, _defaultImageHash);
			// Each value is passed together with its default from the protected fields, pairing
			// with the `DefValue` entries in the class attributes.
			writer.WriteValue(SourcePropertyName, Source, _defaultSource);
			writer.WriteValue(CurSchemaUIdPropertyName, CurSchemaUId, _defaultCurSchemaUId);
			writer.WriteValue(SchemaUIdPropertyName, SchemaUId, _defaultSchemaUId);
			writer.WriteValue(ItemUIdPropertyName, ItemUId, _defaultItemUId);
			writer.WriteValue(ImageListUIdPropertyName, ImageListUId, _defaultImageListUId);
			writer.WriteValue(ImageUIdPropertyName, ImageUId, _defaultImageUId);
			// `Url` and the resource names go through their getters, so a null field is written as
			// its default.
			writer.WriteValue(UrlPropertyName, Url, _defaultUrl);
			writer.WriteValue(ResourceManagerNamePropertyName, ResourceManagerName, _defaultResourceManagerName);
			writer.WriteValue(ResourceItemNamePropertyName, ResourceItemName, _defaultResourceItemName);
			writer.WriteValue(EntityPrimaryColumnValuePropertyName, EntityPrimaryColumnValue, _defaultEntityPrimaryColumnValue);
			writer.WriteValue(EntitySchemaColumnUIdPropertyName, EntitySchemaColumnUId, _defaultEntitySchemaColumnUId);
			// `ResourceName` and the embedded image itself are not written here; the localization
			// methods handle them.
			writer.WriteValue(UsePrimaryImageColumnPropertyName, UsePrimaryImageColumn, _defaultUsePrimaryImageColumn);
		}

		///<summary>
		/// Производит чтение настроек из источника метаданных
		///</summary>
		///<param name="reader">Чтец метаданных.</param>
		public virtual void ReadMetaData(DataReader reader) {
			// Consumes entries until the reader reports an empty name. Each entry is applied
			// before the reader advances, so `ApplyMetaDataValue` always sees the current entry.
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				ApplyMetaDataValue(reader);
				reader.Read();
			}
			// Runs once after all values are applied, so overrides can act on the complete set of
			// settings.
			CompleteApplyingMetaDataValues();
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/Localizing/Localizing[@id='initializeLocalizableValues']/Docs/*"/>
		public virtual void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName) {
			// Public entry point that never forces a reset of the image's cached value.
			InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, false);
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/Localizing/Localizing[@id='getLocalizableValues']/Docs/*"/>
		public virtual void GetLocalizableValues(ICollection<LocalizableValue> values) {
			// Only an embedded image is a localizable value; the other sources add nothing to
			// `values`.
			if (Source == ControlImageSource.Image) {
				values.Add(Image);
			}
		}

		/// <include file="Help/Dictionary.xml" path="Dictionary/Localizing/Localizing[@id='loadLocalizableValues']/Docs/*"/>
		public virtual void LoadLocalizableValues() {
			// Loads the culture-specific variants of the embedded image; for any other source
			// nothing is loaded.
			if (Source == ControlImageSource.Image) {
				Image.LoadCultureValues();
			}
		}
		
		/// <include file="Help/Dictionary.xml" path="Dictionary/ControlImage/ControlImage[@id='getImageUrl']/Docs/*"/>
		public string GetImageUrl(string designSchemaManagerName = "") {
			// Fallback URL pointing to the "image not found" icon; `imgurl` starts equal to it,
			// and the comparison after the switch uses this to tell whether a real URL was built.
			string url = string.Format("./norlelia.axd?s=res&rm={0}&r={1}", "Norlelia.UI.WebControls", "imagenotfound-ico.png");
			string imgurl = url;
			// Each case replaces the fallback only when its identifiers are set. For example, an
			// `ImageListSchema` source with `SchemaUId` set gives
			// "./norlelia.axd?s=shm&sid=<SchemaUId>&r=<ItemUId>", with the GUIDs in default
			// hyphenated form.
			switch (Source) {
				case ControlImageSource.Image: {
					// Requires `ResourceName` from `InitializeLocalizableValues`; without it, the
					// `r` parameter is empty.
					if (!SchemaUId.Equals(Guid.Empty)) {
						imgurl = string.Format("./norlelia.axd?s=shm&sid={0}&r={1}", SchemaUId, ResourceName);
					}
					break;
				}
				case ControlImageSource.Url: {
					// Returns at once with no hash and no `sm` parameter; a value without "http"
					// anywhere in it is made relative, for example "img/a.png" becomes
					// "./img/a.png".
					return Url.IndexOf("http", StringComparison.Ordinal) == -1 ? "./" + Url : Url;
				}
				case ControlImageSource.ImageListSchema: {
					if (!SchemaUId.Equals(Guid.Empty)) {
						imgurl = string.Format("./norlelia.axd?s=shm&sid={0}&r={1}", SchemaUId, ItemUId);
					}
					break;
				}
				case ControlImageSource.ImageList: {
					if (!SchemaUId.Equals(Guid.Empty)) {
						imgurl = string.Format("./norlelia.axd?s=shm&sid={0}&r={1}", SchemaUId, ImageUId);
					}
					break;
				}
				case ControlImageSource.ResourceManager: {
					// Both names must be non-empty; otherwise the fallback icon URL is kept.
					if (!ResourceManagerName.Equals(string.Empty) && !ResourceItemName.Equals(string.Empty)) {
						imgurl = string.Format("./norlelia.axd?s=shm&rm={0}&r={1}", ResourceManagerName, ResourceItemName);
					}
					break;
				}
				case ControlImageSource.EntityColumn: {
					// Both the entity schema and the record identifier are required; without them,
					// the fallback is kept.
					if (!SchemaUId.Equals(Guid.Empty) && !EntityPrimaryColumnValue.Equals(Guid.Empty)) {
						// With no explicit column, the URL is built only when the primary image
						// column is used, and then the handler gets just the schema and record. An
						// explicit column UId is always sent as `sc`, whatever
						// `UsePrimaryImageColumn` says.
						if (EntitySchemaColumnUId.Equals(Guid.Empty)) {
							if (UsePrimaryImageColumn) {
								imgurl = string.Format("./norlelia.axd?s=db&sn={0}&id={1}", SchemaUId, EntityPrimaryColumnValue);
							}	
						} else {
							imgurl = string.Format("./norlelia.axd?s=db&sn={0}&id={1}&sc={2}",
								SchemaUId, EntityPrimaryColumnValue, EntitySchemaColumnUId);
						}
					}
					break;
				}
				// `None` and any source not handled above produce an empty URL rather than the
				// fallback icon.
				default:
					return string.Empty;
			}
			// The hash is appended only to a URL built from this image's settings, so the fallback
			// icon URL never carries a `t` parameter.
			if (!imgurl.Equals(url)) {
				string hashtag = ImageHash;
				if (!hashtag.Equals(string.Empty)) {
					imgurl += string.Format("&t={0}", ImageHash);
				}
			}
			// The design schema manager name is appended even to the fallback URL; the default
			// empty argument leaves the URL unchanged.
			if (!designSchemaManagerName.Equals(string.Empty)) {
				imgurl += string.Format("&sm={0}", designSchemaManagerName);
			}
			return imgurl;
		}

		/// <summary>
		/// Сбрасывает кэш хэша изображения.
		/// </summary>
		public void ResetCache() {
			// Outside an HTTP request nothing is cleared, not even `_imageHash`. Inside one, both
			// the shared cache entry and the instance's own hash are dropped, so the next
			// `ImageHash` read loads the image again.
			if (HttpContext.Current != null) {
				HttpContext.Current.Cache.Remove(GetControlImageCacheKey());
				_imageHash = null;
			}
		}

		#endregion
	}

	#endregion
}
