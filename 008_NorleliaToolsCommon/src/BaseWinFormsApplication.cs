namespace Norlelia.Tools.Common
{
	/// <summary>
	/// Базовый класс обычного приложения Windows Forms.
	/// </summary>
	/// <typeparam name="TCommandLine">Тип, представляющий аргументы командной строки приложения.</typeparam>
	/// <typeparam name="TOperations">Перечисление операций, доступных для выполнения.</typeparam>
	public abstract class BaseWinFormsApplication<TCommandLine, TOperations>: BaseApplication<TCommandLine, TOperations>
		where TCommandLine: BaseApplicationCommandLine<TOperations>, new()
		where TOperations : struct {
	}
}
