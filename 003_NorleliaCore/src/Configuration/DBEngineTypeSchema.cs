/*
 * Defines the value list of database engine kinds. InitializeProperties sets the list's identity
 * and parent, and InitializeItems fills in the items after the base list is set up.
 */
using Newtonsoft.Json;

namespace Norlelia.Core.Configuration
{
	#region Class: DBEngineTypeSchema

	public class DBEngineTypeSchema : ValueListSchema
	{

		#region Constructors: Public

		public DBEngineTypeSchema(ValueListSchemaManager valueListSchemaManager)
			: base(valueListSchemaManager) {
		}

		public DBEngineTypeSchema(DBEngineTypeSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		public DBEngineTypeSchema(DBEngineTypeSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new System.Guid("{79F29B29-707C-46D9-9BAA-BC66D412A11F}");
			Name = "DBEngineType";
			ParentSchemaUId = new System.Guid("ffd66d1f-f7a2-4812-88bf-7df6ddb90753");
			CreatedInPackageId = new System.Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6");
			Flags = false;
			AutoValues = false;
		}

		protected override void InitializeItems() {
			// The base items go in first, so these two entries come after any the base list adds.
			// Each value is written out here: 0 for MSSql and 1 for Oracle.
			base.InitializeItems();
			Items.Add(new ValueListSchemaItem() { Name = "MSSql", Value = 0});
			Items.Add(new ValueListSchemaItem() { Name = "Oracle", Value = 1});
		}

		#endregion

	}

	#endregion

}
