namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaIntermediateThrowSignalEvent

	/// <summary>
	/// Intermediate event that throws a named signal; processes waiting for it continue.
	/// </summary>
	[MetaType("{0F5B2C3A-6E1D-4C4B-8D55-3B0E6F2C1A22}")]
	public class ProcessSchemaIntermediateThrowSignalEvent : ProcessSchemaThrowEvent
	{

		#region Constructors: Public

		public ProcessSchemaIntermediateThrowSignalEvent() {
			Initialize();
		}

		public ProcessSchemaIntermediateThrowSignalEvent(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		public ProcessSchemaIntermediateThrowSignalEvent(ProcessSchemaIntermediateThrowSignalEvent source)
				: base(source) {
			Initialize();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the thrown signal; kept in <see cref="ProcessSchemaEvent.Message"/>.
		/// </summary>
		public string Signal {
			get {
				return Message;
			}
			set {
				Message = value;
			}
		}

		#endregion

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "ITS";
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaIntermediateThrowSignalEvent(this);
		}

		#endregion

	}

	#endregion

}
