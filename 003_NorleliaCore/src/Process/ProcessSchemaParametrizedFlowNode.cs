namespace Norlelia.Core.Process
{

	#region Class: ProcessSchemaParametrizedFlowNode

	using System.Collections.Generic;
	using Common;

	/// <summary>
	/// Describes the object scheme to work which the parameters of the node diagram are supported process.
	/// </summary>
	public class ProcessSchemaParametrizedFlowNode : ProcessSchemaFlowNode
	{
		#region Constructors: Protected

		protected ProcessSchemaParametrizedFlowNode() { }

		protected ProcessSchemaParametrizedFlowNode(ProcessSchemaFlowNode source) : base(source) { }

		protected ProcessSchemaParametrizedFlowNode(ProcessSchema processSchema) : base(processSchema) { }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Represents a process schema parameters of the node diagram.
		/// </summary>
		public virtual ProcessSchemaParameterCollection Parameters {
			get;
			private set;
		} = new ProcessSchemaParameterCollection();

		/// <summary>
		/// Schema of the node; its parameters belong to the same schema.
		/// </summary>
		public override IMetaSchema ParentMetaSchema {
			get => base.ParentMetaSchema;
			set {
				base.ParentMetaSchema = value;
				Parameters.ParentMetaSchema = value as MetaSchema;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Each parameter gets its own resource group, made by joining the node group, "Parameters"
		/// and the parameter name with dots. For example, group "Node1" and parameter "Amount" give
		/// "Node1.Parameters.Amount".
		/// </summary>
		protected internal override void InitializeLocalizableValues(IResourceStorage storage,
			string resourceManagerName, string resourceGroupName) {
			base.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName);
			foreach (ProcessSchemaParameter item in Parameters) {
				item.InitializeLocalizableValues(storage, resourceManagerName,
					StringUtilities.ConcatIfNotEmpty(new[] { resourceGroupName, "Parameters", item.Name }, "."));
			}
		}

		/// <summary>
		/// Adds the values of every parameter after those of the node, into the same collection.
		/// </summary>
		protected internal override void GetLocalizableValues(ICollection<LocalizableValue> values,
			bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			foreach (ProcessSchemaParameter item in Parameters) {
				item.GetLocalizableValues(values, includeInherited);
			}
		}

		/// <summary>
		/// The node loads its own values first, then each parameter loads its values.
		/// </summary>
		protected internal override void LoadLocalizableValues() {
			base.LoadLocalizableValues();
			foreach (ProcessSchemaParameter item in Parameters) {
				item.LoadLocalizableValues();
			}
		}

		#endregion

	}

	#endregion

}
