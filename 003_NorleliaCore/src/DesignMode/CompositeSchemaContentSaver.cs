/*
 * Broadcasts each content save to every registered ISchemaContentSaver in insertion order, using
 * the ForEach helper over Providers.
 */
namespace Norlelia.Core.DesignMode
{
	using System.IO;
	using Norlelia.Common;

	internal class CompositeSchemaContentSaver : BaseComposite<ISchemaContentSaver>, ISchemaContentSaver
	{

		#region Constructors: Public

		public CompositeSchemaContentSaver(ISchemaContentSaver item) : base(item) {}

		#endregion

		#region Methods: Public

		public void SaveDependencies(IManagerItem descriptor, ClientUnitSchemaDependencyCollection dependencyCollection) {
			Providers.ForEach(item => item.SaveDependencies(descriptor, dependencyCollection));
		}

		/// <summary>
		/// The same Stream object goes to each saver, so if one reads it without rewinding, the
		/// next starts from where that read stopped.
		/// </summary>
		public void SaveJs(ItemDescriptor schema, Stream content) {
			Providers.ForEach(item => item.SaveJs(schema, content));
		}

		public void SaveLess(ItemDescriptor schema, Stream content) {
			Providers.ForEach(item => item.SaveLess(schema, content));
		}

		public void SaveCs(ItemDescriptor schema, Stream content) {
			Providers.ForEach(item => item.SaveCs(schema, content));
		}

		#endregion
	}
}
