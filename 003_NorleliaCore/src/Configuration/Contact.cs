/*
 * Entity class for the Contact schema, extending SysBaseLookup with an Account lookup exposed
 * three ways: the raw Id, the display name, and an Account entity fetched on first read and cached
 * in a field.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: Contact

	/// <exclude/>
	public class Contact : SysBaseLookup
	{

		#region Constructors: Public

		public Contact(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "Contact";
		}

		public Contact(Contact source) : base(source)
		{
		}

		#endregion

		#region Properties: Public

		public System.Guid AccountId {
			get {
				return GetTypedColumnValue<System.Guid>("AccountId");
			}
			set {
				SetColumnValue("AccountId", value);
				// Dropping the cache makes the next read of Account fetch the entity for the new
				// Id instead of returning the old one.
				_account = null;
			}
		}

		public string AccountName {
			get {
				return GetTypedColumnValue<string>("AccountName");
			}
			set {
				SetColumnValue("AccountName", value);
				// Only an already loaded Account is updated; otherwise the name lives in the
				// column alone.
				if (_account != null) {
					_account.Name = value;
				}
			}
		}

		private Account _account;
		public Account Account {
			get {
				return _account ?? (_account = LookupColumnEntities.GetEntity("Account") as Account);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new Contact(this);
		}

		#endregion

	}

	#endregion

}
