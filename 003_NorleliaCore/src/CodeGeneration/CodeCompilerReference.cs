namespace Norlelia.Core.CodeGeneration
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using Norlelia.Common;
	
	/// <summary>
	/// Represents external code compiler reference, that can store value and evaluate property expression, that uses stored value.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core")]
	[DesignModeGroup(Name = "General")]
	[DesignModeProperty(Name = "Name", UsageType = DesignModeUsageType.None, MetaPropertyName = NamePropertyName)]
	[DesignModeProperty(Name = "Path", UsageType = DesignModeUsageType.None, MetaPropertyName = PathPropertyName)]
	public class CodeCompilerReference : IMetaDataSerializable
	{
		#region Constants: Private

		/// <summary>
		/// Represents name of property with code compiler reference name.
		/// </summary>
		private const string NamePropertyName = "AB1";

		/// <summary>
		/// Represents name of property with code compiler reference path.
		/// </summary>
		private const string PathPropertyName = "AB2";

		#endregion

		#region Fields: Private

		private string _name;
		private string _path;
		private object _value;

		#endregion

		#region Constructors: Public

		public CodeCompilerReference() {
		}

		/// <summary>
		/// Initializes new instance of <see cref="CodeCompilerReference"/> class.
		/// </summary>
		/// <param name="path">Code compiler reference path.</param>
		public CodeCompilerReference(string path) {
			_path = path;
			_value = path;
		}

		/// <summary>
		/// Initializes new instance of <see cref="CodeCompilerReference"/> class.
		/// </summary>
		/// <param name="name">Code compiler reference name.</param>
		/// <param name="path">Code compiler reference path.</param>
		public CodeCompilerReference(string name, string path) {
			_name = name;
			_path = path;
			_value = path;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the reference name.
		/// </summary>
		public string Name {
			get {
				return _name;
			}
		}

		/// <summary>
		/// Gets the reference path.
		/// </summary>
		public string Path {
			get {
				return _path;
			}
		}

		/// <summary>
		/// Value is always kept as a string; assigned values of other types are converted.
		/// </summary>
		public Type Type {
			get {
				return typeof(string);
			}
		}

		/// <summary>
		/// Gets or sets the reference value.
		/// </summary>
		public object Value {
			get {
				return _value;
			}
			// Reference equality check only; an equal string in a different instance is still
			// assigned.
			internal set {
				if (_value == value) {
					return;
				}
				if (value != null && value.GetType() != Type) {
					// Uses the string type converter; values it cannot convert make this throw.
					_value = TypeDescriptor.GetConverter(Type).ConvertFrom(value);
				} else {
					_value = value;
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Saves reference to metadata objects.
		/// </summary>
		/// <param name="writer"><see cref="DataWriter"/></param>
		public virtual void WriteMetaData(DataWriter writer) {
			writer.WriteValue(NamePropertyName, Name, string.Empty);
			writer.WriteValue(PathPropertyName, Path, string.Empty);
		}

		/// <summary>
		/// Reads reference from metadata objects.
		/// </summary>
		/// <param name="reader"><see cref="DataReader"/></param>
		public virtual void ReadMetaData(DataReader reader) {
			// Reads properties until the current name is empty; unknown names are skipped.
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				switch (reader.CurrentName) {
					case NamePropertyName:
						_name = reader.GetStringValue();
						break;
					case PathPropertyName:
						_path = reader.GetStringValue();
						// Value follows Path so a loaded reference behaves like one built from a
						// path.
						_value = reader.GetStringValue();
						break;
				}
				reader.Read();
			}
		}

		/// <summary>
		/// Returns reference value or <paramref name="defValue"/>
		/// if it is null.
		/// </summary>
		/// <typeparam name="T">Type of value.</typeparam>
		/// <param name="defValue">Default value.</param>
		/// <returns>Reference value or <paramref name="defValue"/>.</returns>
		public T GetValue<T>(T defValue) {
			if (Value == null) {
				return defValue;
			}
			// Throws InvalidCastException when T is not string or object.
			return (T)Value;
		}
		
		/// <summary>
		/// Returns reference value or throws exception
		/// if it is null.
		/// </summary>
		/// <typeparam name="T">Type of value.</typeparam>
		/// <returns>Reference value.</returns>
		public T GetValue<T>() {
			if (Value == null) {
				throw new NullOrEmptyException(
					string.Format(new LocalizableString("Norlelia.Core",
						"CodeCompilerReference.Exception.Assembly.UnspecifiedValue"), Name));
			}
			return (T)Value;
		}
		
		#endregion
	}

	/// <summary>
	/// Keeps at most one reference per path, compared ordinally; Add, Insert and the constructor
	/// all pass through InsertItem, so duplicates are dropped silently.
	/// </summary>
	public class CodeCompilerReferenceCollection : System.Collections.ObjectModel.Collection<CodeCompilerReference>, IMetaDataSerializable
	{
		#region Constructors: Public

		/// <summary>
		/// Initializes new instance of <see cref="CodeCompilerReferenceCollection"/> class.
		/// </summary>
		public CodeCompilerReferenceCollection() {
		}

		/// <summary>
		/// Initializes new instance of <see cref="CodeCompilerReferenceCollection"/> class.
		/// </summary>
		public CodeCompilerReferenceCollection(IEnumerable<CodeCompilerReference> source) {
			if (source == null) {
				return;
			}
			foreach (var compilerReferenceItem in source) {
				// Copies name, path and value, so the new item keeps the source item's path.
				Add(new CodeCompilerReference(compilerReferenceItem.Name, compilerReferenceItem.Path) {
					Value = compilerReferenceItem.Value
				});
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Inserts a new element.
		/// </summary>
		/// <remarks>
		/// Items with an already existing path are ignored.
		/// </remarks>
		/// <param name="index">Insert position.</param>
		/// <param name="item">Object.</param>
		protected override void InsertItem(int index, CodeCompilerReference item) {
			// A null or empty path throws in FindByPath instead of being added.
			if (FindByPath(item.Path) != null) {
				return;
			}
			base.InsertItem(index, item);
		}

		#endregion

		#region IMetaDataSerializable implementation

		/// <summary>
		/// Saves reference to metadata objects.
		/// </summary>
		/// <param name="writer"><see cref="DataWriter"/></param>
		public virtual void WriteMetaData(DataWriter writer) {
			foreach (CodeCompilerReference compilerReferenceItem in this) {
				writer.WriteStartObject();
				compilerReferenceItem.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// Reads reference from metadata objects.
		/// </summary>
		/// <param name="reader"><see cref="DataReader"/></param>
		public virtual void ReadMetaData(DataReader reader) {
			// Replaces the contents; entries that repeat a path keep only the first.
			Clear();
			while (reader.ReadNextCollectionItem()) {
				var item = new CodeCompilerReference();
				reader.ReadInto();
				item.ReadMetaData(reader);
				Add(item);
				reader.ReadOut();
			}
		}

		#endregion
		
		#region Methods: Public

		/// <summary>
		/// Returns the reference by path.
		/// </summary>
		/// <returns>Reference or null if reference with specified <paramref name="path"/> not fore.</returns>
		/// <exception cref="ArgumentNullOrEmptyException"><paramref name="path"/> is null or empty.</exception>
		public CodeCompilerReference FindByPath(string path) {
			if (string.IsNullOrEmpty(path)) {
				throw new ArgumentNullOrEmptyException("path");
			}
			return this.FirstOrDefault(delegate(CodeCompilerReference reference) {
				// Throws NullReferenceException if an item has a null path.
				return reference.Path.Equals(path, StringComparison.Ordinal);
			});
		}

		/// <summary>
		/// Returns the reference by path.
		/// </summary>
		/// <returns>Reference.</returns>
		/// <exception cref="ArgumentNullOrEmptyException"><paramref name="path"/> is null or empty.</exception>
		/// <exception cref="ItemNotFoundException">Reference with specified <paramref name="path"/> not fore.</exception>
		public CodeCompilerReference GetByPath(string path) {
			if (string.IsNullOrEmpty(path)) {
				throw new ArgumentNullOrEmptyException("path");
			}
			foreach (CodeCompilerReference compilerReferenceItem in this) {
				// Unlike FindByPath, CompareOrdinal treats a null item path as an ordinary value.
				if (string.CompareOrdinal(compilerReferenceItem.Path, path) == 0) {
					return compilerReferenceItem;
				}
			}
			throw new ItemNotFoundException(
				new LocalizableString("Norlelia.Core", "Common.Exception.ItemByPathNotFound"), new [] {path});
		}

		/// <summary>
		/// Returns the reference by name.
		/// </summary>
		/// <returns>Reference or null if reference with specified <paramref name="name"/> not fore.</returns>
		/// <exception cref="ArgumentNullOrEmptyException"><paramref name="name"/> is null or empty.</exception>
		public CodeCompilerReference FindByName(string name) {
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullOrEmptyException("name");
			}
			return this.FirstOrDefault(delegate(CodeCompilerReference reference) {
				return string.Equals(reference.Name, name, StringComparison.Ordinal);
			});
		}

		/// <summary>
		/// Returns the reference by name.
		/// </summary>
		/// <returns>Reference.</returns>
		/// <exception cref="ArgumentNullOrEmptyException"><paramref name="name"/> is null or empty.</exception>
		/// <exception cref="ItemNotFoundException">Reference with specified <paramref name="name"/> not fore.</exception>
		public CodeCompilerReference GetByName(string name) {
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullOrEmptyException("name");
			}
			foreach (CodeCompilerReference compilerReferenceItem in this) {
				if (string.CompareOrdinal(compilerReferenceItem.Name, name) == 0) {
					return compilerReferenceItem;
				}
			}
			throw new ItemNotFoundException(
				new LocalizableString("Norlelia.Core", "Common.Exception.ItemByNameNotFound"), new [] {name});
		}
		
		/// <summary>
		/// Returns the reference value by name.
		/// </summary>
		/// <returns>Value or <paramref name="defValue"/> if value of the reference is null.</returns>
		/// <exception cref="ArgumentNullOrEmptyException"><paramref name="codeCompilerReferenceName"/> is null or empty.</exception>
		/// <exception cref="ItemNotFoundException">Reference with specified <paramref name="codeCompilerReferenceName"/> not fore.</exception>
		public T GetValueByName<T>(string codeCompilerReferenceName, T defValue) {
			return GetByName(codeCompilerReferenceName).GetValue(defValue);
		}
		
		/// <summary>
		/// Returns the reference value by name.
		/// </summary>
		/// <returns>Value or throws exception if reference wasn't found or value was null.</returns>
		/// <exception cref="ArgumentNullOrEmptyException"><paramref name="codeCompilerReferenceName"/> is null or empty.</exception>
		/// <exception cref="ItemNotFoundException">Reference with specified <paramref name="codeCompilerReferenceName"/> not fore.</exception>
		public T GetValueByName<T>(string codeCompilerReferenceName) {
			return GetByName(codeCompilerReferenceName).GetValue<T>();
		}
		
		/// <summary>
		/// Returns the reference value by name.
		/// </summary>
		/// <returns>Value of the reference.</returns>
		/// <exception cref="ArgumentNullOrEmptyException"><paramref name="codeCompilerReferenceName"/> is null or empty.</exception>
		/// <exception cref="ItemNotFoundException">Reference with specified <paramref name="codeCompilerReferenceName"/> not fore.</exception>
		public object GetValueByName(string codeCompilerReferenceName) {
			return GetByName(codeCompilerReferenceName).Value;
		}
		
		/// <summary>
		/// Sets the reference value by name.
		/// </summary>
		/// <exception cref="ArgumentNullOrEmptyException"><paramref name="name"/> is null or empty.</exception>
		/// <exception cref="ItemNotFoundException">Reference with specified <paramref name="name"/> not fore.</exception>
		public void SetValueByName(string name, object value) {
			GetByName(name).Value = value;
		}

		/// <summary>
		/// Sets values of the references from the properties of provided object
		/// that have the corresponding names.
		/// </summary>
		/// <param name="parsingObject">Object.</param>
		/// <exception cref="ArgumentNullException">parsingObject is null.</exception>
		public void ParseObject(object parsingObject) {
			if (parsingObject == null) {
				throw new ArgumentNullException("parsingObject");
			}
			foreach (var compilerReferenceItem in this) {
				// Every reference is overwritten, including ones whose property is absent on the
				// object.
				compilerReferenceItem.Value = ReflectionUtilities.GetPropertyValue(parsingObject, compilerReferenceItem.Name);
			}
		}

		/// <summary>
		/// Adds item if item with specified <paramref name="path"/> don't exists.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="path">Path.</param>
		public void Add(string name, string path) {
			if (FindByPath(path) == null) {
				base.Add(new CodeCompilerReference(name, path));
			}
		}
		
		#endregion
	}

}
