/*
 * Defines the virtual lookup schema "SysCodeLookup", which adds one text column, Code, to the
 * columns its base lookup schema already builds. The base class drives the InitializeProperties
 * and InitializeColumns hooks, and each override calls the base first before setting or adding its
 * own parts. The schema creates SysCodeLookup entities, and Clone copies it through the copy
 * constructor.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysCodeLookupSchema

	/// <exclude/>
	[IsVirtual]
	public class SysCodeLookupSchema : SysBaseLookupSchema
	{

		#region Constructors: Public

		public SysCodeLookupSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysCodeLookupSchema(SysCodeLookupSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// The UId and ParentSchemaUId here are fixed literals. SysLicPackageSchema uses the
			// same parent GUID.
			UId = new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}");
			Name = "SysCodeLookup";
			ParentSchemaUId = new Guid("{DD293514-679A-43a5-B682-34F087AF1178}");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(CreateCodeColumn());
		}

		/// <summary>
		/// CreatedInSchemaUId and ModifiedInSchemaUId repeat the schema's GUID as a string literal
		/// instead of reading UId. If the UId set in InitializeProperties changes, these two
		/// literals must change with it.
		/// </summary>
		protected virtual EntitySchemaColumn CreateCodeColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{1863298b-7f5e-4eb9-9d62-2ba18e23fe2c}"),
				Name = "Code",
				CreatedInSchemaUId = new Guid("55728900-40F3-4d1b-B2E9-BD4728B5FAB6"),
				ModifiedInSchemaUId = new Guid("55728900-40F3-4d1b-B2E9-BD4728B5FAB6"),
				CreatedInPackageId = Constants.BasePackageId
			};
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysCodeLookup(userConnection);
		}

		public override object Clone() {
			return new SysCodeLookupSchema(this);
		}

		#endregion

	}

	#endregion

}
