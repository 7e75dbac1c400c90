using System;

namespace Norlelia.Common {

	#region Class: CommandLineParameterCollection

	/// <summary>
	/// Коллекция параметров командной строки
	/// </summary>
	public class CommandLineParameterCollection : System.Collections.ObjectModel.Collection<CommandLineParameter> {

		#region Methods: Public

		/// <summary>
		/// Находит параметр командной строки по имени
		/// </summary>
		/// <param name="name">Имя параметра</param>
		/// <returns>Экземпляр параметра командной строки. Если параметр не найден - возвращает null</returns>
		/// <exception cref="ArgumentNullException">Не указан аргумент <paramref name="name"/>></exception>
		public CommandLineParameter FindByName(string name) {
			// An empty string is rejected the same way as null, so callers see
			// ArgumentNullException for both.
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			foreach (CommandLineParameter parameter in this) {
				// Case-insensitive match via ToLower uses the current culture, unlike GetByName
				// which compares ordinally; the first match in insertion order wins when names
				// repeat.
				if (parameter.Name.ToLower() == name.ToLower()) {
					return parameter;
				}
			}
			return null;
		}

		/// <summary>
		/// Возвращает параметр командной строки по имени
		/// </summary>
		/// <param name="name">Имя параметра</param>
		/// <returns>Экземпляр параметра командной строки</returns>
		/// <exception cref="ArgumentNullException">Не указан аргумент <paramref name="name"/></exception>
		/// <exception cref="Exceptions.ItemNotFoundException">Параметр <paramref name="name"/> в коллекции не найден</exception>
		public CommandLineParameter GetByName(string name) {
			if (string.IsNullOrEmpty(name)) {
				throw new ArgumentNullException("name");
			}
			foreach (CommandLineParameter parameter in this) {
				if (string.Equals(parameter.Name, name, StringComparison.OrdinalIgnoreCase)) {
					return parameter;
				}
			}
			// Unlike FindByName, a missing name is an error here rather than a null result.
			throw new ItemNotFoundException(
				(string)new LocalizableString("Norlelia.Common", "Exception.CommandLineParameterCollection.ItemByNameNotFound"), name);
		}

		#endregion

	}

	#endregion

}
