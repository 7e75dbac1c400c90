/*
 * Builds entity schema items in memory and puts them in an EntitySchemaDataItemManager over a
 * connection that never reaches a server. The report data set tree helpers then run on a WinForms
 * TreeList: a root node for a schema, one child node per column on AddSubNodes, and
 * GenerateDataSet over the ticked nodes. The metadata-path helper is checked for column order,
 * types and captions. The relation helper is checked for the relation it adds between a lookup
 * column and the schema it references.
 */
namespace Norlelia.Tests.Tools
{
	using System;
	using System.Data;
	using System.Windows.Forms;
	using DevExpress.Utils;
	using DevExpress.XtraTreeList;
	using DevExpress.XtraTreeList.Columns;
	using DevExpress.XtraTreeList.Nodes;
	using Norlelia.Core.ServiceModelClient;
	using Norlelia.Core.ServiceModelContract;
	using Norlelia.Tools.Common;
	using Xunit;

	/// <summary>
	/// The report data set editor's tree of an entity schema's columns and the DataSet made from the ticked
	/// ones (WinForms controls: run under a display, e.g. xvfb-run).
	/// </summary>
	public class ReportDataSetTests
	{
		/// <summary>
		/// Every call is answered locally: no workspaces, failed logins and a cancelled login form.
		/// The user's workspace name is Default, and the generated DataSet takes that as its name.
		/// </summary>
		private class TestConnection : IServiceModelConnection
		{
			public TestConnection() {
				// Activator with nonPublic set to true can also reach a parameterless constructor
				// that is not public.
				User = (UserSettings)Activator.CreateInstance(typeof(UserSettings), true);
				User.WorkspaceName = "Default";
			}

			public Uri ServerUri { get; set; }
			public UserServiceClient UserService => null;
			public UserSettings User { get; private set; }
			public string[] GetWorkspaces(Uri serverUri) => new string[0];
			public bool Login(Uri serverUri, string userName, string userPassword, string workspaceName) => false;
			public bool Login(string userName, string userPassword, Server server, string workspaceName) => false;
			public DialogResult ShowLoginForm() => DialogResult.Cancel;
		}

		/// <summary>
		/// ValueType holds the full name of the CLR type, which becomes the DataType of the
		/// generated table column, as the Guid assertion on Id shows.
		/// </summary>
		private static EntitySchemaColumnItem Column(EntitySchemaItem schema, string name, Type type) {
			var column = new EntitySchemaColumnItem {
				UId = Guid.NewGuid(), Name = name, Caption = name + " caption", ColumnValueName = name,
				ParentItemUId = schema.UId, ValueType = type.FullName, DataValueType = DataValueType.TextDataValueType
			};
			schema.Columns.Add(column);
			return column;
		}

		[Fact]
		public void TickedColumnsOfTheSchemaMakeTheDataSet() {
			var schema = new EntitySchemaItem { UId = Guid.NewGuid(), Name = "Contact", Caption = "Contact" };
			schema.PrimaryColumn = Column(schema, "Id", typeof(Guid));
			Column(schema, "Name", typeof(string));
			Column(schema, "Age", typeof(int));
			var manager = new EntitySchemaDataItemManager(new TestConnection());
			manager.Items.Add(schema.UId, schema);
			var treeList = new TreeList();
			treeList.Columns.AddRange(new[] {
				new TreeListColumn { FieldName = "Caption", Visible = true, VisibleIndex = 0 },
				new TreeListColumn { FieldName = "Name", Visible = true, VisibleIndex = 1 },
				new TreeListColumn { FieldName = "UIdTreeListColumn" }
			});
			var helper = new MetaPathBasedTreeListHelper(treeList, new ImageCollection(), manager);
			helper.AddTreeListRootNode(schema);
			TreeListNode root = treeList.Nodes[0];
			helper.AddSubNodes(root);
			// There is one child per column, in the order the columns were added: Id, Name, Age.
			Assert.Equal(3, root.Nodes.Count);
			// CheckNode ticks the root's children. Unticking node 2 (Age) then leaves Id and Name,
			// so the table gets exactly those two columns in that order.
			helper.CheckNode(root, CheckState.Checked);
			root.CheckState = CheckState.Checked;
			root.Nodes[2].CheckState = CheckState.Unchecked;
			DataSet dataSet = helper.GenerateDataSet();
			Assert.Equal("Default", dataSet.DataSetName);
			DataTable table = dataSet.Tables["Contact"];
			Assert.Equal(new[] { "Id", "Name" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
			Assert.Equal(2, table.Columns.Count);
			Assert.Equal(typeof(Guid), table.Columns["Id"].DataType);
			Assert.Equal("Name caption", table.Columns["Name"].Caption);
		}

		[Fact]
		public void ColumnTickedWithoutItsRootTableIsRefused() {
			var schema = new EntitySchemaItem { UId = Guid.NewGuid(), Name = "Account", Caption = "Account" };
			schema.PrimaryColumn = Column(schema, "Id", typeof(Guid));
			var manager = new EntitySchemaDataItemManager(new TestConnection());
			manager.Items.Add(schema.UId, schema);
			var treeList = new TreeList();
			treeList.Columns.AddRange(new[] {
				new TreeListColumn { FieldName = "Caption" }, new TreeListColumn { FieldName = "Name" },
				new TreeListColumn { FieldName = "UIdTreeListColumn" }
			});
			var helper = new MetaPathBasedTreeListHelper(treeList, new ImageCollection(), manager);
			helper.AddTreeListRootNode(schema);
			helper.AddSubNodes(treeList.Nodes[0]);
			// Only the Id node is ticked while the Account root stays unticked, and the test
			// expects GenerateDataSet to throw NullReferenceException.
			treeList.Nodes[0].Nodes[0].CheckState = CheckState.Checked;
			Assert.Throws<NullReferenceException>(() => helper.GenerateDataSet());
		}

		[Fact]
		public void ContactsSharingAnAccountLoadThroughTheLookupRelation() {
			var account = new EntitySchemaItem { UId = Guid.NewGuid(), Name = "Account", Caption = "Account" };
			account.PrimaryColumn = Column(account, "Id", typeof(Guid));
			Column(account, "Name", typeof(string));
			var contact = new EntitySchemaItem { UId = Guid.NewGuid(), Name = "Contact", Caption = "Contact" };
			contact.PrimaryColumn = Column(contact, "Id", typeof(Guid));
			// This lookup column points at the Account schema's UId, which lets the relation
			// helper expand its node into Account's columns.
			EntitySchemaColumnItem accountColumn = Column(contact, "Account", typeof(Guid));
			accountColumn.IsLookupType = true;
			accountColumn.ReferenceSchemaUId = account.UId;
			var manager = new EntitySchemaDataItemManager(new TestConnection());
			manager.Items.Add(account.UId, account);
			manager.Items.Add(contact.UId, contact);
			var treeList = new TreeList();
			treeList.Columns.AddRange(new[] {
				new TreeListColumn { FieldName = "Caption" }, new TreeListColumn { FieldName = "Name" },
				new TreeListColumn { FieldName = "UIdTreeListColumn" }
			});
			var helper = new RelationBasedTreeListHelper(treeList, new ImageCollection(), manager);
			helper.AddTreeListRootNode(contact);
			TreeListNode root = treeList.Nodes[0];
			helper.AddSubNodes(root);
			// Node 1 is the Account lookup column, which comes after Id. Expanding it adds
			// Account's Id and Name, and node 1 there is Name.
			TreeListNode accountNode = root.Nodes[1];
			helper.AddSubNodes(accountNode);
			root.CheckState = CheckState.Checked;
			accountNode.CheckState = CheckState.Checked;
			accountNode.Nodes[1].CheckState = CheckState.Checked;
			DataSet dataSet = helper.GenerateDataSet();
			Guid accountId = Guid.NewGuid();
			// Rows are filled by position in each table's column order: Account has Id and Name,
			// Contact has Id and Account.
			dataSet.Tables["Account"].Rows.Add(accountId, "Our company");
			dataSet.Tables["Contact"].Rows.Add(Guid.NewGuid(), accountId);
			dataSet.Tables["Contact"].Rows.Add(Guid.NewGuid(), accountId);
			// The Contact.Account relation links each contact's Account value to the account's Id,
			// so both contacts come back as children of that one account.
			Assert.Equal(2, dataSet.Tables["Account"].Rows[0].GetChildRows("Contact.Account").Length);
		}
	}
}
