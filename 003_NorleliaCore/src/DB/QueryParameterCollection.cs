namespace Norlelia.Core.DB
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Globalization;
	using Norlelia.Common;

	#region Class: QueryParameterCollection

	/// <summary>
	/// Коллекция параметров запроса.
	/// </summary>
	public class QueryParameterCollection : Collection<QueryParameter>, ICloneable
	{
		#region Constants: Private

		/// <summary>
		/// Prefix of the names given to parameters that were created without a name.
		/// </summary>
		private const string AutoNamePrefix = "P";

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует пустую коллекцию.
		/// </summary>
		public QueryParameterCollection() {
		}

		/// <summary>
		/// Инициализирует коллекцию копиями параметров источника.
		/// </summary>
		/// <param name="source">Коллекция-источник.</param>
		public QueryParameterCollection(IEnumerable<QueryParameter> source) {
			foreach (QueryParameter parameter in source) {
				Add(new QueryParameter(parameter));
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Запрос, которому принадлежат параметры.
		/// </summary>
		public IParametrizedQuery ParentParametrizedQuery { get; set; }

		#endregion

		#region Methods: Private

		private bool ContainsParameter(QueryParameter parameter) {
			foreach (QueryParameter item in this) {
				if (ReferenceEquals(item, parameter) || item.Equals(parameter)) {
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public object Clone() {
			return new QueryParameterCollection(this) {
				ParentParametrizedQuery = ParentParametrizedQuery
			};
		}

		/// <summary>
		/// Добавляет параметр с именем и значением.
		/// </summary>
		public QueryParameter Add(string name, object value) {
			var parameter = new QueryParameter(name, value);
			Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Добавляет параметр с именем, значением и именем типа данных.
		/// </summary>
		public QueryParameter Add(string name, object value, string valueTypeName) {
			var parameter = new QueryParameter(name, value, valueTypeName);
			Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Добавляет параметр, если его (тот же объект или параметр с тем же именем) нет в коллекции.
		/// </summary>
		public void AddIfNotExists(QueryParameter parameter) {
			if (!ContainsParameter(parameter)) {
				Add(parameter);
			}
		}

		/// <summary>
		/// Добавляет параметры, которых нет в коллекции.
		/// </summary>
		public void AddRangeIfNotExists(IEnumerable<QueryParameter> parameters) {
			if (parameters == null) {
				return;
			}
			foreach (QueryParameter parameter in parameters) {
				AddIfNotExists(parameter);
			}
		}

		/// <summary>
		/// Ищет параметр по имени без учета регистра.
		/// </summary>
		/// <returns>Параметр или null.</returns>
		public QueryParameter FindByName(string name) {
			foreach (QueryParameter parameter in this) {
				if (string.Equals(parameter.Name, name, StringComparison.OrdinalIgnoreCase)) {
					return parameter;
				}
			}
			return null;
		}

		/// <summary>
		/// Возвращает параметр по имени.
		/// </summary>
		/// <exception cref="ItemNotFoundException">Параметр не найден.</exception>
		public QueryParameter GetByName(string name) {
			QueryParameter parameter = FindByName(name);
			if (parameter == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"QueryParameterCollection.Exception.ParameterNotFound"), name);
			}
			return parameter;
		}

		/// <summary>
		/// Убирает параметры, собранные из выражений запроса при прошлом построении текста;
		/// добавленные явно параметры остаются.
		/// </summary>
		public void ResetParameters() {
			for (int i = Count - 1; i >= 0; i--) {
				if (this[i].IsAutoAdded) {
					RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Дает параметрам без имени и параметрам с повторяющимся именем уникальные имена вида P1, P2...
		/// </summary>
		public void GenerateUniqueNames() {
			var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var renamed = new List<QueryParameter>();
			foreach (QueryParameter parameter in this) {
				string name = parameter.Name;
				if (string.IsNullOrEmpty(name) || (parameter.IsAutoName && names.Contains(name))) {
					renamed.Add(parameter);
					continue;
				}
				if (!names.Add(name)) {
					renamed.Add(parameter);
				}
			}
			int index = 1;
			foreach (QueryParameter parameter in renamed) {
				string name;
				do {
					name = AutoNamePrefix + index.ToString(CultureInfo.InvariantCulture);
					index++;
				} while (names.Contains(name));
				names.Add(name);
				bool isAutoName = parameter.IsAutoName;
				parameter.Name = name;
				parameter.IsAutoName = isAutoName;
			}
		}

		#endregion
	}

	#endregion
}
