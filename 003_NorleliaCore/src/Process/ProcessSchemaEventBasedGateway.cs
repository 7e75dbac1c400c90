namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaEventBasedGateway

	/// <summary>
	/// Event-based gateway: the branch of the event that comes first is taken.
	/// </summary>
	public class ProcessSchemaEventBasedGateway : ProcessSchemaGateway
	{

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "EBG";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaEventBasedGateway() {
			Initialize();
		}

		public ProcessSchemaEventBasedGateway(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		public ProcessSchemaEventBasedGateway(ProcessSchemaEventBasedGateway source) : base(source) {
			Initialize();
			EventGatewayType = source.EventGatewayType;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// How the events after the gateway are awaited.
		/// </summary>
		public ProcessSchemaEventBasedGatewayType EventGatewayType { get; set; }

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaEventBasedGateway(this);
		}

		#endregion

	}

	#endregion

}
