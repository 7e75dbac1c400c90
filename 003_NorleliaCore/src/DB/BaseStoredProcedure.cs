using System;
using System.Data;
using System.IO;
using System.Text;
using Norlelia.Common;

namespace Norlelia.Core.DB{

	/// <summary>
	/// Базавый класс, предоставляющий возможность выполнения хранимых процедур.
	/// </summary>
	public abstract class BaseStoredProcedure : IParametrizedQuery, ISqlGenerating, IDBReadableCommand, ICloneable
	{
		#region Fields: Private

		private DBEngine _dbEngine;

		#endregion

		#region  CustomSelect Members

		#region Fields: Private

		/// <summary>
		/// Коллекция, содержащая параметры типа <see cref="QueryParameter"/>.
		/// </summary>
		private QueryParameterCollection _parameters;

		/// <summary>
		/// Коллекция, содержащая параметры типа <see cref="QueryColumnExpression"/>.
		/// </summary>
		private QueryColumnExpressionCollection _expressions;

		#endregion

		#region Methods: protected

		#region Methods: Protected

		/// <summary>
		/// Конструктор с параметром.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		protected BaseStoredProcedure(UserConnection userConnection) {
			this.UserConnection = userConnection;
		}

		/// <summary>
		/// Конструктор с параметром.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="name">Имя хранимой процедуры.</param>
		protected BaseStoredProcedure(UserConnection userConnection, string name) {
			this.UserConnection = userConnection;
			Name = name;
		}

		/// <summary>
		/// Конструктор-копиаор.
		/// </summary>
		/// <param name="source">Объект, копия которого создаётся.</param>
		protected BaseStoredProcedure(BaseStoredProcedure source) {
			// The copy constructor gives the new instance its own parameter and expression
			// collections, but CachedSqlText is not copied, so a clone rebuilds its text.
			this.UserConnection = source.UserConnection;
			PackageName = source.PackageName;
			Name = source.Name;
			IsCacheEnabled = source.IsCacheEnabled;
			BuildParametersAsValue = source.BuildParametersAsValue;
			var parameters = source._parameters;
			if (parameters != null) {
				_parameters = new QueryParameterCollection(parameters);
				// The copied parameters must point back to the new procedure, not to the source.
				_parameters.ParentParametrizedQuery = this;
			}
			var expressions = source._expressions;
			if (expressions != null) {
				_expressions = new QueryColumnExpressionCollection(expressions);
			}
			// The cached engine is taken over as is, so a clone keeps the source's engine even if
			// its connection would give another.
			_dbEngine = source._dbEngine;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Возвращает копию объекта.
		/// </summary>
		public abstract object Clone();

		/// <summary>
		/// Возвращает текст запроса.
		/// </summary>
		/// <returns>Текст запроса.</returns>
		public abstract string GetSqlText();

		/// <summary>
		/// Строит текст запроса.
		/// </summary>
		/// <param name="sb">Экземпляр класса StringBuilder</param>
		public abstract void BuildSqlText(StringBuilder sb);

		#endregion

		#region Properties: Public

		/// <summary>
		///  Пользователь.
		/// </summary>
		protected UserConnection UserConnection { get; set; }

		/// <summary>
		/// Возвращает объект, который определяет конкретную СУБД.
		/// </summary>
		protected DBEngine DBEngine {
			get {
				// The engine is read from the connection on first use and then kept; later changes
				// to UserConnection do not change it.
				return _dbEngine ?? (_dbEngine = this.UserConnection.DBEngine);
			}
		}

		#endregion
		#endregion
		#endregion

		#region Properties: Public

		/// <summary>
		/// Имя пакета, к которому принадлежит процедура.
		/// </summary>
		public string PackageName { get; set; }

		/// <summary>
		/// Имя процедуры.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Параметры процедуры.
		/// </summary>
		public QueryParameterCollection Parameters {
			get {
				// Reading Parameters creates an empty collection, so use HasParameters to test
				// without allocating.
				return _parameters ?? (_parameters = new QueryParameterCollection() { ParentParametrizedQuery = this });
			}
		}

		/// <summary>
		/// Наличие параметров процедуры.
		/// </summary>
		public bool HasParameters {
			get {
				// False both when nothing was created and when the collection is empty.
				return _parameters != null && _parameters.Count > 0;
			}
		}

		/// <summary>
		/// Использование параметров.
		/// </summary>
		public bool BuildParametersAsValue { get; set; }

		/// <summary>
		/// Возвращает коллекцию выражений.
		/// </summary>
		public QueryColumnExpressionCollection Expressions {
			get {
				// The WithParameter methods add to this collection, not to Parameters; values move
				// into Parameters only through InitializeParameters.
				return _expressions ?? (_expressions = new QueryColumnExpressionCollection());
			}
		}

		/// <summary>
		/// Определяет, содержатся ли в запросе выражения.
		/// </summary>
		public bool HasExpressions {
			get {
				return _expressions != null && _expressions.Count > 0;
			}
		}

		/// <summary>
		/// Возвращает или задает признак того, что сгенерированный текст запроса
		/// должен кэшироваться.
		/// </summary>
		public bool IsCacheEnabled { get; set; }

		/// <summary>
		/// Возвращает или задает свойство текста запроса.
		/// </summary>
		public string CachedSqlText { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Сбрасывает текст запроса в кэше.
		/// </summary>
		public void ResetCachedSqlText() {
			// Clears the stored text so the next build does not reuse it after the procedure has
			// changed.
			CachedSqlText = null;
		}

		/// <summary>
		/// Возвращает коллекцию параметров процедуры.
		/// </summary>
		public QueryParameterCollection GetUsingParameters() {
			// Always returns a new collection, possibly empty, and never null.
			var result = new QueryParameterCollection() { ParentParametrizedQuery = this };
			
			if (HasExpressions) {
				QueryParameterUtilities.AddUsingParameters(Expressions, result);
			}
			return result;
		}

		/// <summary>
		/// Выполняет запрос.
		/// </summary>
		/// <param name="dbExecutor">Исполнитель запроса.</param>
		/// <returns>Объект, содержащий данные.</returns>
		public virtual IDataReader ExecuteReader(DBExecutor dbExecutor) {
			// Parameters are passed only when some exist, so a procedure built only through
			// WithParameter sends none until InitializeParameters has run.
			string sqlText = GetSqlText();
			if (HasParameters) {
				return dbExecutor.ExecuteReader(sqlText, Parameters);
			}
			return dbExecutor.ExecuteReader(sqlText);
		}

		/// <summary>
		/// Выполняет запрос.
		/// </summary>
		/// <typeparam name="TResult">Тип возвращаемого значения.</typeparam>
		/// <returns>Объект, содержащий данные.</returns>
		public virtual TResult ExecuteScalar<TResult>() {
			string sqlText = GetSqlText();
            // Opens and disposes its own executor, unlike the overload that takes one from the
            // caller.
            using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
                return HasParameters ? dbExecutor.ExecuteScalar<TResult>(sqlText, Parameters) :
                                       dbExecutor.ExecuteScalar<TResult>(sqlText);
            }
		}

		/// <summary>
		/// Выполняет запрос.
		/// </summary>
		/// <typeparam name="TResult">Тип возвращаемого значения.</typeparam>
		/// <param name="dbExecutor"> Выполнитель запроса.</param>
		/// <returns>Объект, содержащий данные.</returns>
		public virtual TResult ExecuteScalar<TResult>(DBExecutor dbExecutor) {
			string sqlText = GetSqlText();
			if (HasParameters) {
				return dbExecutor.ExecuteScalar<TResult>(sqlText, Parameters);
			}
			return dbExecutor.ExecuteScalar<TResult>(sqlText);
		}

		/// <summary>
		/// Сбрасывает значения параметров процедуры.
		/// </summary>
		public void ResetParameters() {
			// Returns early so that an empty Parameters collection is not created just to be
			// reset.
			if (!HasParameters) {
				return;
			}
			Parameters.ResetParameters();
		}

		/// <summary>
		/// Инициализирует параметры процедуры. Используется для выполнения специальных
		/// операций перед клонированием процедуры, а также может быть полезным при
		/// дебаге сложных случаев построения запросов.
		/// </summary>
		public void InitializeParameters() {
			// Parameters are reset first, then those collected from Expressions are added and
			// given unique names; running it twice adds the expression parameters again on top of
			// the reset ones.
			ResetParameters();
			QueryParameterCollection usingParameters = GetUsingParameters();
			// The null check is defensive; GetUsingParameters never returns null.
			if (usingParameters == null || usingParameters.Count == 0) {
				return;
			}
			Parameters.AddRange(usingParameters);
			Parameters.GenerateUniqueNames();
		}

		/// <summary>
		/// Добавляет параметр процедуры.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithParameter(QueryParameter parameter) {
			Expressions.Add(parameter);
			return this;
		}

		/// <summary>
		/// Добавляет колонку к параметрам процедуры.
		/// </summary>
		/// <param name="columnExpression">Колонка.</param>
		/// <returns> Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithParameter(QueryColumnExpression columnExpression) {
			Expressions.Add(columnExpression);
			return this;
		}

		/// <summary>
		/// Добавляет выражение к параметру процедуры.
		/// </summary>
		/// <param name="expression">Выражение.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithParameter(IQueryColumnExpressionConvertible expression) {
			Expressions.AddExpression(expression);
			return this;
		}

		/// <summary>
		/// Добавляет параметры к текущей процедуре.
		/// </summary>
		/// <param name="parameters">Параметры.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithParameters(System.Collections.Generic.IEnumerable<QueryParameter> parameters) {
			Expressions.AddRange(parameters);
			return this;
		}

		/// <summary>
		/// Добавляет колонки к параметрам процедуры.
		/// </summary>
		/// <param name="columnExpressions">Колонки.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithParameters(System.Collections.Generic.IEnumerable<QueryColumnExpression> columnExpressions) {
			Expressions.AddRange(columnExpressions);
			return this;
		}

		/// <summary>
		/// Добавляет выражения к параметрам процедуры.
		/// </summary>
		/// <param name="expressions">Выражения.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithParameter(System.Collections.Generic.IEnumerable<IQueryColumnExpressionConvertible> expressions) {
			Expressions.AddExpressionsRange(expressions);
			return this;
		}

		/// <summary>
		/// Добавляет значение к параметрам процедуры.
		/// </summary>
		/// <param name="value">Значение.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithParameter(object value) {
			Expressions.Add(new QueryParameter(value));
			return this;
		}

		/// <summary>
		/// Добавляет значение к параметрам процедуры.
		/// </summary>
		/// <param name="value">Значение.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithParameter(Stream value) {
			// The cast picks the object overload, so a stream is stored as a plain value here.
			Expressions.Add(new QueryParameter((object)value));
			return this;
		}

		/// <summary>
		/// Добавляет значение к параметрам процедуры.
		/// </summary>
		/// <param name="name">Имя параметра.</param>
		/// <param name="value">Значение.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithParameter(string name, object value) {
			Expressions.Add(new QueryParameter(name, value));
			return this;
		}

		/// <summary>
		/// Добавляет значение к параметрам процедуры.
		/// </summary>
		/// <param name="name">Имя параметра.</param>
		/// <param name="value">Значение.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithParameter(string name, Stream value) {
			Expressions.Add(new QueryParameter(name, value));
			return this;
		}

		/// <summary>
		/// Добавляет значение к параметрам процедуры с указанием типа параметра.
		/// </summary>
		/// <param name="name">Имя параметра.</param>
		/// <param name="type">Тип параметра.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithOutputParameter(string name, DataValueType type) {
			// Output parameters carry no value; the null is cast to Stream so the call resolves to
			// one constructor, and the type comes from the argument.
			Expressions.Add(new QueryParameter(name, (Stream)null) { Direction = Common.ParameterDirection.Output, ValueType = type});
			return this;
		}

		/// <summary>
		/// Добавляет значение к параметрам процедуры.
		/// </summary>
		/// <param name="name">Имя параметра.</param>
		/// <param name="value">Значение.</param>
		/// <param name="type">Тип параметра.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithVarParameter(string name, object value, DataValueType type) {
			Expressions.Add(new QueryParameter(name, value) { Direction = Common.ParameterDirection.InputOutput, ValueType = type });
			return this;
		}

		/// <summary>
		/// Добавляет значение к параметрам процедуры.
		/// </summary>
		/// <param name="name">Имя параметра.</param>
		/// <param name="value">Значение.</param>
		/// <returns>Объект, к которому был добавлен параметр.</returns>
		public BaseStoredProcedure WithVarParameter(string name, Stream value) {
			// The parameter type is looked up by the name "Binary" on the connection's type
			// manager, so that name must be registered there.
			var type = UserConnection.DataValueTypeManager.GetInstanceByName("Binary");
			Expressions.Add(new QueryParameter(name, value) { Direction = Common.ParameterDirection.InputOutput, ValueType = type });
			return this;
		}
		#endregion
	}
}
