namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	#region Class: DeleteResponse

	/// <summary>
	/// Contract for response container for delete item service.
	/// </summary>
	[DataContract]
	public class DeleteResponse : BaseResponse
	{

		#region Constructors: Public

		///<summary>
		/// Initializes a new instance of the <see cref="DeleteResponse"/> class.
		///</summary>
		public DeleteResponse() : this(-1) {
		}
		
		///<summary>
		/// Initializes a new instance of the <see cref="DeleteResponse"/> class.
		///</summary>
		public DeleteResponse(int rowsAffected) {
			// The parameterless constructor passes -1, so a response built without a count reports
			// -1 instead of 0 rows.
			RowsAffected = rowsAffected;
		}

		#endregion
		
		#region Properties: Public

		/// <summary>
		/// Returned rows affected.
		/// </summary>
		[DataMember(Name = "rowsAffected")]
		public int RowsAffected { get; set; }

		#endregion

	}

	#endregion

}
