namespace Norlelia.Core.CodeGeneration
{

	/// <summary>
	/// Тип токена генератора.
	/// </summary>
	public enum GeneratorTokenType
	{
		/// <summary>
		/// Values are implicit, starting at 0; reordering or inserting members changes the stored
		/// numbers.
		/// </summary>
		Namespace,
		Using,
		Region,
		Class,
		GenericClass,
		Attribute,
		Constructor,
		Field,
		Property,
		Method,
		Enum,
		Documentation
	}

	/// <summary>
	/// Видимость токена генератора.
	/// </summary>
	public enum GeneratorTokenVisibility
	{
		/// <summary>
		/// Values run 0 to 3 in the listed order, from Private up to Public.
		/// </summary>
		Private,
		Protected,
		Internal,
		Public
	}

	/// <summary>
	/// Режим расширения IntelliSense.
	/// </summary>
	public enum IntelliSenseExtMode
	{
		None,
		General,
		Advanced
	}

	/// <summary>
	/// Тип токена региона.
	/// </summary>
	public enum RegionTokenType
	{
		Class,
		Constructors,
		Fields,
		Properties,
		Methods,
		Enum,
		Custom,
		// The region of the user's methods in a page's code-behind (PageSchemaGenerator).
		PartialClassUserCode
	}
}
