/*
 * Modal settings payload carrying a single ModalSize value, serialized under the key size.
 */
using System.Runtime.Serialization;
using Norlelia.Core.AppearanceSettings.Models;

namespace Norlelia.Core.ServiceModelContract.AppearanceSettings.Modals
{
	[DataContract]
	public class ModalSettingsDto
	{
		[DataMember(Name = "size")]
		public ModalSize Size { get; set; }
	}
}
