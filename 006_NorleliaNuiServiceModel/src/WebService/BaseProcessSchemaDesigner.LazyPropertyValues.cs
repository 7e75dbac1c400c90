namespace Norlelia.Nui.ServiceModel.WebService
{
	using System.Linq;
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;

	public abstract partial class BaseProcessSchemaDesigner<TSchema>
	{

		#region Methods: Private

		/// <summary>
		/// Takes the values of the lazy properties that the client did not load (so did not send) from the
		/// stored schema; a schema not stored yet keeps the values it has.
		/// </summary>
		private void RestoreLazyPropertyValues(ContractBaseProcessSchema<TSchema> schema, ISchemaManagerItem managerItem) {
			if (schema.LazyProperties == null || schema.LazyProperties.Count == 0) {
				return;
			}
			var designSchema = (BaseProcessSchema)managerItem.Instance;
			var existingSchema = SchemaManager.FindInstanceByUId(managerItem.UId) as BaseProcessSchema;
			foreach (string lazyProperty in schema.LazyProperties) {
				if (schema.LoadedLazyProperties != null && schema.LoadedLazyProperties.Contains(lazyProperty)) {
					continue;
				}
				RestoreLazyPropertyValue(existingSchema, designSchema, lazyProperty);
			}
		}

		#endregion

	}
}
