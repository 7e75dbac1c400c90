/*
 * Response contract that carries an array of configured EntityOperation items under
 * "entityOperations"; nothing initializes the array, so it can be null.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using Norlelia.Core;
	using System.Runtime.Serialization;

	[DataContract]
	public class EntityOperationsResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Configured entity operations.
		/// </summary>
		[DataMember(Name = "entityOperations")]
		public EntityOperation[] EntityOperations { get; set; }

		#endregion
	}
}
