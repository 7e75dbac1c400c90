/*
 * Takes values from the schema manager named SourceCodeSchemaManager and reports the name of the
 * method used to fetch them.
 */
using Norlelia.Core;
using Norlelia.Core.Factories;
using Norlelia.Common;

namespace Norlelia.UI.WebControls {
	public class SourceCodeSchemaProvider : DesignModeSchemaManagerExceptedUIdValuesProvider
	{
		public override string DataGetMethod {
			get { return "GetSourceCodeSchemaManagerExceptedDataProviderValues"; }
		}

		protected override IManager GetValuesManager(UserConnection userConnection, object sourceObject) {
			var manager = userConnection.GetSchemaManager("SourceCodeSchemaManager");
			return manager;
		}
	}
}
