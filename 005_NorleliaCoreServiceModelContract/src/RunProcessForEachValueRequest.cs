/*
 * Run-for-each-value request that carries the string values to pass to the process, serialized as
 * "values".
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;
	using System.Collections.Generic;

	[DataContract]
	public class RunProcessForEachValueRequest : BaseRunProcessForEachValueRequest
	{
		#region Properties: Public

		/// <summary>
		/// Process parameter values.
		/// </summary>
		[DataMember(Name = "values")]
		public List<string> Values {get; set;} = new List<string>();

		#endregion
	}
}
