namespace Norlelia.Core
{

	/// <summary>
	/// Константы движка процессов.
	/// </summary>
	public static class ProcessEngineConstants
	{
		/// <summary>
		/// Internal, unlike the public constants below, so it is visible only inside this assembly.
		/// </summary>
		internal const string ActivitySchemaName = "Activity";

		/// <summary>
		/// Максимальное количество циклов по умолчанию.
		/// </summary>
		public const int DefMaxLoopCount = 100;

		/// <summary>
		/// Имя схемы общего элемента процесса для объектов.
		/// </summary>
		public const string SysEntityCommonPrcElSchemaName = "SysEntityCommonPrcEl";

		/// <summary>
		/// Код системной настройки максимального количества циклов процесса.
		/// </summary>
		public const string MaxLoopCountSysSettingsCode = "MaxProcessLoopCount";

		/// <summary>
		/// Имя колонки слушателей процесса.
		/// </summary>
		public const string ProcessListenersColumnName = "ProcessListeners";
	}
}
