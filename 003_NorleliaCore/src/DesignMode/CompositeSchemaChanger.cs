/*
 * Forwards every schema-change call, including transaction control and disposal, to each
 * registered ISchemaChanger in the order they were added, so one object can stand in for several
 * change targets. Nothing is caught, so an exception from one provider ends the loop and later
 * providers never receive that call.
 */
namespace Norlelia.Core.DesignMode
{
	using System.IO;
	using Norlelia.Core.Configuration;

	internal class CompositeSchemaChanger : BaseComposite<ISchemaChanger>, ISchemaChanger
	{

		#region Constructors: Public

		public CompositeSchemaChanger(ISchemaChanger item) : base(item) {}

		#endregion

		#region Methods: Public

		public void StartTransaction() {
			foreach (ISchemaChanger schemaChanger in Providers) {
				schemaChanger.StartTransaction();
			}
		}

		/// <summary>
		/// Commit and rollback walk the providers in the same order as StartTransaction, not in
		/// reverse.
		/// </summary>
		public void CommitTransaction() {
			foreach (ISchemaChanger schemaChanger in Providers) {
				schemaChanger.CommitTransaction();
			}
		}

		public void RollbackTransaction() {
			foreach (ISchemaChanger schemaChanger in Providers) {
				schemaChanger.RollbackTransaction();
			}
		}

		public void Dispose() {
			foreach (ISchemaChanger schemaChanger in Providers) {
				schemaChanger.Dispose();
			}
		}

		public void SaveItem(SysSchema schema) {
			foreach (ISchemaChanger schemaChanger in Providers) {
				schemaChanger.SaveItem(schema);
			}
		}

		public void SaveMetaData(Stream metaData, SysSchema sysSchema) {
			foreach (ISchemaChanger schemaChanger in Providers) {
				schemaChanger.SaveMetaData(metaData, sysSchema);
			}
		}

		public void SaveExtraProperties(ISchemaManagerItem item) {
			foreach (ISchemaChanger schemaChanger in Providers) {
				schemaChanger.SaveExtraProperties(item);
			}
		}

		#endregion

	}
}
