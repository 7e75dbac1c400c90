/*
 * Generic base for a schema's dependency factory. Subclasses hold the typed schema and supply the
 * flow schema generator and the element factory for a given process. By default it enumerates the
 * schema's base elements.
 */
namespace Norlelia.Core.Process
{
	using System.Collections.Generic;

	internal abstract class BaseProcessSchemaDependencyFactory<T> : IProcessSchemaDependencyFactory
			where T : BaseProcessSchema
	{

		#region Properties: Protected

		protected T Schema {
			get;
			set;
		}

		#endregion

		#region Properties: Public

		public abstract IFlowSchemaGenerator FlowSchemaGenerator { get; }

		#endregion

		#region Constructors: Protected

		protected BaseProcessSchemaDependencyFactory() { }

		#endregion

		#region Methods: Public

		public abstract IProcessElementFactory CreateProcessElementFactory(ProcessComponentSet process);

		#endregion

		#region Properties: Public

		public virtual IEnumerator<BaseProcessSchemaElement> ElementsEnumerator {
			get {
				// Each read starts a new enumeration of GetBaseSchemaElements, so callers get a
				// fresh enumerator every time.
				return Schema.GetBaseSchemaElements().GetEnumerator();
			}
		}

		#endregion

	}
}
