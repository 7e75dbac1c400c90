namespace Norlelia.UI.WebControls
{

	#region Using Directives

	using System.Collections.ObjectModel;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.UI.WebControls.Controls;

	#endregion

	/// <summary>
	/// Класс генератора кода страницы.
	/// </summary>
	public abstract class PageSchemaControlGenerator
	{
		#region Properties: Public

		/// <summary>
		/// Представляет схему страницы приложения.
		/// </summary>
		public abstract PageSchema PageSchema { get; set; }

		#endregion
		#region Methods: Public

		/// <summary>
		/// Записывает указанный элемент управления.
		/// </summary>
		/// <param name="generator">Генератор кода схемы страницы.</param>
		/// <param name="control">Элемент управления.</param>
		/// <param name="controlType">Вид элемента управления.</param>
		/// <param name="innerPropertyName">Имя свойства, при установке значения в которое, указанный элемент
		/// управления записывается.</param>
		/// <param name="controlContainer">Элемент управления, являющийся контейнером для указанного элемента
		/// управления.</param>
		/// <param name="pageSchema">Схема страницы.</param>
		/// <param name="writeInnerProperty">Определяет, записывать ли значение внутреннего свойства
		/// <paramref name="innerPropertyName"/>.</param>
		/// <param name="innerPropertyItemIndex">Индекс значения внутреннего свойства
		/// <paramref name="innerPropertyName"/>.</param>
		public abstract void WriteControl(PageSchemaGenerator generator, PageControl control, 
			PageSchemaControlType controlType, string innerPropertyName, PageControl controlContainer, 
			PageSchema pageSchema, bool writeInnerProperty, int innerPropertyItemIndex = -1);

		public abstract void GeneratePageControlsAsProperties(
			PageControl control, PageSchemaControlType controlType, Collection<CodeGenerator.PropertyCollectionItem> properties,
			string pageSchemaName, bool generateAsPageSchemaProperty);

		public abstract void GeneratePageControlEventHandlers(
			PageControl control, PageSchemaControlType controlType, 
			Collection<CodeGenerator.MethodCollectionItem> publicMethods, Collection<string> protectedSubscribeMethods, Collection<string> protectedUnsubscribeMethods);

		public abstract void AddControlInnerProperties(PageControl control, PageControl parentControl,
			PageSchemaControlType controlType, string controlPropertyName, PageSchemaGenerator generator,
			Collection<string> methodBody);

		#endregion
	}
}
