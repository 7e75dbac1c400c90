/*
 * Generic response that puts a sequence of values under the "values" key, next to the fields of
 * BaseResponse.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Common;

	[DataContract]
	public class ListResponse<T>: BaseResponse
	{

		#region Properties: Public

		[DataMember(Name = "values")]
		public IEnumerable<T> Values {get; set;}

		#endregion
	}
}
