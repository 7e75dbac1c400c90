/*
 * Request contract carrying a package UId and an array of schema names as strings; IReturn
 * declares GetSchemasWithForeignLockResponse as its reply type.
 */
namespace Norlelia.Nui.ServiceModel.DataContract {

	using System;
	using System.Runtime.Serialization;

	#region Class: GetSchemasWithForeignLock

	[DataContract]
	public class GetSchemasWithForeignLockRequest : IReturn<GetSchemasWithForeignLockResponse> {

        #region Properties: Public

        [DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }

		[DataMember(Name = "schemas")]
		public string[] Schemas { get; set; }

		#endregion

	}

	#endregion

}
