/*
 * Request naming one schema, sent under the JSON key schemaName.
 */
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract.AppearanceSettings.Modals
{
	[DataContract]
	public class GetAppearanceSettingsRequest
	{
		[DataMember(Name = "schemaName")]
		public string SchemaName { get; set; }
	}
}
