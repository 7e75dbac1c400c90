/*
 * Appearance settings payload whose only member is the modal settings, sent under the JSON key
 * modalSettings.
 */
using System.Runtime.Serialization;
using Norlelia.Core.AppearanceSettings.Models;

namespace Norlelia.Core.ServiceModelContract.AppearanceSettings.Modals
{
	[DataContract]
	public class AppearanceSettingsDto
	{
		[DataMember(Name = "modalSettings")]
		public ModalSettingsDto ModalSettings { get; set; }
	}
}
