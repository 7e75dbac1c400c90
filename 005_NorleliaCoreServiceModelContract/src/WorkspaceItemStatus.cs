/*
 * Reports three optional need flags and a lastError text for a workspace item, nested under the
 * item's status key.
 */
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract {
	#region Class: WorkspaceItemStatus

	[DataContract]
	public class WorkspaceItemStatus
	{
		#region Properties: Public

		/// <summary>
		/// With EmitDefaultValue off, a null flag is omitted but false is still written, since a
		/// nullable bool defaults to null.
		/// </summary>
		[DataMember(Name = "needInstall", EmitDefaultValue = false)]
		public bool? NeedInstall {
			get; set;
		}

		[DataMember(Name = "needUpdateSourceCode", EmitDefaultValue = false)]
		public bool? NeedUpdateSourceCode {
			get; set;
		}

		[DataMember(Name = "needUpdateStructure", EmitDefaultValue = false)]
		public bool? NeedUpdateStructure {
			get; set;
		}

		[DataMember(Name = "lastError")]
		public string LastError {
			get; set;
		}

		#endregion
	}

	#endregion

}
