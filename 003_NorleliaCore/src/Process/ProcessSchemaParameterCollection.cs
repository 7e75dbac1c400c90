/*
 * Holds the parameters of a process schema and binds each one to its owning schema as it is
 * inserted. When ParentMetaSchema is a ProcessSchema, each inserted parameter gets that schema and
 * builds its virtual schema before it enters the list, and removal clears the parameter's parent
 * link. Lookups by name and caption are ordinal, and the result and performer lookups allow at
 * most one flagged parameter each.
 */
namespace Norlelia.Core.Process
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	#endregion

	#region Class: ProcessSchemaParameterCollection

	public class ProcessSchemaParameterCollection : ProcessSchemaFactoryMetaItemCollection<ProcessSchemaParameter>
	{

		#region Constructors: Public

		public ProcessSchemaParameterCollection()
		{
		}

		public ProcessSchemaParameterCollection(ProcessSchemaParameterCollection source)
		{
			// ParentMetaSchema is set before copying so each Add below passes through InsertItem
			// with the schema already known, binding every copy to it.
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (ProcessSchemaParameter parameter in source) {
				Add(new ProcessSchemaParameter(parameter));
			}
		}

		#endregion

		#region Methods: Protected

		protected override void InsertItem(int index, ProcessSchemaParameter item)
		{
			var schema = ParentMetaSchema as ProcessSchema;
			if (schema != null) {
				item.ProcessSchema = schema;
				item.CreateVirtualSchema();
			}
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			// The item is read before the base removal, because afterwards the index no longer
			// refers to it.
			ProcessSchemaParameter parameter = this[index];
			base.RemoveItem(index);
			parameter.ParentMetaSchema = null;
		}

		#endregion

		#region Methods: Public

		public object Clone() {
			return new ProcessSchemaParameterCollection(this);
		}

		public bool ExistsByName(string name) {
			foreach (ProcessSchemaParameter parameter in this) {
				if (string.Equals(parameter.Name, name, StringComparison.Ordinal)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The name as given is tried first; while ExistsByName finds a match, the incremented
		/// counter is appended to the current candidate, so an unused name comes back unchanged.
		/// </summary>
		public string GetUniqueName(string name) {
			string actualName = name;
			int number = 0;
			while (ExistsByName(actualName)) {
				actualName = actualName + (number += 1);
			}
			return actualName;
		}

		public ProcessSchemaParameter FindByCaption(string caption) {
			foreach (ProcessSchemaParameter parameter in this) {
				if (String.CompareOrdinal(parameter.Caption, caption) == 0) {
					return parameter;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets result parameter from parameter collection.
		/// </summary>
		/// <returns>
		/// <para>Result parameter from parameter collection.</para>
		/// <para>Null if not found.</para>
		/// </returns>
		public ProcessSchemaParameter GetResultParameter() {
			// All flagged parameters are gathered so that a duplicate can be detected: none gives
			// null, one is returned, and two or more throw with the parent schema's name.
			var seekMatchList = new LinkedList<ProcessSchemaParameter>();
			foreach (ProcessSchemaParameter parameter in this) {
				if (parameter.IsResult) {
					seekMatchList.AddLast(parameter);
				}
			}
			if (seekMatchList.Count > 1) {
				throw new InvalidObjectStateException(
					new LocalizableString("Norlelia.Core", "ProcessSchemaParameterCollection.Exception.IncorrectResultParameterNumber"), ParentMetaSchema.Name);
			}
			return (seekMatchList.Count == 0) ? null : seekMatchList.First.Value;
		}

		/// <summary>
		/// Gets performer parameter from parameter collection.
		/// </summary>
		/// <returns>
		/// <para>Parameter assignee get out of the collection.</para>
		/// <para>Null if not found.</para>
		/// </returns>
		public ProcessSchemaParameter GetPerformerParameter() {
			var seekMatchList = new LinkedList<ProcessSchemaParameter>();
			foreach (ProcessSchemaParameter parameter in this) {
				if (parameter.IsPerformer) {
					seekMatchList.AddLast(parameter);
				}
			}
			if (seekMatchList.Count > 1) {
				throw new InvalidObjectStateException(
					new LocalizableString("Norlelia.Core", "ProcessSchemaParameterCollection.Exception.IncorrectPerformerParameterNumber"),
					ParentMetaSchema.Name);
			}
			return (seekMatchList.Count == 0) ? null : seekMatchList.First.Value;
		}

		public IEnumerable<ProcessSchemaParameter> GetDynamicParameters() {
			// Filtering is deferred, so the sequence reflects the collection as it is when
			// enumerated, not when this method is called.
			return this.Select(parameter => parameter).Where(parameter => parameter.IsDynamic);
		}

		#endregion

	}

	#endregion

}
