/*
 * Abstract base for console tools, typed by its command-line class and an operations struct. The
 * command-line object is created lazily and then shared by every member. Each check overload first
 * requires the name to be declared in CommandLine.Parameters and then requires a non-empty value,
 * throwing a distinct exception for each failure.
 */
using System.Collections.Generic;
using Norlelia.Common;

namespace Norlelia.Tools.Common
{
	/// <summary>
	/// Класс работы с параметрами командной строки для консольного приложения.
	/// </summary>
	public abstract class BaseApplication<TCommandLine, TOperations>
		where TCommandLine : BaseApplicationCommandLine<TOperations>, new ()
		where TOperations : struct
	{
		private TCommandLine _commandLine = null;

		/// <summary>
		/// Выполнить метод.
		/// </summary>
		/// <returns>Не ноль - выполнение завершилось с ошибкой.</returns>
		protected abstract int Execute();

		/// <summary>
		/// Параметры командной строки.
		/// </summary>
		protected TCommandLine CommandLine {
			get {
				// Builds the object on first access only; later calls return the same instance, so
				// parsed values persist.
				return _commandLine ?? (_commandLine = new TCommandLine());
			}
		}

		/// <summary>
		/// The declared-name check always runs first, so an unknown name throws
		/// ItemNotFoundException even when a value is given.
		/// </summary>
		protected void CheckRequiredCommandLineParameter(string name, string value) {
			if (CommandLine.Parameters.FindByName(name) == null) {
				throw new ItemNotFoundException(name);
			}
			if(string.IsNullOrEmpty(value)) {
				throw new CommandLineParameterNullOrEmptyException(name);
			}
		}

		protected void CheckRequiredCommandLineParameter(string name, int value) {
			if (CommandLine.Parameters.FindByName(name) == null) {
				throw new ItemNotFoundException(name);
			}
			// Zero counts as missing, so a required integer parameter cannot legitimately be 0.
			if(value == 0) {
				throw new CommandLineParameterNullOrEmptyException(name);
			}
		}

		protected void CheckRequiredCommandLineParameter(string name, IEnumerable<string> values) {
			if (CommandLine.Parameters.FindByName(name) == null) {
				throw new ItemNotFoundException(name);
			}
			if(values.IsNullOrEmpty()) {
				throw new CommandLineParameterNullOrEmptyException(name);
			}
		}
	}
}
