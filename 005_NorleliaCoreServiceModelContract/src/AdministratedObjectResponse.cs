/*
 * Response contract that wraps a single AdministratedObject under the JSON name
 * "administratedObject", alongside the BaseResponse members.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using Norlelia.Core;
	using System.Runtime.Serialization;

	[DataContract]
	public class AdministratedObjectResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// The administered object.
		/// </summary>
		[DataMember(Name = "administratedObject")]
		public AdministratedObject AdministratedObject { get; set; }

		#endregion
	}
}
