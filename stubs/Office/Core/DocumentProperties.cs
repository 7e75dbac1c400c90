// Stand-in for Microsoft.Office.Core (Office shared object model): a document's custom properties kept in memory,
// the property types and the language id, with the members the Word add-in calls.
namespace Microsoft.Office.Core
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// The type of a document property's value.
	/// </summary>
	public enum MsoDocProperties
	{
		msoPropertyTypeNumber = 1,
		msoPropertyTypeBoolean = 2,
		msoPropertyTypeDate = 3,
		msoPropertyTypeString = 4,
		msoPropertyTypeFloat = 5
	}

	/// <summary>
	/// Office user interface languages.
	/// </summary>
	public enum MsoLanguageID
	{
		msoLanguageIDEnglishUS = 1033,
		msoLanguageIDRussian = 1049
	}

	/// <summary>
	/// One named property of a document.
	/// </summary>
	public class DocumentProperty
	{
		private readonly DocumentProperties _owner;

		internal DocumentProperty(DocumentProperties owner, string name, bool linkToContent, MsoDocProperties type,
				object value) {
			_owner = owner;
			Name = name;
			LinkToContent = linkToContent;
			Type = type;
			Value = value;
		}

		public string Name { get; set; }

		public bool LinkToContent { get; private set; }

		public MsoDocProperties Type { get; private set; }

		public object Value { get; set; }

		public void Delete() {
			_owner.Remove(this);
		}
	}

	/// <summary>
	/// A document's custom properties, found by name.
	/// </summary>
	public class DocumentProperties : IEnumerable
	{
		private readonly List<DocumentProperty> _properties = new List<DocumentProperty>();

		public int Count {
			get { return _properties.Count; }
		}

		/// <summary>
		/// The property with the name; an unknown name throws, as the host does.
		/// </summary>
		public DocumentProperty this[object index] {
			get {
				if (index is int) {
					return _properties[(int)index - 1];
				}
				DocumentProperty property = _properties.Find(item => item.Name == (string)index);
				if (property == null) {
					throw new ArgumentException("Invalid property name: " + index);
				}
				return property;
			}
		}

		/// <summary>
		/// Adds a property; a name already present throws, as the host does.
		/// </summary>
		public DocumentProperty Add(string name, bool linkToContent, object type = null, object value = null,
				object linkSource = null) {
			if (_properties.Exists(item => item.Name == name)) {
				throw new ArgumentException("A property with this name already exists: " + name);
			}
			var property = new DocumentProperty(this, name, linkToContent,
				type is MsoDocProperties ? (MsoDocProperties)type : MsoDocProperties.msoPropertyTypeString, value);
			_properties.Add(property);
			return property;
		}

		internal void Remove(DocumentProperty property) {
			_properties.Remove(property);
		}

		public IEnumerator GetEnumerator() {
			return _properties.ToArray().GetEnumerator();
		}
	}
}
