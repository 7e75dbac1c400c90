namespace Norlelia.Core
{
	#region Using Directives

	using System;
	using System.Diagnostics.CodeAnalysis;

	#endregion

	#region Class: MetaTypePropertyAttribute

	/// <summary>
	/// <para>
	/// Initializes an instance of <see cref="MetaTypePropertyAttribute"/>
	/// and specifies unique identification for metaclass owner, ordinal number and name or
	/// source metaclass ID for property.
	/// </para>
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments",
		Justification = "В конструкторе тип параметра uid - string, а свойство UId типа Guid")]
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class MetaTypePropertyAttribute : Attribute {
		#region Constructors: Public

		/// <summary>
		/// <para>
		/// Initializes an instance of <see cref="MetaTypePropertyAttribute"/>
		/// and specifies unique identification for metaclass owner, ordinal number and name for property.
		/// </para>
		/// </summary>
		/// <param name="uid">Unique identification of metaclass owner as <see langword="string"/>.</param>
		public MetaTypePropertyAttribute(string uid) {
			// An invalid GUID string throws when the attribute is read via reflection, not at
			// compile time.
			_uid = new Guid(uid);
		}

		/// <summary>
		/// <para>
		/// Initializes an instance of <see cref="MetaTypePropertyAttribute"/>
		/// and specifies unique identification for metaclass owner, ordinal number and source metaclass ID for property.
		/// </para>
		/// </summary>
		/// <param name="uid">Unique identification of metaclass owner as <see langword="string"/>.</param>
		/// <param name="sourceCollectionId">Source metaclass ID for property as <see langword="string"/>.</param>
		public MetaTypePropertyAttribute(string uid, string sourceCollectionId) {
			// The second argument is accepted but not stored; this overload keeps only the
			// identifier.
			_uid = new Guid(uid);
		}

		/// <summary>
		/// <para>
		/// Initializes an instance of <see cref="MetaTypePropertyAttribute"/>
		/// and specifies unique identification for metaclass owner, ordinal number,
		/// resource manager name and resource item name for property.
		/// </para>
		/// </summary>
		/// <param name="uid">Unique identification of metaclass owner as <see langword="string"/>.</param>
		/// <param name="resourceManagerName">Resource manager name for property as <see langword="string"/>.</param>
		/// <param name="resourceItemName">Resource item name for property as <see langword="string"/>.</param>
		public MetaTypePropertyAttribute(string uid, string resourceManagerName, string resourceItemName) {
			// The resource names are stored as given, without any check for null or empty.
			_uid = new Guid(uid);
			_resourceManagerName = resourceManagerName;
			_resourceItemName = resourceItemName;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// <para>Gets or sets extra property flag.</para>
		/// </summary>
		public bool IsExtraProperty {
			get;
			set;
		}

		/// <summary>
		/// <para>Gets or sets user property flag.</para>
		/// </summary>
		public bool IsUserProperty {
			get;
			set;
		}

		/// <summary>
		/// Read-only once constructed; every constructor parses it from the string argument.
		/// </summary>
		private Guid _uid;

		/// <summary>
		/// <para>Gets unique identification of metaclass owner.</para>
		/// </summary>
		/// <value><para>Unique identification of metaclass owner as <see cref="Guid"/> value.</para></value>
		public Guid UId {
			get {
				return _uid;
			}
		}

		/// <summary>
		/// <para>Gets or sets default property value.</para>
		/// </summary>
		public object DefValue {
			// Holds any object, so its type is not checked against the property it decorates.
			get;
			set;
		}

		/// <summary>
		/// <para>Gets or sets property manager name.</para>
		/// </summary>
		public string Manager {
			get;
			set;
		}

		private string _resourceManagerName;

		/// <summary>
		/// <para>Gets resource manager name.</para>
		/// </summary>
		public string ResourceManagerName {
			get {
				return _resourceManagerName;
			}
		}

		private string _resourceItemName;

		/// <summary>
		/// <para>Gets resource item name.</para>
		/// </summary>
		public string ResourceItemName {
			get {
				return _resourceItemName;
			}
		}

		#endregion
	}

	#endregion
}
