/*
 * Creates a new database-backed combined schema provider on each call.
 */
namespace Norlelia.Core
{
	internal class CombinedSourceSchemaProviderFactory
	{
		internal static ICombinedSourceSchemaProvider CreateInstance() {
			return new CombinedSourceSchemaDBProvider();
		}
	}

}
