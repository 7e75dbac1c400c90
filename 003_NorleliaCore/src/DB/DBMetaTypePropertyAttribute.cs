namespace Norlelia.Core.DB
{
	using System;

	#region Class: DBMetaTypePropertyAttribute

	/// <summary>
	/// Marks a metadata property that is stored in the database structure, naming the kinds of
	/// database items it affects and the converter that turns its value into a database value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public sealed class DBMetaTypePropertyAttribute : Attribute
	{

		#region Constructors: Public

		public DBMetaTypePropertyAttribute(DBMetaInfoItemType itemType, Type converterType) {
			ItemType = itemType;
			ConverterType = converterType;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Kinds of database items that change when the property changes.
		/// </summary>
		public DBMetaInfoItemType ItemType { get; }

		/// <summary>
		/// Type of the <see cref="DBMetaTypeConverter"/> for the property value.
		/// </summary>
		public Type ConverterType { get; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates the converter named by <see cref="ConverterType"/>.
		/// </summary>
		public DBMetaTypeConverter CreateConverter() {
			return (DBMetaTypeConverter)Activator.CreateInstance(ConverterType);
		}

		#endregion

	}

	#endregion

}
