/*
 * Mail message carried through the data contract, holding a subject, plain and HTML bodies,
 * untyped attachments and address dictionaries; MailItemUtilities.ConvertToMailString formats such
 * a dictionary, using keys as addresses and values as optional display names.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class MailItemDataContract
	{
		[DataMember]
		public List<object> Attachments { get; set; }

		[DataMember]
		public string Subject { get; set; }

		[DataMember]
		public string Body { get; set; }

		[DataMember]
		public string HTMLBody { get; set; }

		/// <summary>
		/// EmitDefaultValue true is already DataMember's default, so BCC, like the other members,
		/// is written even when null.
		/// </summary>
		[DataMember(EmitDefaultValue = true)]
		public Dictionary<string, string> BCC { get; set; }

		[DataMember]
		public Dictionary<string, string> CC { get; set; }

		[DataMember]
		public string Companies { get; set; }

		[DataMember]
		public Dictionary<string, string> Recepient { get; set; }

		[DataMember]
		public Dictionary<string, string> Sender { get; set; }
	}
}
