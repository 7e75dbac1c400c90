namespace Norlelia.Core
{
	using System.Collections.Generic;
	using Norlelia.Common;

	/// <summary>
	/// Дизайнтайм представление коллекции схем серверных методов.
	/// </summary>
	/// <seealso cref="Norlelia.Core.FactoryMetaItemCollection{T}" />
	[MetaType("{24D60ABB-E6E6-4e79-8A6E-58387F1C87C5}")]
	public class SchemaMethodCollection : FactoryMetaItemCollection<SchemaMethod>
	{
		#region Fields : Private

		/// <summary>
		/// Коллекция ссылок на внешние зависимости, указанные на схеме.
		/// </summary>
		private CodeGeneration.CodeCompilerReferenceCollection _references;

		#endregion
		
		#region Contructors : Public

		/// <summary>
		/// Инициализирует экземпляр коллекции.
		/// </summary>
		public SchemaMethodCollection() {
		}

		/// <summary>
		/// Инициализирует новый экземпляр объекта <see cref="SchemaMethodCollection"/>
		/// как копию указанного экземпляра.
		/// </summary>
		/// <param name="source">Исходный объект <see cref="SchemaMethodCollection"/> для копирования.</param>
		public SchemaMethodCollection(SchemaMethodCollection source) {
			// Each method is cloned, so changing the copy does not affect the source items;
			// References is not copied.
			foreach (SchemaMethod method in source) {
				Add((SchemaMethod) method.Clone());
			}
		}

		#endregion

		#region Properties : Public

		/// <summary>
		/// Коллекция ссылок на внешние зависимости, указанные на схеме.
		/// </summary>
		public CodeGeneration.CodeCompilerReferenceCollection References {
			get {
				return _references ?? (_references = new CodeGeneration.CodeCompilerReferenceCollection());
			}
		}

		#endregion
		
		#region Methods : Internal

		/// <summary>
		/// Устанавливает информацию о хранилище ресурсов.
		/// </summary>
		/// <param name="storage">Хранилище ресурсов.</param>
		/// <param name="resourceManagerName">Имя менеджера ресурсов.</param>
		/// <param name="resourceGroupName">Группа ресурсов.</param>
		/// <param name="resetCachedValues">Сбросить кешированные значения.</param>
		internal void InitializeLocalizableValues(IResourceStorage storage,
				string resourceManagerName, string resourceGroupName, bool resetCachedValues = false) {
			foreach (SchemaMethod item in this) {
				// Each method's resource group is the parent group plus "." plus the method name,
				// e.g. "Schema1.Methods" and "Run" give "Schema1.Methods.Run".
				item.InitializeLocalizableValues(storage, resourceManagerName,
						resourceGroupName + "." + item.Name, resetCachedValues);
			}
		}

		/// <summary>
		/// Перенаправляет мета элементы в указанную коллекцию <paramref name="metaItems"/>.
		/// </summary>
		/// <param name="metaItems">Добавляемая коллекция.</param>
		internal void GetMetaItems(ICollection<IMetaItem> metaItems) {
			foreach (SchemaMethod item in this) {
				item.GetMetaItems(metaItems);
			}
		}

		/// <summary>
		/// Перенаправляет локализуемые значения в список <paramref name="values"/>.
		/// </summary>
		/// <param name="values">Список параметров.</param>
		internal void GetLocalizableValues(ICollection<LocalizableValue> values) {
			foreach (SchemaMethod item in this) {
				item.GetLocalizableValues(values);
			}
		}

		/// <summary>
		/// Загружает все локализуемые значения в кешированные.
		/// </summary>
		internal void LoadLocalizableValues() {
			LoadLocalizableValues(GeneralResourceStorage.Cultures);
		}

		/// <summary>
		/// Загружает все локализуемые значения в кешированные для набора пользовательских культур.
		/// </summary>
		/// <param name="culturesInfo">Набор пользовательских культур.</param>
		internal void LoadLocalizableValues(IEnumerable<System.Globalization.CultureInfo> culturesInfo) {
			foreach (SchemaMethod sourceItem in this) {
				sourceItem.LoadLocalizableValues(culturesInfo);
			}
		}
		#endregion

		#region Methods : Public
		
		/// <summary>
		/// Выполняет поиск метода по заголовку.
		/// </summary>
		/// <param name="caption">Заголовок метода.</param>
		/// <returns>Схема метода.</returns>
		public SchemaMethod FindByCaption(string caption) {
			foreach (SchemaMethod item in this) {
				// Comparison is ordinal and case-sensitive on the caption converted to a string;
				// the first match wins, and null is returned when nothing matches.
				if (string.CompareOrdinal((string)item.Caption, caption) == 0) {
					return item;
				}
			}
			return null;
		}

		#endregion
	}
}
