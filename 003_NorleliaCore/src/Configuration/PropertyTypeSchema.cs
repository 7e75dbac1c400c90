/*
 * Defines the PropertyType value list, which names ten kinds of property value from String to
 * Object. InitializeProperties gives the list its fixed UId and name. It also sets the same
 * ParentSchemaUId and CreatedInPackageId as EntitySchemaColumnRightLevelSchema and
 * StoringObjectStateSchema. InitializeItems then adds the items after calling the base. The
 * constructors hand the manager or a source instance straight to the base.
 */
namespace Norlelia.Core.Configuration
{
    using System;
    using System.Collections.Generic;
    using Norlelia.Common;
    using Norlelia.Core.Process.Configuration;

	#region Class: PropertyTypeSchema

	/// <summary>
	/// IDE ValueListModel class PropertyTypeSchema.
	/// </summary>
	public class PropertyTypeSchema : ValueListSchema
	{
		#region Constructors: Public

		public PropertyTypeSchema(ValueListSchemaManager valueListSchemaManager) : base(valueListSchemaManager) {
		}

		public PropertyTypeSchema(PropertyTypeSchema source, bool isShallowClone) : base(source, isShallowClone) {
		}

		public PropertyTypeSchema(PropertyTypeSchema source) : base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("b4741095-de0a-46b9-9db1-3fac82a753b7");
			Name = "PropertyType";
			ParentSchemaUId = new Guid("ffd66d1f-f7a2-4812-88bf-7df6ddb90753");
			CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6");
			Flags = false;
			// AutoValues is true here, unlike the right-level lists, and every item below is added
			// with Value 0.
			AutoValues = true;
		}

		protected override void InitializeItems() {
			base.InitializeItems();
			// Items are added in this order, String first and Object last. Each caption repeats
			// the item Name as a plain literal.
			this.Items.Add(new ValueListSchemaItem{Name= "String",Value=0,Caption=@"String"});
			this.Items.Add(new ValueListSchemaItem{Name= "Integer",Value=0,Caption=@"Integer"});
			this.Items.Add(new ValueListSchemaItem{Name= "Numeric",Value=0,Caption=@"Numeric"});
			this.Items.Add(new ValueListSchemaItem{Name= "Date",Value=0,Caption=@"Date"});
			this.Items.Add(new ValueListSchemaItem{Name= "DateTime",Value=0,Caption=@"DateTime"});
			this.Items.Add(new ValueListSchemaItem{Name= "Time",Value=0,Caption=@"Time"});
			this.Items.Add(new ValueListSchemaItem{Name= "Boolean",Value=0,Caption=@"Boolean"});
			this.Items.Add(new ValueListSchemaItem{Name= "List",Value=0,Caption=@"List"});
			this.Items.Add(new ValueListSchemaItem{Name= "LocalizableString",Value=0,Caption=@"LocalizableString"});
			this.Items.Add(new ValueListSchemaItem{Name= "Object",Value=0,Caption=@"Object"});
		}
		#endregion

	}

	#endregion

}
