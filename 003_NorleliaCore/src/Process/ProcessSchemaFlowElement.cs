namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaFlowElement

	/// <summary>
	/// Element of the process flow: a node (event, activity, gateway) or a sequence flow.
	/// </summary>
	public class ProcessSchemaFlowElement : ProcessSchemaBaseElement
	{

		#region Constructors: Public

		public ProcessSchemaFlowElement() { }

		public ProcessSchemaFlowElement(ProcessSchema processSchema) : base(processSchema) { }

		public ProcessSchemaFlowElement(ProcessSchemaFlowElement source) : base(source) {
			ImageList = source.ImageList;
			ImageName = source.ImageName;
			EntitySchemaUId = source.EntitySchemaUId;
			SerializeToDB = source.SerializeToDB;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Resource group of the image of the element.
		/// </summary>
		public string ImageList { get; set; }

		/// <summary>
		/// Resource name of the image of the element.
		/// </summary>
		public string ImageName { get; set; }

		/// <summary>
		/// Address of the image of the element.
		/// </summary>
		public virtual string ImageUri {
			get {
				return string.IsNullOrEmpty(ImageName) ? string.Empty : ImageList + "/" + ImageName;
			}
		}

		/// <summary>
		/// Identifier of the entity schema the element works with.
		/// </summary>
		public virtual Guid EntitySchemaUId { get; set; }

		/// <summary>
		/// Whether the state of the element is stored in the database while the process runs.
		/// </summary>
		public bool SerializeToDB { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Does the work of an element that runs in the schema itself.
		/// </summary>
		protected virtual bool InternalExecute(ProcessExecutingContext context) {
			return true;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Sets the fixed properties (image, defaults) of a newly created element.
		/// </summary>
		internal virtual void InitializeProperties() { }

		/// <summary>
		/// Creates the run-time link of a sequence flow element.
		/// </summary>
		internal virtual SequenceFlow CreateSequenceFlowElement(FlowSchema flowSchema) {
			throw new NotSupportedException();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates the run-time element of the flow schema: a plain element named after the BPMN
		/// name of the schema element.
		/// </summary>
		public override FlowElement CreateFlowElement(FlowSchema flowSchema) {
			ValidateUtilities.CheckArgumentNull(flowSchema, "flowSchema");
			return flowSchema.CreateFlowElement(UId, Name, BpmnElementName);
		}

		public override object Clone() {
			return new ProcessSchemaFlowElement(this);
		}

		#endregion

	}

	#endregion

}
