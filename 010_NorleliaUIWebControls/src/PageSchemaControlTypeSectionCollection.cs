using System;
using System.Configuration;

namespace Norlelia.UI.WebControls
{
    /// <summary>
    /// Коллекция соответствия типов схемам пользовательских контролов.
    /// </summary>
    public class PageSchemaControlTypeSectionCollection : ConfigurationElementCollection
    {

        /// <summary>
        /// Возвращает имя конфигурации атрибута пользовательского контрола.
        /// </summary>
        protected override String ElementName
        {
            get
            {
                // With BasicMap, this is the tag name each entry uses in the configuration file;
                // renaming it stops existing files from loading their entries.
                return "pageSchemaControlType";
            }
        }

        /// <summary>
        /// Возвращает или задает элемент конфигурации содержащий сопоставления по схеме пользовательского контрола.
        /// </summary>
        /// <param name="name">Имя схемы пользовательского контрола.</param>
        /// <returns>Элемент конфигурации содержащий сопоставления по схеме пользовательского контрола.</returns>
        public new PageSchemaControlTypeConfigurationElement this[String name]
        {
            get
            {
                return (PageSchemaControlTypeConfigurationElement)BaseGet(name);
            }

            set
            {
                // Replacing by key: an existing entry with this schema name is removed first, so
                // the setter adds or overwrites and never leaves two entries with one name.
                ConfigurationElement element = BaseGet(name);
                if (element != null)
                {
                    BaseRemove(element);
                }
                BaseAdd(value);
            }
        }

        /// <summary>
        /// Тип доступа к коллекции.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMap means entries are listed directly under the collection tag, without
                // add, remove or clear tags.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        /// <summary>
        /// Возвращает или задает элемент конфигурации содержащий сопоставления по схеме пользовательского контрола.
        /// </summary>
        /// <param name="index">Индекс элемента содержащий сопоставления по схеме пользовательского контрола.</param>
        /// <returns>Элемент конфигурации сопоставления по схеме пользовательского контрола.</returns>
        public PageSchemaControlTypeConfigurationElement this[Int32 index]
        {
            get
            {
                return (PageSchemaControlTypeConfigurationElement)BaseGet(index);
            }

            set
            {
                // Position replace: the old entry at this index is removed, then the new one is
                // inserted at the same index, so the others keep their positions.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Создает новый элемент.
        /// </summary>
        /// <returns>Элемент конфигурации сопоставления по схеме пользовательского контрола.</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new PageSchemaControlTypeConfigurationElement();
        }

        /// <summary>
        /// Получает ключи коллекции.
        /// </summary>
        /// <param name="element">Элемент коллекции.</param>
        /// <returns>Ключ сопоставления по схеме пользовательского контрола.</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // The schema name is the key for lookup, replacement and duplicate detection; the cast
            // assumes every element was made by CreateNewElement.
            return (element as PageSchemaControlTypeConfigurationElement).Name;
        }
    }
}
