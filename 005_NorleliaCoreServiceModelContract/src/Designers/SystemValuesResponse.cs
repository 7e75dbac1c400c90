/*
 * Response that adds an array of LookupValue items under the "items" key to BaseResponse.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Runtime.Serialization;
	using Norlelia.Common;

	[DataContract]
	public class SystemValuesResponse : BaseResponse
	{

		#region Properties: Public

		[DataMember(Name = "items")]
		public LookupValue[] Items { get; set; }

		#endregion
	}
}
