/*
 * Response contract that returns an array of AdministratedObject items under
 * "administratedObjects"; nothing initializes the array, so it can be null.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using Norlelia.Core;
	using System.Runtime.Serialization;

	[DataContract]
	public class AdministratedObjectsResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Managed objects.
		/// </summary>
		[DataMember(Name = "administratedObjects")]
		public AdministratedObject[] AdministratedObjects { get; set; }

		#endregion
	}
}
