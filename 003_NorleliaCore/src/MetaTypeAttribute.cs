namespace Norlelia.Core
{
	#region Using Directives

	using System;
	using System.Diagnostics.CodeAnalysis;

	#endregion

	#region Class: MetaTypeAttribute

	/// <summary>
	/// <para>
	/// Initializes an instance of <see cref="MetaTypeAttribute"/>
	/// and specifies unique identification for class.
	/// </para>
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments",
		Justification = "В конструкторе тип параметра uid - string, а свойство UId типа Guid")]
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class MetaTypeAttribute : Attribute {
		#region Constructors: Public

		/// <summary>
		/// <para>
		/// Initializes an instance of <see cref="MetaTypeAttribute"/>
		/// and specifies unique identification for class.
		/// </para>
		/// </summary>
		/// <param name="uid">Unique identification of metaclass as <see langword="string"/>.</param>
		public MetaTypeAttribute(string uid) {
			// Throws FormatException at attribute construction if the string is not a valid GUID,
			// and ArgumentNullException if it is null.
			_uid = new Guid(uid);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Set once in the constructor; there is no setter, so the identifier is fixed per
		/// attribute instance.
		/// </summary>
		private Guid _uid;

		/// <summary>
		/// <para>Gets unique identification for class.</para>
		/// </summary>
		/// <value><para>Unique identification of metaclass as <see cref="Guid"/> value.</para></value>
		public Guid UId {
			get {
				return _uid;
			}
		}

		#endregion
	}

	#endregion
}
