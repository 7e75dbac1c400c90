using System;
using System.Collections.Generic;
using Norlelia.Common;

namespace Norlelia.Common
{
	
	/// <summary>
	/// Extension methods that add collection items or a template around the text already held by an
	/// AdaptiveStringBuilder.
	/// </summary>
	public static class AdaptiveStringBuilderUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Appends items to <paramref name="source"/>.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="collection"></param>
		/// <exception cref="ArgumentNullException">collection</exception>
		public static void AppendCollection(this AdaptiveStringBuilder source, ICollection<string> collection)
		{
			// A null collection throws NullReferenceException here rather than
			// ArgumentNullException. An empty one leaves the builder untouched.
			if (collection.Count == 0) {
				return;
			}
			foreach (var item in collection) {
				// Null and empty items are skipped, so no placeholder or separator is written for
				// them.
				if (!string.IsNullOrEmpty(item)) {
					source.Append(item);
				}
			}
		}

		/// <summary>
		/// Преобразует элементы <paramref name="collection"/> (используя <paramref name="func"/>) к строке и добавляет ее.
		/// </summary>
		/// <param name="source">Построитель.</param>
		/// <param name="collection">Содержит элементы, которые нужно преоброзовать к строке.
		/// Не может быть <b>null</b> или путой коллекцией. Элементы не могут быть <b>null</b>.</param>
		/// <param name="func">Преобразует тип <typeparamref name="T"/> к <typeparamref name="String"/>.</param>
		/// <exception cref="ArgumentNullException">collection</exception>
		public static void AppendCollection<T>(this AdaptiveStringBuilder source, ICollection<T> collection,
			Func<T, string> func) {
			// A null collection fails here. An empty one returns before func is ever called.
			if (collection.Count == 0) {
				return;
			}
			foreach (var item in collection) {
				// func runs once per item, including null items. A null or empty result is dropped
				// rather than appended.
				string formatItem = func(item);
				if (!string.IsNullOrEmpty(formatItem)) {
					source.Append(formatItem);
				}
			}
		}

		/// <summary>
		/// Оборачивает строки промежутка.
		/// </summary>
		/// <param name="source">Интерфейс построителя строк переменной длины.</param>
		/// <param name="template">Шаблон строки (например, "delete from [{0}]").</param>
		/// <exception cref="InvalidOperationException">Invalid template: {0}</exception>
		public static void DecorateWithSimpleTemplate(this AdaptiveStringBuilder source, string template) 
		{
			// The template must hold exactly one "{0}". For example, "delete from [{0}]" splits
			// into "delete from [" and "]". Zero or two placeholders give a part count other than
			// 2 and throw.
			string[] parts = template.Split(new[] { "{0}" }, StringSplitOptions.None);
			if (parts.Length != 2) {
				throw new InvalidOperationException(string.Format("Invalid template: {0}", template));
			}
			// The prefix goes before the existing content and the suffix after it, so the current
			// text takes the place of {0}.
			source.InsertAtBegin(parts[0]);
			source.Append(parts[1]);
		}
		#endregion

	}

}
