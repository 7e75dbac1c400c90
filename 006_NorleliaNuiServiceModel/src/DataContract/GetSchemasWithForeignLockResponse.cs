/*
 * Response contract that extends BaseResponse with a string array, serialized as lockedSchemas,
 * and serves as the declared reply to GetSchemasWithForeignLockRequest.
 */
namespace Norlelia.Nui.ServiceModel.DataContract {

	using System.Runtime.Serialization;
	using Norlelia.Core.Packages;

	#region Class: GetSchemasWithForeignLockResponse

	[DataContract]
	public class GetSchemasWithForeignLockResponse: BaseResponse {

        #region Properties: Public

        [DataMember(Name = "lockedSchemas")]
		public string[] LockedSchemas { get; set; }

        #endregion
	}

	#endregion

}
