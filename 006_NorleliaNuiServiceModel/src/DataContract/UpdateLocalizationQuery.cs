/*
 * UpdateQuery as a distinct type, with no added members or behavior.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	public class UpdateLocalizationQuery : UpdateQuery
	{ }
}
