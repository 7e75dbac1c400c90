/*
 * Declares the SysPackageSqlScriptInstallType value list, a fixed set of two named items with
 * explicit integer values. The base class initializes properties and items first, then this schema
 * sets its identity and appends its own items.
 */
namespace Norlelia.Core.Configuration {

	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Packages;

	#region Class: SysPackageSqlScriptInstallTypeSchema

	/// <exclude/>
	public class SysPackageSqlScriptInstallTypeSchema : ValueListSchema
	{

		#region Constructors: Public

		public SysPackageSqlScriptInstallTypeSchema(ValueListSchemaManager valueListSchemaManager)
			: base(valueListSchemaManager) {
		}

		public SysPackageSqlScriptInstallTypeSchema(SysPackageSqlScriptInstallTypeSchema source)
			: base(source) {
		}

		public SysPackageSqlScriptInstallTypeSchema(SysPackageSqlScriptInstallTypeSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}
		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new System.Guid("{62BCB208-2504-4935-BC86-5852B9E316DA}");
			Name = "SysPackageSqlScriptInstallType";
			ParentSchemaUId = new System.Guid("ffd66d1f-f7a2-4812-88bf-7df6ddb90753");
			CreatedInPackageId = new System.Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6");
			// With Flags and AutoValues both false, each item carries the explicit Value given in
			// InitializeItems.
			Flags = false;
			AutoValues = false;
		}

		/// <summary>
		/// The items are appended after any the base adds, with BeforePackage = 0 and AfterPackage
		/// = 1. Changing these numbers would change the meaning of values already stored.
		/// </summary>
		protected override void InitializeItems() {
			base.InitializeItems();
			Items.Add(new ValueListSchemaItem { Name = "BeforePackage", Value = 0 });
			Items.Add(new ValueListSchemaItem { Name = "AfterPackage", Value = 1 });
		}
		#endregion

	}

	#endregion

}
