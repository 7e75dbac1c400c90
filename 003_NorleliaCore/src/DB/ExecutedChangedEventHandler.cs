namespace Norlelia.Core.DB
{

	/// <summary>
	/// Обработчик события изменения выполнения.
	/// </summary>
	/// <param name="sender">Источник события.</param>
	/// <param name="e">Параметры события.</param>
	public delegate void ExecutedChangedEventHandler(object sender, ExecutedChangedEventArgs e);
}
