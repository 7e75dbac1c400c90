namespace Norlelia.Core
{

	#region Interface: ISchema

	/// <summary>
	/// Usings and localizable strings of a schema.
	/// </summary>
	public interface ISchema
	{

		#region Properties: Public

		/// <summary>
		/// Namespaces used in the schema.
		/// </summary>
		SchemaUsingCollection Usings { get; }

		/// <summary>
		/// Localizable strings of the schema.
		/// </summary>
		SchemaLocalizableStringCollection LocalizableStrings { get; }

		#endregion

	}

	#endregion

}
