namespace Norlelia.Common
{
	using System;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	/// <summary>
	/// Базовый класс, описывающий ресурс (<see cref="ResourceItem"/>) или группу ресурсов
	/// (<see cref="ResourceGroup"/>).
	/// </summary>
	public abstract class BaseResource: IXmlSerializable, IMetaDataSerializable
	{

		internal const string ItemElement = "Item";
		protected const string ResourceItemSeparator = ".";
		protected const string IdAttribute = "Id";
		protected const string NameAttribute = "Name";
		protected const string ValueAttribute = "Value";
		protected const string TypeAttribute = "Type";
		protected const string FilePathAttribute = "FilePath";
		protected const string GroupAttribute = "Group";
		protected const string ItemsElement = "Items";
		protected const string GroupsElement = "Groups";
		protected const string ResourcesElement = "Resources";
		protected const string FileExtensionAttribute = "FileExtension";
		protected const string ImageContentTypeAttribute = "ContentType";
		/// <summary>
		/// Each derived value is cached behind a flag, and setting its source clears the flag.
		/// Changing a parent's Name or FilePath does not reset the cached values in children.
		/// </summary>
		private ResourceGroup _parentGroup;
		private string _name;
		private bool _isActualNameInitialized;
		private string _actualName;
		private ResourceItemType _itemType;
		private bool _isActualItemTypeInitialized;
		private ResourceItemType _actualItemType;
		private string _filePath;
		private bool _isActualFilePathInitialized;
		private string _actualFilePath;

		#region Methods: Public

		/// <summary>
		/// Чтение данных из бинарной репрезентации ресурсов.
		/// </summary>
		public abstract void ReadMetaData(DataReader reader);

		/// <summary>
		/// Запись данных в бинарную репрезентацию ресурсов.
		/// </summary>
		public abstract void WriteMetaData(DataWriter writer);

		/// <summary>
		/// Читает XML данные из ресурса.
		/// </summary>
		public abstract void ReadXml(XmlReader reader);

		/// <summary>
		/// Записывает XML данные в ресурс.
		/// </summary>
		public abstract void WriteXml(XmlWriter writer);

		#endregion

		#region Properties: Internal

		internal virtual ResourcePackage Package { get; set; }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Родительская группа.
		/// </summary>
		public ResourceGroup ParentGroup {
			get { return _parentGroup; }
			internal set {
				_parentGroup = value;
				// Resets only the cached name; cached item type and file path keep the old
				// parent's values.
				_isActualNameInitialized = false;
			}
		}

		/// <summary>
		/// Имя ресурса.
		/// </summary>
		public string Name {
			get { return _name; }
			set {
				_name = value;
				_isActualNameInitialized = false;
			}
		}

		/// <summary>
		/// Полное имя ресурса с учетом имен родительских групп.
		/// </summary>
		public string ActualName {
			// Example: parent ActualName "Common", Name "Title" gives "Common.Title"; empty parts
			// are skipped by ConcatIfNotEmpty.
			get {
				if (_isActualNameInitialized) {
					return _actualName;
				}
				// Если группа ресурсов не указана, то ActualName должно быть равно Name.
				_actualName = ParentGroup == null ? Name : new[] { ParentGroup.ActualName, Name }.ConcatIfNotEmpty(ResourceItemSeparator);
				_isActualNameInitialized = true;
				return _actualName;
			}
		}
		
		/// <summary>
		/// Тип ресурса.
		/// </summary>
		public ResourceItemType ItemType {
			get { return _itemType; }
			set {
				_itemType = value;
				_isActualItemTypeInitialized = false;
			}
		}

		/// <summary>
		/// Расширение файла ресурса
		/// </summary>
		public string FileExtension { get; set; }
		
		/// <summary>
		/// Тип изображения
		/// </summary>
		public NorleliaImageContentType ContentType { get; set; }

		/// <summary>
		/// Type inherited through groups: the first non-None ItemType walking up, otherwise None.
		/// </summary>
		public ResourceItemType ActualItemType {
			get {
				if (_isActualItemTypeInitialized) {
					return _actualItemType;
				}
				// Тип ресурса указан для ресурса.
				if (ItemType != ResourceItemType.None) {
					_actualItemType = ItemType;
				}
				// Ресурс есть в группе - берем тип группы.
				else if (ParentGroup != null) {
					_actualItemType = ParentGroup.ActualItemType;
				}
				// Тип не указан.
				else {
					_actualItemType = ResourceItemType.None;
				}
				_isActualItemTypeInitialized = true;
				return _actualItemType;
			}
		}

		/// <summary>
		/// Путь к файлу ресурса.
		/// </summary>
		public string FilePath {
			get { return _filePath; }
			set {
				_filePath = value;
				_isActualFilePathInitialized = false;
			}
		}

		/// <summary>
		/// Путь к файлу ресурса с учетом путей родительских групп.
		/// Значение вычислется в процессе обращения к свойству (вычисляется один раз).
		/// </summary>
		public string ActualFilePath {
			get {
				if (_isActualFilePathInitialized) {
					return _actualFilePath;
				}
				// An empty FilePath counts as unset and falls back to the parent's resolved path.
				if (!string.IsNullOrEmpty(FilePath)) {
					_actualFilePath = FilePath;
				} else if (ParentGroup != null) {
					_actualFilePath = ParentGroup.ActualFilePath;
				} else {
					_actualFilePath = null;
				}
				_isActualFilePathInitialized = true;
				return _actualFilePath;
			}
			// Setting this overrides resolution and pins the value until FilePath is assigned
			// again.
			protected set {
				_actualFilePath = value;
				_isActualFilePathInitialized = true;
			}
		}

		#endregion

		#region IXmlSerializable Members

		public virtual XmlSchema GetSchema() {
			return null;
		}

		#endregion
	}
}
