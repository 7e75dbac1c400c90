namespace Norlelia.Core.DB
{

	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;

	using Norlelia.Common;

	#endregion

	#region Class: Column

	/// <summary>
	/// Класс, создающий выражения для колонок в запросах.
	/// </summary>
	public static class Column
	{
		/// <summary>
		/// Создает выражение, определяющее имя колонки в запросе.
		/// </summary> 
		/// <param name="sourceColumnAlias">Псевдоним колонки.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression SourceColumn(string sourceColumnAlias) {
			// Only the column alias is set, so the column is not qualified by a table alias.
			return new QueryColumnExpression(sourceColumnAlias);
		}

		/// <summary>
		/// Создает выражение, определяющее имя колонки в запросе.
		/// </summary> 
		/// <param name="sourceAlias">Псевдоним таблицы в запросе для возможности
		/// однозначной идентификации колонки.</param>
		/// <param name="sourceColumnAlias">Псевдоним колонки.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression SourceColumn(string sourceAlias, string sourceColumnAlias) {
			return new QueryColumnExpression(sourceAlias, sourceColumnAlias);
		}

		/// <summary>
		/// Создает выражение, определяющее все колонки в запросе.
		/// </summary> 
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression Asterisk() {
			// With no SourceAlias the asterisk covers all columns of the query.
			return new QueryColumnExpression {
				ExpressionType = QueryColumnExpressionType.Asterisk
			};
		}

		/// <summary>
		/// Создает выражение, определяющее все колонки в запросе для заданной таблицы.
		/// </summary> 
		/// <param name="sourceAlias">Псевдоним таблицы.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression Asterisk(string sourceAlias) {
			return new QueryColumnExpression {
				ExpressionType = QueryColumnExpressionType.Asterisk,
				SourceAlias = sourceAlias
			};
		}

		/// <summary>
		/// Создает выражение, определяющее постоянное значение.
		/// </summary> 
		/// <param name="value">Постоянное значение.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression Const(object value)
		{
			// The value is held by the expression itself, unlike Parameter, which wraps it in a
			// QueryParameter.
			return new QueryColumnExpression {
				ExpressionType = QueryColumnExpressionType.Const,
				ConstValue = value
			};
		}

		/// <summary>
		/// Создает выражение, определяющее имя параметра, подставляемое в запрос.
		/// </summary> 
		/// <param name="value">Значение параметра, используется для указания типа параметра.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression Parameter(object value) {
			// The parameter gets no explicit name here.
			return new QueryColumnExpression(new QueryParameter(value));
		}

		/// <summary>
		/// Создает выражение, определяющее имя параметра, подставляемое в запрос.
		/// </summary> 
		/// <param name="value">Значение параметра, используется для указания типа параметра.</param>
		/// <param name="name">Имя параметра.</param>
		/// <param name="direction">Направление параметра.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression Parameter(object value, string name, ParameterDirection direction) {
			// The initializer runs after the QueryParameter constructor, so Name and Direction
			// override whatever the constructor assigned.
			return new QueryColumnExpression(new QueryParameter(value) {
				Name = name,
				Direction = direction
			});
		}

		/// <summary>
		/// Создает выражение, определяющее имя параметра для бинарных данных, подставляемое в запрос.
		/// </summary> 
		/// <param name="streamValue">Поток для чтения бинарных данных.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression Parameter(Stream streamValue) {
			// A Stream argument binds to this overload at compile time; a stream typed as object
			// goes to Parameter(object) instead.
			return new QueryColumnExpression(new QueryParameter(streamValue));
		}

		/// <summary>
		/// Создает выражение, определяющее имя параметра, подставляемое в запрос.
		/// </summary> 
		/// <param name="value">Значение параметра, используется для указания типа параметра.</param>
		/// <param name="parameterType">Тип параметра.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression Parameter(object value, DataValueType parameterType) {
			// The type is set explicitly instead of being taken from the value alone.
			return new QueryColumnExpression(new QueryParameter(value) {
				ValueType = parameterType
			});
		}

		/// <summary>
		/// Создает выражение, определяющее имя параметра, подставляемое в запрос.
		/// </summary> 
		/// <param name="value">Значение параметра, используется для указания типа параметра.</param>
		/// <param name="parameterTypeName">Имя типа параметра.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression Parameter(object value, string parameterTypeName) {
			// The type is given by name rather than as a DataValueType.
			return new QueryColumnExpression(new QueryParameter(value) {
				ValueTypeName = parameterTypeName
			});
		}
		
		/// <summary>
		/// Создает объект для работы с параметрами, подставляемыми в запрос.
		/// </summary> 
		/// <param name="values">Список параметров.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpressionCollection" />.</returns>
		public static QueryColumnExpressionCollection Parameters<T>(IEnumerable<T> values) {
			// Each element becomes its own parameter, in enumeration order; an empty sequence
			// gives an empty collection, and a null sequence throws NullReferenceException in
			// foreach.
			QueryColumnExpressionCollection colExpressions = new QueryColumnExpressionCollection();
			foreach (T constParameterValue in values) {
				colExpressions.Add(new QueryParameter(constParameterValue));
			}
			return colExpressions;
		}

		/// <summary>
		/// Создает объект для работы с параметрами, подставляемыми в запрос.
		/// </summary> 
		/// <param name="values">Список параметров.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpressionCollection" />.</returns>
		public static QueryColumnExpressionCollection Parameters(params object[] values) {
			// An object[] argument is used as the list itself; Parameters(null) passes a null
			// array and throws in foreach, while Parameters((object)null) makes one parameter with
			// a null value.
			QueryColumnExpressionCollection colExpressions = new QueryColumnExpressionCollection();
			foreach (object constParameterValue in values) {
				colExpressions.Add(new QueryParameter(constParameterValue));
			}
			return colExpressions;
		}

		/// <summary>
		/// Создает выражение, определяющее запрос, результаты которого подставляются
		/// в текст основного запроса.
		/// </summary> 
		/// <param name="select">Выполняемый запрос.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression SubSelect(Select select) {
			return new QueryColumnExpression(select);
		}

		/// <summary>
		/// Создает выражение, определяющее запрос, результаты которого подставляются
		/// в текст основного запроса.
		/// </summary> 
		/// <param name="selectQuery">Выполняемый запрос.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression SubSelect(Query selectQuery){
			return new QueryColumnExpression(selectQuery);
		}

		/// <summary>
		/// Создает выражение, определяющее текстовую константу, подставленную в запрос.
		/// </summary> 
		/// <param name="value">Значение текстовой константы.</param>
		/// <returns>Экземпляр класса <see cref="QueryColumnExpression" />.</returns>
		public static QueryColumnExpression SqlText(string value) {
			// The text is stored as given in SqlText, and no parameter is created for it.
			return new QueryColumnExpression {
				ExpressionType = QueryColumnExpressionType.SqlText,
				SqlText = value
			};
		}

	}

	#endregion

}
