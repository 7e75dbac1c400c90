/*
 * Declares how a resource key string maps to its ResourceKind, either configuration or data.
 */
namespace Norlelia.Core.Translation
{
	internal interface IResourceKindResolver
	{
		ResourceKind GetResourceKind(string resourceKey);
	}
}
