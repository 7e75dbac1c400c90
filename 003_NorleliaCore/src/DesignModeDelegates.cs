namespace Norlelia.Core
{
	using System;

	/// <summary>
	/// Получает значение по умолчанию для расширенного свойства.
	/// </summary>
	/// <param name="extendedPropertyType">Тип расширенного свойства.</param>
	/// <param name="value">Значение по умолчанию.</param>
	public delegate bool OnGetExtendedDefValue(Type extendedPropertyType, ref object value);

	/// <summary>
	/// Получает описатели дочерних свойств.
	/// </summary>
	/// <param name="extendedPropertyType">Тип расширенного свойства.</param>
	/// <param name="descriptor">Описатель свойства.</param>
	public delegate bool OnGetPropertyChildrenDescriptors(Type extendedPropertyType,
		DesignModePropertyDescriptor descriptor);
}
