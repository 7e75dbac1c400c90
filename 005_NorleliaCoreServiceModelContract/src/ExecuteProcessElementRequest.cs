namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Requests execution of the single process element named by UId.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ExecuteProcessElementRequest : BaseProcessRequest
	{
		#region Properties: Public

		/// <summary>
		/// Uid of elements in process schema.
		/// </summary>
		[DataMember(Name = "processElementUId")]
		public Guid ProcessElementUId {get; set;}

		#endregion
	}
}
