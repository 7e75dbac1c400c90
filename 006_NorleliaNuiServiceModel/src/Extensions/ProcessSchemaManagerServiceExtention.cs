/*
 * Handles the lazy parameters of process schema elements. One path gives each lazy parameter a new
 * empty source value. The other collects identifiers of lazy parameters into a contract object.
 * Only elements implementing IParametrizedProcessSchemaElement are visited; all other elements are
 * skipped.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Core.Process;

	public static class ProcessSchemaManagerServiceExtention
	{
		private static IList<string> GetLazyPropertiesList(BaseProcessSchema schema) {
			var lazyPropertiesList = new List<string>();
			foreach (BaseProcessSchemaElement baseProcessSchemaElement in schema.BaseElements) {
				var parametrizedElement = baseProcessSchemaElement as IParametrizedProcessSchemaElement;
				if (parametrizedElement != null) {
					IEnumerable<ProcessSchemaParameter> lazyParameters = parametrizedElement.ForceGetParameters()
						.Where(p => p.IsLazy);
					// Each entry is "elementUId.parameterUId", so the same parameter UId on two
					// elements yields two distinct entries.
					lazyPropertiesList.AddRange(lazyParameters.Select(
						parameter => string.Format("{0}.{1}", parametrizedElement.UId, parameter.UId)));
				}
			}
			return lazyPropertiesList;
		}

		private static void SetEmptyValueToLazyParameters(ProcessSchemaParameterCollection parameters) {
			foreach (ProcessSchemaParameter parameter in parameters) {
				if (parameter.IsLazy) {
					// Assigns a fresh value object rather than editing the old one, so the
					// parameter no longer holds its previous source value.
					parameter.SourceValue = new ProcessSchemaParameterValue();
				}
			}
		}

		public static void InitializeLazyProperties(
					this BaseProcessSchema source) {
			foreach (BaseProcessSchemaElement baseProcessSchemaElement in source.BaseElements) {
				var parametrizedElement = baseProcessSchemaElement as IParametrizedProcessSchemaElement;
				if (parametrizedElement != null) {
					SetEmptyValueToLazyParameters(parametrizedElement.ForceGetParameters());
				}
			}
		}

		public static void SetLazyPropertiesList(
					this Nui.ServiceModel.DataContract.LazyPropertiesSchema source,
					BaseProcessSchema schema) {
			source.LazyProperties = GetLazyPropertiesList(schema);
		}
	}
}
