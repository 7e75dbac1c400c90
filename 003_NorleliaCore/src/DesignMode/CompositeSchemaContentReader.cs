/*
 * Serves content reads from the first provider that answers. Providers are asked in insertion
 * order, and the first non-null stream, or the first true from ReadDependencies, stops the search.
 * With no answer, stream reads return null and ReadDependencies returns false.
 */
namespace Norlelia.Core.DesignMode
{
	using System;
	using System.IO;

	internal class CompositeSchemaContentReader : BaseComposite<ISchemaContentReader>, ISchemaContentReader
	{

		#region Constructors: Public

		public CompositeSchemaContentReader(ISchemaContentReader item) : base(item) {}

		#endregion

		#region Methods: Private

		/// <summary>
		/// For example, if the first provider returns null and the second returns a stream, that
		/// stream is returned and a third provider is never asked.
		/// </summary>
		private Stream GetStream(Func<ISchemaContentReader, Stream> readContent) {
			foreach (ISchemaContentReader item in Providers) {
				Stream stream = readContent(item);
				if (stream != null) {
					return stream;
				}
			}
			return null;
		}

		#endregion

		#region Methods: Public

		public bool ReadDependencies(MetaItem item, ClientUnitSchemaDependencyCollection dependencies) {
			foreach (ISchemaContentReader item1 in Providers) {
				if (item1.ReadDependencies(item, dependencies)) {
					return true;
				}
			}
			return false;
		}

		public Stream ReadJs(ItemDescriptor schema) {
			return GetStream(schemaContentReader => schemaContentReader.ReadJs(schema));
		}

		public Stream ReadLess(ItemDescriptor schema) {
			return GetStream(schemaContentReader => schemaContentReader.ReadLess(schema));
		}

		public Stream ReadCs(ItemDescriptor schema) {
			return GetStream(schemaContentReader => schemaContentReader.ReadCs(schema));
		}

		#endregion
	}
}
