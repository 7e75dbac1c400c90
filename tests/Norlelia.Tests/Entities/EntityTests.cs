/*
 * Works through entities of the system entity schema manager on the shared connection.
 * CreateEntity fills defaults, sets the name and an optional account, and saves, asserting
 * success. Tests then fetch, update, query and delete those rows, removing what they made in
 * finally. Queries run with UseAdminRights false, add columns by path (Account.Name reaches
 * through the lookup), and filter, order, clone and limit rows.
 */
namespace Norlelia.Tests.Entities
{
	using System;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Xunit;

	/// <summary>
	/// Entities, entity schema queries and the system entity schema manager against the database that
	/// WebApp/db creates (Account and Contact of 30-entities.sql), started from the start configuration
	/// (WebApp/Web.config).
	/// </summary>
	public class EntityTests
	{
		/// <summary>
		/// Fixed UId of the Contact schema, which the manager test compares with the schema found
		/// by name.
		/// </summary>
		private static readonly Guid ContactSchemaUId = new Guid("16BE3651-8FE2-4159-8DD0-A803D4683DD3");

		private static UserConnection UserConnection => TestApp.UserConnection;

		private static EntitySchemaManager Manager => UserConnection.SystemEntitySchemaManager;

		/// <summary>
		/// When accountId is left at its default, AccountId is not set, as for Carol below.
		/// </summary>
		private static Entity CreateEntity(string schemaName, string name, Guid accountId = default(Guid)) {
			Entity entity = Manager.GetInstanceByName(schemaName).CreateEntity(UserConnection);
			// SetDefColumnValues runs before the explicit values, so those take precedence.
			entity.SetDefColumnValues();
			entity.SetColumnValue("Name", name);
			if (accountId != Guid.Empty) {
				entity.SetColumnValue("AccountId", accountId);
			}
			Assert.True(entity.Save());
			return entity;
		}

		[Fact]
		public void EntityIsInsertedFetchedUpdatedAndDeleted() {
			string name = "Account " + Guid.NewGuid();
			var account = (Account)CreateEntity("Account", name);
			Guid id = account.Id;
			Assert.NotEqual(Guid.Empty, id);

			var fetched = (Account)Manager.GetInstanceByName("Account").CreateEntity(UserConnection);
			// A new entity object is filled from the row by its id and starts as NotChanged
			// because nothing was set after fetching.
			Assert.True(fetched.FetchFromDB(id));
			Assert.Equal(name, fetched.Name);
			Assert.IsType<Guid>(fetched.GetColumnValue("Id"));
			Assert.IsType<DateTime>(fetched.GetColumnValue("CreatedOn"));
			Assert.Equal(StoringObjectState.NotChanged, fetched.StoringState);

			fetched.Name = name + " changed";
			Assert.True(fetched.Save());
			var updated = (Account)Manager.GetInstanceByName("Account").CreateEntity(UserConnection);
			Assert.True(updated.FetchFromDB(id));
			Assert.Equal(name + " changed", updated.Name);

			Assert.True(updated.Delete());
			Assert.False(Manager.GetInstanceByName("Account").CreateEntity(UserConnection).FetchFromDB(id));
		}

		[Fact]
		public void QueryOverContactReadsAccountNameThroughLookupWithFilterAndOrder() {
			Entity account = CreateEntity("Account", "Acme " + Guid.NewGuid());
			Guid accountId = account.PrimaryColumnValue;
			Entity bob = CreateEntity("Contact", "Bob", accountId);
			Entity alice = CreateEntity("Contact", "Alice", accountId);
			Entity other = CreateEntity("Contact", "Carol");
			try {
				var esq = new EntitySchemaQuery(Manager, "Contact") { UseAdminRights = false };
				esq.AddColumn("Name").OrderByAsc();
				esq.AddColumn("Account");
				EntitySchemaQueryColumn accountName = esq.AddColumn("Account.Name");
				// The filter on the lookup "Account" compares its id with accountId, so Carol, who
				// has no account, is left out. Ordering by Name puts Alice before Bob.
				esq.Filters.Add(esq.CreateFilterWithParameters(FilterComparisonType.Equal, "Account", accountId));

				var contacts = esq.GetEntityCollection(UserConnection).Cast<Contact>().ToList();

				Assert.Equal(new[] { "Alice", "Bob" }, contacts.Select(contact => contact.Name));
				Assert.All(contacts, contact => {
					Assert.Equal(accountId, contact.AccountId);
					// The lookup name is read under the name the query gave the Account.Name
					// column, not under the path.
					Assert.Equal(account.GetTypedColumnValue<string>("Name"),
						contact.GetTypedColumnValue<string>(accountName.Name));
				});
			} finally {
				// Contacts are deleted before the account they point to.
				foreach (Entity entity in new[] { bob, alice, other, account }) {
					entity.Delete();
				}
			}
		}

		[Fact]
		public void ClonedQueryKeepsOrFilterGroup() {
			string suffix = " " + Guid.NewGuid();
			Entity alice = CreateEntity("Contact", "Alice" + suffix);
			Entity bob = CreateEntity("Contact", "Bob" + suffix);
			try {
				var esq = new EntitySchemaQuery(Manager, "Contact") { UseAdminRights = false };
				esq.AddColumn("Name").OrderByAsc();
				// The two name filters form one group joined by Or, so a row with either name
				// matches. The clone must keep this group to return both rows.
				esq.Filters.Add(new EntitySchemaQueryFilterCollection(esq, LogicalOperationStrict.Or,
					esq.CreateFilterWithParameters(FilterComparisonType.Equal, "Name", "Alice" + suffix),
					esq.CreateFilterWithParameters(FilterComparisonType.Equal, "Name", "Bob" + suffix)));

				var clone = (EntitySchemaQuery)esq.Clone();

				Assert.Equal(new[] { "Alice" + suffix, "Bob" + suffix }, clone.GetEntityCollection(UserConnection)
					.Select(entity => entity.GetTypedColumnValue<string>("Name")));
			} finally {
				alice.Delete();
				bob.Delete();
			}
		}

		[Fact]
		public void QueryWithUnknownColumnPathFailsWithItemNotFound() {
			var esq = new EntitySchemaQuery(Manager, "Contact");

			Assert.Throws<ItemNotFoundException>(() => esq.AddColumn("Account.NoSuchColumn"));
			// The second path fails because Name is not a lookup, so nothing can be reached
			// through it.
			Assert.Throws<ItemNotFoundException>(() => esq.AddColumn("Name.Account"));
		}

		[Fact]
		public void ManagerFindsSchemaByNameAndByUId() {
			EntitySchema byName = Manager.GetInstanceByName("Contact");
			EntitySchema byUId = Manager.GetInstanceByUId(ContactSchemaUId);

			// Lookup by name and by UId return the same object, of the ContactSchema type.
			Assert.Same(byName, byUId);
			Assert.IsType<ContactSchema>(byName);
			Assert.Equal(ContactSchemaUId, byName.UId);
			Assert.Equal("Account", byName.Columns.GetByName("Account").ReferenceSchema.Name);
			Assert.Null(Manager.FindInstanceByName("NoSuchSchema" + Guid.NewGuid().ToString("N")));
		}

		[Fact]
		public void SchemaColumnMovedUpLeavesBothColumnsFoundByUIdAndByName() {
			var schema = new EntitySchema(Manager.GetInstanceByName("Contact"));
			EntitySchemaColumn first = schema.Columns[0];
			EntitySchemaColumn second = schema.Columns[1];

			// MoveUp puts the second column first. Lookups by UId and by name must still return
			// each column after the reorder.
			Assert.True(schema.Columns.MoveUp(second));

			Assert.Same(second, schema.Columns[0]);
			Assert.Same(first, schema.Columns.FindByUId(first.UId));
			Assert.Same(second, schema.Columns.FindByUId(second.UId));
			Assert.Same(first, schema.Columns.FindByName(first.Name));
			Assert.Same(second, schema.Columns.FindByName(second.Name));
		}

		[Fact]
		public void UpdateOfUnchangedEntityWritesNothingAndChangedValueKeepsOldValue() {
			var account = (Account)CreateEntity("Account", "Unchanged " + Guid.NewGuid());
			try {
				// Saving an entity with no changes returns false.
				Assert.False(account.Save());

				account.Name = "Changed";
				Assert.Equal(StoringObjectState.Changed, account.StoringState);
				Assert.Single(account.GetChangedColumnValues(), value => value.Name == "Name");
				// The old value is still the saved name, which begins with "Unchanged ".
				Assert.StartsWith("Unchanged ", account.GetTypedOldColumnValue<string>("Name"));
			} finally {
				account.Delete();
			}
		}

		[Fact]
		public void LookupValueIsReadByColumnNameAndRowCountLimitsRows() {
			Entity account = CreateEntity("Account", "Rows " + Guid.NewGuid());
			Guid accountId = account.PrimaryColumnValue;
			Entity[] contacts = Enumerable.Range(1, 3)
				.Select(index => CreateEntity("Contact", "Contact " + index, accountId)).ToArray();
			try {
				// RowCount 2 keeps the first two rows after ordering by Name descending, so of
				// Contact 1, 2 and 3 only Contact 3 and Contact 2 come back.
				var esq = new EntitySchemaQuery(Manager, "Contact") { UseAdminRights = false, RowCount = 2 };
				esq.AddColumn("Name").OrderByDesc();
				esq.AddColumn("Account");
				// Here the account is matched through the path Account.Id.
				esq.Filters.Add(esq.CreateFilterWithParameters(FilterComparisonType.Equal, "Account.Id", accountId));

				EntityCollection entities = esq.GetEntityCollection(UserConnection);

				Assert.Equal(new[] { "Contact 3", "Contact 2" }, entities.Select(entity => entity.GetTypedColumnValue<string>("Name")));
				Assert.Equal(accountId, entities[0].GetTypedColumnValue<Guid>("Account"));
				// With the lookup column Account added, its display value reads as AccountName.
				Assert.Equal(account.GetTypedColumnValue<string>("Name"), entities[0].GetTypedColumnValue<string>("AccountName"));
			} finally {
				foreach (Entity entity in contacts.Concat(new[] { account })) {
					entity.Delete();
				}
			}
		}
	}
}
