/*
 * Returns a schema item's group name: the instance's own group when it has no extra properties,
 * otherwise the "Group" extra property as text, or empty.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using Norlelia.Core;

	public static class ClientUnitSchemaManagerItemExtensions
	{
		public static string GetGroupName(this ISchemaManagerItem<ClientUnitSchema> source) {
			var extraProperties = source.ExtraProperties;
			if (extraProperties.Count == 0) {
				return source.Instance.Group;
			}
			var groupProperty = extraProperties.Contains("Group") ? extraProperties.GetByName("Group") : null;
			return groupProperty?.Value?.ToString() ?? string.Empty;
		}
	}
}
