/*
 * Searches a PageControl's subtree for a design item whose key, read by a selector the caller
 * passes in, equals a given value. Inner property items are the non-null values of public,
 * non-indexed properties typed as IDesignItem. Their children are read one level deep, from those
 * items that are enumerable. FindPageControl walks child controls depth first and returns the
 * first match. FindInnerPropertyItem looks only at this control's inner items, while
 * FindParentDesignItem returns the container of the match instead of the match itself. Each search
 * returns null at once when the value is null or equals the given empty value.
 */
namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Web.UI;
	using Norlelia.Core;

	#endregion

	#region Class: PageControl

	/// <summary>
	/// The searches of <see cref="PageControl"/> through its child controls and its inner
	/// property items (the design items its properties hold).
	/// </summary>
	public partial class PageControl
	{
		#region Methods: Private

		/// <summary>
		/// Only the declared property type is checked, so a property typed as object that holds a
		/// design item is not returned.
		/// </summary>
		private IEnumerable<IDesignItem> GetInnerPropertyItems() {
			foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
				if (property.GetIndexParameters().Length > 0 || !typeof(IDesignItem).IsAssignableFrom(property.PropertyType)) {
					continue;
				}
				var item = property.GetValue(this, null) as IDesignItem;
				if (item != null) {
					yield return item;
				}
			}
		}

		/// <summary>
		/// A non-enumerable item yields nothing; entries that are not design items are skipped, and
		/// nested collections are not entered.
		/// </summary>
		private static IEnumerable<IDesignItem> GetItems(IDesignItem item) {
			var items = item as IEnumerable;
			if (items == null) {
				yield break;
			}
			foreach (object child in items) {
				var designItem = child as IDesignItem;
				if (designItem != null) {
					yield return designItem;
				}
			}
		}

		private PageControl FindPageControl<T>(T value, T emptyValue, Func<PageControl, T> getValueFunc,
				bool ignorePageControl) {
			if (value == null || value.Equals(emptyValue)) {
				return null;
			}
			return FindPageControl(this, value, getValueFunc, ignorePageControl);
		}

		private static PageControl FindPageControl<T>(Control parent, T value, Func<PageControl, T> getValueFunc,
				bool ignorePageControl) {
			// This control itself is never compared. A child page control that does not match is
			// always searched below it; any other child is searched below only when
			// ignorePageControl is true, otherwise its whole subtree is skipped.
			foreach (Control child in parent.Controls) {
				var pageControl = child as PageControl;
				if (pageControl != null) {
					if (value.Equals(getValueFunc(pageControl))) {
						return pageControl;
					}
				} else if (!ignorePageControl) {
					continue;
				}
				PageControl found = FindPageControl(child, value, getValueFunc, ignorePageControl);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		private IDesignItem FindInnerPropertyItem<T>(T value, T emptyValue, Func<IDesignItem, T> getValueFunc,
				bool searchItems) {
			if (value == null || value.Equals(emptyValue)) {
				return null;
			}
			foreach (IDesignItem item in GetInnerPropertyItems()) {
				if (value.Equals(getValueFunc(item))) {
					return item;
				}
				if (!searchItems) {
					continue;
				}
				foreach (IDesignItem child in GetItems(item)) {
					if (value.Equals(getValueFunc(child))) {
						return child;
					}
				}
			}
			return null;
		}

		private IDesignItem FindParentDesignItem<T>(T value, T emptyValue, Func<IDesignItem, T> getValueFunc) {
			if (value == null || value.Equals(emptyValue)) {
				return null;
			}
			// When the value matches a child of an inner collection item, that collection item is
			// returned; when it matches the inner item itself or a direct child page control, this
			// control is returned.
			foreach (IDesignItem item in GetInnerPropertyItems()) {
				if (value.Equals(getValueFunc(item))) {
					return this;
				}
				foreach (IDesignItem child in GetItems(item)) {
					if (value.Equals(getValueFunc(child))) {
						return item;
					}
				}
			}
			foreach (Control child in Controls) {
				var pageControl = child as PageControl;
				if (pageControl == null) {
					continue;
				}
				if (value.Equals(getValueFunc(pageControl))) {
					return this;
				}
				IDesignItem found = pageControl.FindParentDesignItem(value, emptyValue, getValueFunc);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		#endregion
	}

	#endregion
}
