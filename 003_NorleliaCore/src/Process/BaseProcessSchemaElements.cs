/*
 * Searches a process schema's elements by UId or name. Every lookup walks the enumerator from the
 * schema's dependency factory, so the search covers exactly what that factory yields. Find* return
 * the first match or null. Get* call them and turn a null result into ItemNotFoundException with a
 * localized message.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Norlelia.Common;

	internal class BaseProcessSchemaElements<T> : IBaseProcessSchemaElements, IEnumerable<BaseProcessSchemaElement>
			where T : BaseProcessSchema
	{

		#region Properties: Protected

		protected T Schema {
			get;
			private set;
		}

		#endregion

		#region Constructors: Public

		public BaseProcessSchemaElements(T schema) {
			Schema = schema;
		}

		#region Methods: Private

		/// <summary>
		/// Returns the first element for which condition is true, or null after a full pass. The
		/// using block disposes the enumerator on both paths.
		/// </summary>
		protected BaseProcessSchemaElement Find(Func<BaseProcessSchemaElement, bool> condition) {
			using (IEnumerator<BaseProcessSchemaElement> enumerator = GetEnumerator()) {
				while (enumerator.MoveNext()) {
					BaseProcessSchemaElement baseElement = enumerator.Current;
					if (condition(baseElement)) {
						return baseElement;
					}
				}
				return null;
			}
		}

		public IEnumerator<BaseProcessSchemaElement> GetEnumerator() {
			// Takes a new enumerator from the dependency factory on each call instead of caching
			// elements.
			return Schema.DependencyFactory.ElementsEnumerator;
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion

		#endregion

		public virtual BaseProcessSchemaElement FindByUId(Guid uid) {
			return Find(element => element.UId == uid);
		}

		public BaseProcessSchemaElement GetByUId(Guid uid) {
			BaseProcessSchemaElement result = FindByUId(uid);
			if (result == null) {
				// The UId appears in "B" format, uppercased, for example
				// "{0CA3B659-4C55-475D-874E-BDA6EBB3E77D}".
				throw new ItemNotFoundException(
					string.Format(new LocalizableString("Norlelia.Core", "MetaItemCollection.Exception.ItemNotFoundBy.UId"),
						uid.ToString("B").ToUpper()));
			}
			return result;
		}

		#region Methods: Public

		public virtual BaseProcessSchemaElement FindByName(string name) {
			// Names are compared with ordinary case-sensitive string equality, and the first match
			// wins when names repeat.
			return Find(element => element.Name == name);
		}

		public BaseProcessSchemaElement GetByName(string name) {
			BaseProcessSchemaElement result = FindByName(name);
			if (result != null) {
				return result;
			}
			throw new ItemNotFoundException(
				string.Format(new LocalizableString("Norlelia.Core",
					"MetaItemCollection.Exception.ItemNotFoundBy.Name"), name));
		}

		#endregion
	}
}
