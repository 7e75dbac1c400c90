/*
 * Defines the StoringObjectState value list with four states: NotChanged, New, Changed and
 * Deleted. InitializeProperties fixes its identity and switches. InitializeItems adds the states
 * after calling the base. The constructors only forward to ValueListSchema.
 */
namespace Norlelia.Core.Configuration
{
    using System;
    using Norlelia.Common;
    using Norlelia.Core.Process.Configuration;

	#region Class: StoringObjectStateSchema

	/// <summary>
	/// IDE ValueListModel class StoringObjectStateSchema.
	/// </summary>
	public class StoringObjectStateSchema : ValueListSchema
	{
		#region Constructors: Public

		public StoringObjectStateSchema(ValueListSchemaManager valueListSchemaManager) : base(valueListSchemaManager) {
		}

		public StoringObjectStateSchema(StoringObjectStateSchema source, bool isShallowClone) : base(source, isShallowClone) {
		}

		public StoringObjectStateSchema(StoringObjectStateSchema source) : base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("2eb7d01f-24f3-47c4-a450-cbd0903b9b96");
			Name = "StoringObjectState";
			ParentSchemaUId = new Guid("ffd66d1f-f7a2-4812-88bf-7df6ddb90753");
			CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6");
			Flags = false;
			// As in PropertyTypeSchema, AutoValues is true and every item below is given Value 0,
			// while Flags stays false.
			AutoValues = true;
		}

		protected override void InitializeItems() {
			base.InitializeItems();
			// The four states are added in this order, NotChanged first. Captions are literal text
			// with spaces, such as "Not Changed".
			this.Items.Add(new ValueListSchemaItem{Name= "NotChanged",Value=0,Caption=@"Not Changed"});
			this.Items.Add(new ValueListSchemaItem{Name= "New",Value=0,Caption=@"New"});
			this.Items.Add(new ValueListSchemaItem{Name= "Changed",Value=0,Caption=@"Changed"});
			this.Items.Add(new ValueListSchemaItem{Name= "Deleted",Value=0,Caption=@"Deleted"});
		}
		#endregion

	}

	#endregion

}
