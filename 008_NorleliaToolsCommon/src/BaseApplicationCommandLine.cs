namespace Norlelia.Tools.Common
{
	using System;
	using Norlelia.Common;

	/// <summary>
	/// Класс, представляющий аргументы командной строки приложения.
	/// </summary>
	/// <typeparam name="TOperations">Перечисление операций, доступных для выполнения.</typeparam>
	public class BaseApplicationCommandLine<TOperations> : CommandLine
		where TOperations : struct
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="BaseApplicationCommandLine{TOperations}"/>.
		/// </summary>
		public BaseApplicationCommandLine()
		{
			// AddIfNotExists keeps a parameter that is already in the collection, so these
			// defaults do not replace an entry with the same name.
			Parameters.AddIfNotExists(new HelpCommandLineParameter());
			Parameters.AddIfNotExists(new OperationCommandLineParameter<TOperations>());
			Parameters.AddIfNotExists(new UserCommandLineParameter());
			Parameters.AddIfNotExists(new PasswordCommandLineParameter());
			Parameters.AddIfNotExists(new WorkspaceNameCommandLineParameter());
			Parameters.AddIfNotExists(new AutoExitCommandLineParameter());
		}

		/// <summary>
		/// Вид операции, которую необходимо выполнить.
		/// </summary>
		public TOperations Operation
		{
			// Matching is case-insensitive. Enum.TryParse also accepts numeric strings, so a value
			// such as "7" parses even when no member has that value.
			get {
				// The indexer is used directly here, so these names are expected to be present,
				// unlike logPath.
				string value = this["operation"].Value;
				TOperations result;
				if (Enum.TryParse(value, true, out result)) {
					return result;
				}
				// Any value that does not parse, including a missing or empty one, ends here, so
				// reading Operation can throw.
				throw new UnsupportedTypeException((string)new LocalizableString("Norlelia.Tools.Common",
					"Exception.UnsupportedCommandLineParameterValue"), "operation", value);
			}
		}

		/// <summary>
		/// Имя пользователя.
		/// </summary>
		public string UserName
		{
			get { return this["user"].Value; }
		}

		/// <summary>
		/// Пароль пользователя.
		/// </summary>
		public string UserPassword
		{
			get { return this["password"].Value; }
		}

		/// <summary>
		/// Имя рабочей области.
		/// </summary>
		public string WorkspaceName
		{
			get { return this["workspaceName"].Value; }
		}

		/// <summary>
		/// Путь к лог-файлу.
		/// </summary>
		public string LogPath
		{
			// logPath is not registered in the constructor, so it is looked up by name and yields
			// null when absent instead of going through the indexer.
			get {
				if (HasParameters) {
					CommandLineParameter parameter = Parameters.FindByName("logPath");
					if (parameter != null) {
						return parameter.Value;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Завершение приложения после выполнения операции.
		/// </summary>
		public bool AutoExit
		{
			get {
				// Because of the bool overload, an absent or empty autoExit means false.
				return GetParameterValue("autoExit", false);
			}
		}

		/// <summary>
		/// Возвращает указанный параметр из коллекции параметров командной строки.
		/// </summary>
		/// <param name="parameterName">Имя параметра.</param>
		/// <returns>Результат поиска</returns>
		protected CommandLineParameter GetParameter(string parameterName) {
			if (HasParameters) {
				CommandLineParameter parameter = Parameters.FindByName(parameterName);
				if (parameter != null) {
					return parameter;
				}
			}
			return null;
		}

		/// <summary>
		/// Возвращает значение указанного параметра из коллекции параметров командной строки.
		/// </summary>
		/// <param name="parameterName">Имя параметра.</param>
		/// <param name="defValue">Значение по умолчанию, которое будет возвращено,
		/// если параметр отсутствует.</param>
		/// <returns>Значение параметра.</returns>
		protected string GetParameterValue(string parameterName, string defValue) {
			CommandLineParameter parameter = GetParameter(parameterName);
			if (parameter == null) {
				return defValue;
			}
			return parameter.Value;
		}

		/// <summary>
		/// Возвращает значение указанного параметра из коллекции параметров командной строки.
		/// </summary>
		/// <param name="parameterName">Имя параметра.</param>
		/// <param name="defValue">Значение по умолчанию, которое будет возвращено,
		/// если параметр отсутствует.</param>
		/// <returns>Значение параметра.</returns>
		protected bool GetParameterValue(string parameterName, bool defValue) {
			CommandLineParameter parameter = GetParameter(parameterName);
			// A missing parameter and an empty value both fall back to defValue. Only a non-empty
			// value reaches Boolean.Parse.
			if (parameter == null || !parameter.Value.IsNotNullOrEmpty()) {
				return defValue;
			}
			// Boolean.Parse takes "true" or "false" in any case and throws FormatException on
			// anything else, such as "1" or "yes".
			return Boolean.Parse(parameter.Value);
		}
	}
	
}
