using Norlelia.Common;

namespace Norlelia.Core.DB
{
	using System.Linq;

	#region Class: HintsHelper

	/// <summary>
	/// Хелпер, предназначенный для добавления элементов подсказки <see cref="BaseHint"/>
	/// и оперирования подсказками <see cref="NoLockHint"/>.
	/// </summary>
	/// <seealso cref="NoLockHint"/>
	public static class HintsHelper
	{

		#region Methods: Private Static

		/// <summary>
		/// Descends only into sub-selects, functions, arithmetic operands and CASE; other
		/// expression kinds hold no tables and are skipped.
		/// </summary>
		private static void SpecifyNoLockHints(QueryColumnExpression column, bool useHint) {
			if (column == null)
				return;
			switch (column.ExpressionType) {
				case QueryColumnExpressionType.SubSelect:
					SpecifyNoLockHints(column.SubSelect, useHint);
					break;
				case QueryColumnExpressionType.Function:
					SpecifyNoLockHints(column.Function, useHint);
					break;
				case QueryColumnExpressionType.ArithmeticOperation:
					SpecifyNoLockHints(column.LeftArithmeticOperand, useHint);
					SpecifyNoLockHints(column.RightArithmeticOperand, useHint);
					break;
				case QueryColumnExpressionType.Case:
					SpecifyNoLockHints(column.Case, useHint);
					break;
			}
		}

		private static void SpecifyNoLockHints(QueryFunction columnFunction, bool useHint) {
			if (columnFunction == null)
				return;
			foreach (var queryFunction in columnFunction.GetQueryColumnExpressions()) {
				SpecifyNoLockHints(queryFunction, useHint);
			}
		}

		/// <summary>
		/// Walks the left side, any right-side expressions, then every nested condition, so
		/// sub-selects inside an IN or EXISTS are reached as well.
		/// </summary>
		private static void SpecifyNoLockHints(QueryCondition condition, bool useHint) {
			if (condition == null)
				return;
			SpecifyNoLockHints(condition.LeftExpression, useHint);
			if (condition.HasRightExpressions) {
				foreach (var expression in condition.RightExpressions) {
					SpecifyNoLockHints(expression, useHint);
				}
			}
			foreach (var nestedCondition in condition) {
				SpecifyNoLockHints(nestedCondition, useHint);
			}
		}

		private static void SpecifyNoLockHints(QueryCase caseExpression, bool useHint) {
			if (caseExpression == null) {
				return;
			}
			// The ELSE branch and each WHEN condition and result are all walked, since any of them
			// can hold a sub-select.
			SpecifyNoLockHints(caseExpression.ElseExpression, useHint);
			foreach (var item in caseExpression) {
				SpecifyNoLockHints(item.Condition, useHint);
				SpecifyNoLockHints(item.ResultExpression, useHint);
			}
		}

		private static void SpecifyNoLockHints(SelectQueryCollection selectCollection, bool useHint) {
			if (CollectionUtilities.IsNullOrEmpty(selectCollection))
				return;
			foreach (var select in selectCollection) {
				select.SpecifyNoLockHints(useHint);
			}
		}

		private static void SpecifyNoLockHints(JoinCollection joinCollection, bool useHint) {
			if (CollectionUtilities.IsNullOrEmpty(joinCollection))
				return;
			foreach (var join in joinCollection) {
				// The joined source gets the same hint state as the main source, and its ON
				// condition is then searched for sub-selects.
				SwitchNoLockHintsState(join.SourceExpression, useHint);
				SpecifyNoLockHints(join.Condition, useHint);
			}
		}

		private static void SpecifyNoLockHints(QueryColumnExpressionCollection columnCollection, bool useHint) {
			if (CollectionUtilities.IsNullOrEmpty(columnCollection))
				return;
			foreach (var column in columnCollection) {
				SpecifyNoLockHints(column, useHint);
			}
		}

		/// <summary>
		/// The source expression is not checked for null, so a select or join with no source throws
		/// here.
		/// </summary>
		private static void SwitchNoLockHintsState(QuerySourceExpression expression, bool state) {
			// Only table sources take the hint; other source kinds are only searched for
			// sub-selects.
			if (expression.ExpressionType == QuerySourceExpressionType.Table) {
				var noLockHint = expression.Hints.FirstOrDefault(
					item => item.HintType == HintType.NoLock) as NoLockHint;
				// Checks before adding or removing, so repeated calls never duplicate or fail: at
				// most one NoLock stays on a table.
				if (!state && noLockHint != null) {
					expression.Hints.Remove(noLockHint);
				} else if (state && noLockHint == null) {
					expression.Hints.Add(new NoLockHint());
				}
			}
			// A sub-select used as a source is handled recursively with the same state.
			if (expression.SubSelect != null) {
				SpecifyNoLockHints(expression.SubSelect, state);
			}
		}

		#endregion

		#region Methods: Public Static

		/// <summary>
		/// Добавляет набор элементов подсказки.
		/// </summary>
		/// <param name="source">Оператор запроса.</param>
		/// <param name="hints">Набор добавляемых элементов подсказки.</param>
		/// <returns>Оператор запроса <see cref="Select"/>с добавленной подсказкой.</returns>
		public static Select WithHints(this Select source, params BaseHint[] hints) {
			// Hints are added only when there is a source; with none they are dropped without
			// error, and the same query is returned for chaining.
			if (source.SourceExpression != null)
				source.SourceExpression.Hints.AddRange(hints);
			return source;
		}

		/// <summary>
		/// Добавляет набор элементов подсказки.
		/// </summary>
		/// <param name="source">Выражение, задающее однозначное соединение таблиц в запросе.</param>
		/// <param name="hints">Набор добавляемых элементов подсказки.</param>
		/// <returns>Выражение, задающее однозначное соединение таблиц с добавленной подсказкой.</returns>
		public static Join WithHints(this Join source, params BaseHint[] hints) {
			// Same rule for a join: no source, no hints added.
			if (source.SourceExpression != null)
				source.SourceExpression.Hints.AddRange(hints);
			return source;
		}

		/// <summary>
		/// Добавляет набор элементов подсказки.
		/// </summary>
		/// <param name="source">Запрос на удаление данных.</param>
		/// <param name="hints">Набор добавляемых элементов подсказки.</param>
		/// <returns>Запрос на удаление данных с добавленной подсказкой.</returns>
		public static Delete WithHints(this Delete source, params BaseHint[] hints) {
			// Delete and Update keep their table in Source, not SourceExpression.
			if (source.Source != null)
				source.Source.Hints.AddRange(hints);
			return source;
		}

		/// <summary>
		/// Добавляет набор элементов подсказки.
		/// </summary>
		/// <param name="source">Запрос на обновление данных.</param>
		/// <param name="hints">Набор добавляемых элементов подсказки.</param>
		/// <returns>Запрос на обновление данных с добавленной подсказкой.</returns>
		public static Update WithHints(this Update source, params BaseHint[] hints) {
			if (source.Source != null)
				source.Source.Hints.AddRange(hints);
			return source;
		}

		/// <summary>
		/// Добавляет или удаляет подсказки о чтении без блокировки данных.
		/// </summary>
		/// <param name="source">Оператор запроса.</param>
		/// <param name="useHint">Признак устанавливаемой подсказки: <c>true</c> - устанавливается
		/// подсказка, <c>false</c> - подсказка удаляется.</param>
		public static void SpecifyNoLockHints(this Select source, bool useHint = true) {
			// A null select is ignored, so nested calls need not check for one.
			if (source == null)
				return;
			// The main source, columns, condition, joins and unions are all covered; a table
			// reached only by a path not walked here keeps its hints as they are.
			SwitchNoLockHintsState(source.SourceExpression, useHint);
			SpecifyNoLockHints(source.Columns, useHint);
			if (source.HasCondition) {
				SpecifyNoLockHints(source.Condition, useHint);
			}
			if (source.HasJoins) {
				SpecifyNoLockHints(source.Joins, useHint);
			}
			if (source.HasUnionQueries) {
				SpecifyNoLockHints(source.UnionQueries, useHint);
			}
		}

		#endregion

	}

	#endregion

}
