/*
 * Defines the Contact schema on SysBaseLookupSchema and adds one column, an indexed weak lookup
 * named Account that references AccountSchema's UId. The inherited InitializeColumns first adds
 * the five audit columns plus Name and Description, then this schema appends Account.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: ContactSchema

	/// <exclude/>
	public class ContactSchema : SysBaseLookupSchema
	{

		#region Constructors: Public

		public ContactSchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public ContactSchema(ContactSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{16BE3651-8FE2-4159-8DD0-A803D4683DD3}");
			Name = "Contact";
		    ParentSchemaUId = new Guid("{DD293514-679A-43a5-B682-34F087AF1178}");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Calling base first places Account after all inherited columns.
			Columns.Add(CreateAccountColumn());
		}

		protected virtual EntitySchemaColumn CreateAccountColumn() {
			// ReferenceSchemaUId equals AccountSchema's UId; CreatedInSchemaUId and
			// ModifiedInSchemaUId equal this schema's UId written without braces, which Guid
			// parses to the same value.
			EntitySchemaColumn entitySchemaColumn = new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = new Guid("{25D7C1AB-1DE0-4501-B402-02E0E5A72D6E}"),
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				UId = new Guid("{5C6CA10E-1180-4C1E-8A50-55A72FF9BDD4}"),
				Name = "Account",
				IsWeakReference = true,
				CreatedInSchemaUId = new Guid("16BE3651-8FE2-4159-8DD0-A803D4683DD3"),
				ModifiedInSchemaUId = new Guid("16BE3651-8FE2-4159-8DD0-A803D4683DD3"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
				IsIndexed = true
			};
			return entitySchemaColumn;
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			// Unlike AccountSchema, this also assigns the schema instance to the new entity's
			// Schema property.
			return new Contact(userConnection){Schema = this};
		}

		public override object Clone() {
			return new ContactSchema(this);
		}

		#endregion

	}

	#endregion

}
