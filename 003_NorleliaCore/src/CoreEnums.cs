namespace Norlelia.Core
{

	/// <summary>
	/// Действие при изменении локализуемого свойства схемы.
	/// </summary>
	internal enum SchemaLocalizablePropertyChangeAction
	{
		Edit,
		Delete,
		Rename
	}

	/// <summary>
	/// Язык исходного кода.
	/// </summary>
	public enum SourceCodeLanguage
	{
		CSharp,
		JavaScript
	}

	/// <summary>
	/// Операция правила системной настройки.
	/// </summary>
	public enum SysSettingRuleOperation
	{
		/// <summary>
		/// Numbering starts at 1, so default(SysSettingRuleOperation), which is 0, matches no named
		/// operation.
		/// </summary>
		Min = 1,
		Max = 2,
		Const = 3
	}

	/// <summary>
	/// Тип правила системной настройки.
	/// </summary>
	public enum SysSettingRuleType
	{
		/// <summary>
		/// Numbering starts at 1, so a zero value matches no named rule type.
		/// </summary>
		Int = 1,
		String = 2,
		Bool = 3,
		Lookup = 4
	}

	/// <summary>
	/// Тип пользователя.
	/// </summary>
	public enum UserType
	{
		General,
		SSP,
		Virtual
	}
}
