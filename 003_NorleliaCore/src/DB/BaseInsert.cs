namespace Norlelia.Core.DB
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Text;
	using Norlelia.Common;

	#endregion

	/// <summary>
	/// Base for insert queries; holds the connection, target source, parameters and cached SQL text
	/// that derived query types share.
	/// </summary>
	public abstract class BaseInsert : IParametrizedQuery, ISqlGenerating, ICacheableQuery, ICloneable
	{

		#region Fields: Private

		private DBEngine _dbEngine;

		private QueryParameterCollection _parameters;

		#endregion

		#region Properties : Protected

		/// <summary>
		/// Resolved from UserConnection on first use and kept afterwards, so assigning another
		/// UserConnection later does not change it.
		/// </summary>
		protected DBEngine DBEngine {
			get {
				return (_dbEngine ?? (_dbEngine = UserConnection.DBEngine));
			}
		}

		#endregion

		#region Constructors: protected

		protected BaseInsert()
		{
		}

		protected BaseInsert(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		/// <summary>
		/// Source and parameters are copied into new objects, so changing the copy leaves the
		/// original intact; DBEngine is resolved again on first use.
		/// </summary>
		protected BaseInsert(BaseInsert source){
			UserConnection = source.UserConnection;
			ModifyQuerySource sourceQuerySource = source.Source;
			if (sourceQuerySource != null) {
				Source = new ModifyQuerySource(sourceQuerySource);
			}
			BuildParametersAsValue = source.BuildParametersAsValue;
			QueryParameterCollection sourceParameters = source._parameters;
			if (sourceParameters != null) {
				_parameters = new QueryParameterCollection(sourceParameters) {
					ParentParametrizedQuery = this
				};
			}
			IsCacheEnabled = source.IsCacheEnabled;
			CachedSqlText = source.CachedSqlText;
		}

		#endregion

		#region Methods: Public

		public virtual QueryParameterCollection GetUsingParameters() {
			return new QueryParameterCollection { ParentParametrizedQuery = this };
		}

		public abstract object Clone();

		#endregion

		#region Methods: Public

		/// <summary>
		/// Возвращает текст запроса.
		/// </summary>
		/// <returns>Строка с текстом запроса.</returns>
		public abstract string GetSqlText();

		public abstract void BuildSqlText(StringBuilder sb);

		#endregion

		#region Properties: Public
		
		public UserConnection UserConnection {
			get; set;
		}
		
		public ModifyQuerySource Source {
			get; set;
		}
		
		public QueryParameterCollection Parameters {
			get {
				// Created on first access; HasParameters reads the field, so checking it never
				// creates an empty collection.
				return (_parameters = _parameters ?? new QueryParameterCollection { ParentParametrizedQuery = this });
			}
		}

		public bool HasParameters { 
			get {
				return _parameters != null && _parameters.Count > 0;
			} 
		}

		public bool BuildParametersAsValue {
			get; set;
		}

		public bool IsCacheEnabled { 
			get; set; 
		}

		public string CachedSqlText {
			get; set; 
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Выполняет запрос.
		/// </summary>
		/// <remarks>
		/// В процессе выполнения постоянного соединения с базой данных
		/// с помощью переданного <see cref="DBExecutor" />.
		/// </remarks>
		/// <returns>Количество добавленных записей..</returns>
		public int Execute() {
			string sql = GetSqlText();
			// The executor from EnsureDBConnection is disposed when the call returns.
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				return HasParameters ? dbExecutor.Execute(sql, Parameters) : dbExecutor.Execute(sql);
			}
		}
		
		/// <summary>
		/// Выполняет запрос.
		/// </summary>
		/// <remarks>
		/// В процессе выполнения постоянного соединения с базой данных
		/// с помощью переданного <see cref="DBExecutor" />.
		/// </remarks>
		/// <param name="dbExecutor">Объект выполнения запросов в базе данных.</param>
		/// <returns>Количество добавленных записей.</returns>
		public int Execute(DBExecutor dbExecutor) {
			string sql = GetSqlText();
			// The executor belongs to the caller and is not disposed here.
			return HasParameters ? dbExecutor.Execute(sql, Parameters) : dbExecutor.Execute(sql);
		}

		public void ResetParameters() {
			if (!HasParameters) {
				return;
			}
			Parameters.ResetParameters();
		}

		public void InitializeParameters() {
			// Old values are reset first; the base GetUsingParameters returns an empty collection,
			// so nothing is added unless a derived class overrides it.
			ResetParameters();
			QueryParameterCollection usingParameters = GetUsingParameters();
			if (usingParameters == null || usingParameters.Count == 0) {
				return;
			}
			Parameters.AddRange(usingParameters);
			// Names are made unique after the merge so the added parameters do not clash with
			// existing ones.
			Parameters.GenerateUniqueNames();
		}

		public void ResetCachedSqlText() {
			CachedSqlText = null;
		}

		/// <summary>
		///  <para>Устанавливает в запросе значение параметра по его имени.</para>
		/// </summary>
		/// <remarks>
		///  <para>
		///		Необходимо вызывать <see cref="ResetCachedSqlText"/> для актуализации текста запроса в кэше.
		///	</para>
		/// </remarks>
		/// <param name="name">Имя параметра.</param>
		/// <param name="value">Значение параметра.</param>
		/// <exception cref="ArgumentNullOrEmptyException">Параметр не передан.</exception>
		/// <exception cref="QueryParameterNotFoundException">Параметр не найден.</exception>
		public void SetParameterValue(string name, object value) {
			Norlelia.Common.ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			Parameters.GetByName(name).Value = value;
		}

		#endregion
	}

}
