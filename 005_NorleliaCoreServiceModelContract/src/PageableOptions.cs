/*
 * Paging settings: how many rows to return, in which direction, and the last primary column value
 * already seen.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class PageableOptions {

		[DataMember]
		public int PageableRowCount { get; set; }

		[DataMember]
		public PageableDirection PageableDirection { get; set; }

		[DataMember]
		public string LastPrimaryColumnValue { get; set; }
	}
}
