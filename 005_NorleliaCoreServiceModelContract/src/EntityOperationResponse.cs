/*
 * Response contract that carries one configured EntityOperation under "entityOperation", in
 * addition to the BaseResponse members.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using Norlelia.Core;
	using System.Runtime.Serialization;

	[DataContract]
	public class EntityOperationResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Configured entity operation.
		/// </summary>
		[DataMember(Name = "entityOperation")]
		public EntityOperation EntityOperation { get; set; }

		#endregion
	}
}
