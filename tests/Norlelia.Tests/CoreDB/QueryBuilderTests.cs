/*
 * Runs the Select, Insert, Update and Delete builders against a live PostgreSQL database. Each
 * test inserts its own Account and Contact rows under new GUIDs, runs the builder under test,
 * reads results through the helpers below, and removes its rows in a finally block, so a failed
 * assertion leaves nothing behind. Every helper and test shares the one static connection.
 */
namespace Norlelia.Tests.CoreDB
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Npgsql;
	using Xunit;

	/// <summary>
	/// The query builders (Select, Insert, Update, Delete) on PostgreSQL, through the system user connection that
	/// the application start creates from the "norlelia" section group (WebApp/Web.config); the
	/// engine and executor are the ones that section names. Rows go to the platform's "Contact" and "Account"
	/// tables (WebApp/db/20-core-start.sql) under unique names and are removed afterwards.
	/// </summary>
	public class QueryBuilderTests
	{

		/// <summary>
		/// Shared by all helpers; builders executed without an executor argument run through this
		/// connection.
		/// </summary>
		private static UserConnection Connection => TestApp.UserConnection;

		/// <summary>
		/// Writes only Id and Name; the name is passed as a parameter, so no quoting is needed.
		/// </summary>
		private static void InsertAccount(Guid id, string name) {
			new Insert(Connection).Into("Account")
				.Set("Id", Column.Parameter(id))
				.Set("Name", Column.Parameter(name))
				.Execute();
		}

		/// <summary>
		/// Each call gives the contact a new Id, so one account can carry several contacts, which
		/// the tests depend on.
		/// </summary>
		private static void InsertContact(Guid accountId, string name) {
			new Insert(Connection).Into("Contact")
				.Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("Name", Column.Parameter(name))
				.Set("AccountId", Column.Parameter(accountId))
				.Execute();
		}

		/// <summary>
		/// Removes each account's contacts first and the account afterwards, so no Contact row is
		/// left pointing at a removed account.
		/// </summary>
		private static void DeleteRows(params Guid[] accountIds) {
			foreach (Guid accountId in accountIds) {
				new Delete(Connection).From("Contact").Where("AccountId").IsEqual(Column.Parameter(accountId)).Execute();
				new Delete(Connection).From("Account").Where("Id").IsEqual(Column.Parameter(accountId)).Execute();
			}
		}

		/// <summary>
		/// Runs the select on an executor from EnsureDBConnection and disposes both the reader and
		/// the executor. The value is read by column name or alias, and the string cast throws if a
		/// row holds NULL, because the reader returns DBNull.
		/// </summary>
		private static List<string> ReadNames(Select select, string columnName) {
			var result = new List<string>();
			using (DBExecutor dbExecutor = Connection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						result.Add((string)reader[columnName]);
					}
				}
			}
			return result;
		}

		private static int CountContacts(Guid accountId) {
			// The chain ends on a condition builder rather than a Select, so "as Select" recovers
			// the query; ExecuteScalar<int> then returns COUNT(*).
			var select = new Select(Connection)
				.Column(Func.Count(Column.Asterisk()))
				.From("Contact")
				.Where("AccountId").IsEqual(Column.Parameter(accountId)) as Select;
			return select.ExecuteScalar<int>();
		}

		[Fact]
		public void SelectWithJoinWhereParametersAndOrderReadsRows() {
			Guid accountId = Guid.NewGuid(), otherAccountId = Guid.NewGuid();
			string accountName = "Acme " + accountId.ToString("N");
			try {
				InsertAccount(accountId, accountName);
				InsertAccount(otherAccountId, "Other " + otherAccountId.ToString("N"));
				InsertContact(accountId, "Carol");
				InsertContact(accountId, "Bob");
				InsertContact(otherAccountId, "Alice");

				// The join plus the filter on the account name keep only this account's contacts,
				// so "Alice", who belongs to the other account, must not appear.
				var select = new Select(Connection)
					.Column("Contact", "Name").As("ContactName")
					.Column("Account", "Name").As("AccountName")
					.From("Contact")
					.InnerJoin("Account").On("Account", "Id").IsEqual("Contact", "AccountId")
					.Where("Account", "Name").IsEqual(Column.Parameter(accountName))
					.OrderByDesc("Contact", "Name") as Select;

				// Descending order puts "Carol" before "Bob"; a missing ORDER BY would leave the
				// order up to the server.
				Assert.Equal(new[] { "Carol", "Bob" }, ReadNames(select, "ContactName"));
				// ReadNames runs the same Select a second time; both rows carry the joined account
				// name.
				Assert.Equal(new[] { accountName, accountName }, ReadNames(select, "AccountName"));
			} finally {
				DeleteRows(accountId, otherAccountId);
			}
		}

		[Fact]
		public void InsertUpdateAndDeleteChangeRows() {
			Guid accountId = Guid.NewGuid();
			try {
				InsertAccount(accountId, "Account " + accountId.ToString("N"));
				InsertContact(accountId, "Bob");
				InsertContact(accountId, "Dave");
				Assert.Equal(2, CountContacts(accountId));

				// Both conditions must match, so exactly one row, Bob, is renamed; the return
				// value is the affected row count.
				int updated = new Update(Connection, "Contact")
					.Set("Name", Column.Parameter("Robert"))
					.Where("AccountId").IsEqual(Column.Parameter(accountId))
					.And("Name").IsEqual(Column.Parameter("Bob"))
					.Execute();
				int deleted = new Delete(Connection).From("Contact")
					.Where("AccountId").IsEqual(Column.Parameter(accountId))
					.And("Name").IsEqual(Column.Parameter("Dave"))
					.Execute();

				Assert.Equal(1, updated);
				Assert.Equal(1, deleted);
				// After the rename and the delete, only "Robert" is left for the account.
				var select = new Select(Connection).Column("Name").From("Contact")
					.Where("AccountId").IsEqual(Column.Parameter(accountId)) as Select;
				Assert.Equal(new[] { "Robert" }, ReadNames(select, "Name"));
			} finally {
				DeleteRows(accountId);
			}
		}

		[Fact]
		public void QueryOnMissingColumnFailsWithServerError() {
			// The builder does not check column names; the error appears only when the query
			// reaches the server.
			var select = new Select(Connection).Column("NoSuchColumn").From("Contact");

			var exception = Assert.Throws<PostgresException>(() => select.ExecuteScalar<string>());

			// 42703 is PostgreSQL's SQLSTATE for an undefined column.
			Assert.Equal("42703", exception.SqlState);
			Assert.Contains("NoSuchColumn", exception.MessageText);
		}

		[Fact]
		public void OrBlockAndSubSelectParametersKeepTheirOwnValues() {
			Guid accountId = Guid.NewGuid();
			try {
				InsertAccount(accountId, "Account " + accountId.ToString("N"));
				InsertContact(accountId, "Anna");
				InsertContact(accountId, "Boris");
				InsertContact(accountId, "Clara");

				// Unnamed parameters of the outer query and of the sub-select get distinct names, and
				// the OR block is bracketed, so the AND on the account applies to both names.
				var select = new Select(Connection).Column("Name").From("Contact")
					.Where("AccountId").In(new Select(Connection).Column("Id").From("Account")
						.Where("Id").IsEqual(Column.Parameter(accountId)))
					.And().OpenBlock("Name").IsEqual(Column.Parameter("Anna"))
						.Or("Name").IsEqual(Column.Parameter("Clara"))
					.CloseBlock()
					.OrderByAsc("Name") as Select;

				// Boris fails both OR branches and is left out; ascending order gives Anna before
				// Clara.
				Assert.Equal(new[] { "Anna", "Clara" }, ReadNames(select, "Name"));
			} finally {
				DeleteRows(accountId);
			}
		}

		[Fact]
		public void CloneWithOpenBlockAddsOrConditionToItsOwnBlock() {
			Guid accountId = Guid.NewGuid();
			try {
				InsertAccount(accountId, "Account " + accountId.ToString("N"));
				InsertContact(accountId, "Anna");
				InsertContact(accountId, "Boris");
				InsertContact(accountId, "Clara");
				var select = new Select(Connection).Column("Name").From("Contact")
					.Where("AccountId").IsEqual(Column.Parameter(accountId))
					.And().OpenBlock("Name").IsEqual(Column.Parameter("Anna")) as Select;

				// The copy has the same block open, its own: the OR goes inside it, and the source is left as it was.
				var clone = (Select)select.Clone();
				clone.Or("Name").IsEqual(Column.Parameter("Clara"));
				// The clone and the source each close their own open block before ordering, which
				// shows that the clone did not share the source's block.
				clone.CloseBlock().OrderByAsc("Name");
				select.CloseBlock().OrderByAsc("Name");

				Assert.Equal(new[] { "Anna", "Clara" }, ReadNames(clone, "Name"));
				// The OR added to the clone must not have reached the source, so only Anna matches
				// here.
				Assert.Equal(new[] { "Anna" }, ReadNames(select, "Name"));
			} finally {
				DeleteRows(accountId);
			}
		}

		[Fact]
		public void RollbackDiscardsChangesOfNestedTransaction() {
			Guid accountId = Guid.NewGuid();
			try {
				InsertAccount(accountId, "Account " + accountId.ToString("N"));
				using (DBExecutor dbExecutor = Connection.EnsureDBConnection()) {
					// The two calls nest. The inner commit must leave the outer transaction open,
					// as the assertion checks, so that the rollback afterwards undoes the insert.
					dbExecutor.StartTransaction();
					dbExecutor.StartTransaction();
					// Passing dbExecutor runs the insert inside the open transaction on that
					// executor.
					new Insert(Connection).Into("Contact")
						.Set("Id", Column.Parameter(Guid.NewGuid()))
						.Set("Name", Column.Parameter("Temp"))
						.Set("AccountId", Column.Parameter(accountId))
						.Execute(dbExecutor);
					dbExecutor.CommitTransaction();
					Assert.True(dbExecutor.IsTransactionOpened);
					dbExecutor.RollbackTransaction();
				}

				// CountContacts reads after the executor is disposed; zero rows shows that the
				// outer rollback discarded the committed inner work.
				Assert.Equal(0, CountContacts(accountId));
			} finally {
				DeleteRows(accountId);
			}
		}
	}
}
