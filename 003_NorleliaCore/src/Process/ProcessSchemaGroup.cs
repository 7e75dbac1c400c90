/*
 * Groups diagram elements by keeping only their identifiers. The elements are looked up in the
 * owning process schema each time CategorizedFlowElements is read. Constructors set the BPMN
 * element name to "GR". The copy gets its own list of identifiers, so the two groups do not share
 * one collection.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaGroup

	/// <summary>
	/// Group of diagram elements.
	/// </summary>
	public class ProcessSchemaGroup : ProcessSchemaArtifact
	{

		#region Fields: Private

		/// <summary>
		/// Created on first read, and a null set through the setter is replaced by an empty
		/// collection on the next read.
		/// </summary>
		private Collection<Guid> _categorizedFlowElementsUIds;

		#endregion

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "GR";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaGroup() {
			Initialize();
		}

		public ProcessSchemaGroup(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		public ProcessSchemaGroup(ProcessSchemaGroup source) : base(source) {
			Initialize();
			CategorizedFlowElementsUIds = new Collection<Guid>(new List<Guid>(source.CategorizedFlowElementsUIds));
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifiers of the elements in the group.
		/// </summary>
		public Collection<Guid> CategorizedFlowElementsUIds {
			get {
				return _categorizedFlowElementsUIds ?? (_categorizedFlowElementsUIds = new Collection<Guid>());
			}
			set {
				_categorizedFlowElementsUIds = value;
			}
		}

		/// <summary>
		/// Elements in the group.
		/// </summary>
		public IEnumerable<ProcessSchemaBaseElement> CategorizedFlowElements {
			get {
				var result = new List<ProcessSchemaBaseElement>();
				// A group not attached to a schema yields an empty list instead of failing.
				if (ProcessSchema == null) {
					return result;
				}
				foreach (Guid uid in CategorizedFlowElementsUIds) {
					// Identifiers with no matching element are skipped, so the result can be
					// shorter than the identifier list.
					ProcessSchemaBaseElement element = ProcessSchema.FindBaseElementByUId(uid);
					if (element != null) {
						result.Add(element);
					}
				}
				return result;
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaGroup(this);
		}

		#endregion

	}

	#endregion

}
