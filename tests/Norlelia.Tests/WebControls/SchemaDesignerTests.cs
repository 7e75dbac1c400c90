/*
 * Tests two schema designers outside a web server. The entity schema test places a made-up request
 * and session on HttpContext.Current and builds the designer's tree structure as a page load does.
 * It then adds one index node and checks the rows that land in the designer's data source. The
 * value list test puts its designer on a bare Page and calls the non-public OnItemMove through
 * reflection with the parameters a tree drop sends, then checks the item order.
 */
namespace Norlelia.Tests.WebControls
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Web;
	using System.Web.SessionState;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Controls;
	using Xunit;

	/// <summary>
	/// The entity schema designer's job: it shows the items of the schema it edits (here an index and its column)
	/// as the rows of its structure tree, under the group node of their collection.
	/// </summary>
	public class SchemaDesignerTests
	{

		/// <summary>
		/// Puts a request with an in-process session on HttpContext.Current and stores the shared
		/// test application's connections in its application and session state; the caller must set
		/// HttpContext.Current back to null afterwards, as the index test does in its finally.
		/// </summary>
		private static void SetCurrentRequest() {
			var context = new HttpContext(new HttpRequest(string.Empty, "http://127.0.0.1:8080/", string.Empty),
				new HttpResponse(new StringWriter()));
			// A new, writable in-process session with a 20-minute timeout;
			// AddHttpSessionStateToContext attaches it, so context.Session is set for the two
			// assignments below.
			var session = new HttpSessionStateContainer(Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
				new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
			SessionStateUtility.AddHttpSessionStateToContext(context, session);
			context.Application["AppConnection"] = TestApp.AppConnection;
			context.Session["UserConnection"] = TestApp.UserConnection;
			HttpContext.Current = context;
		}

		/// <summary>
		/// The designer with its tree structure made, as a page load makes it.
		/// </summary>
		private class TreeDesigner : EntitySchemaDesignModeManager
		{
			/// <summary>
			/// The schema and the empty virtual data source are assigned before the tree structure
			/// is initialised on them.
			/// </summary>
			public TreeDesigner(EntitySchema schema) {
				Schema = schema;
				SchemaDataSource = new VirtualDataSource { ID = "tree" };
				InitializeSchemaDataSourceDefStructure();
			}
		}

		[Fact]
		public void EntitySchemaDesignerAddsIndexNodeWithItsColumns() {
			SetCurrentRequest();
			// The index goes into a new EntitySchema built from Contact; the test never saves it.
			var schema = new EntitySchema(TestApp.UserConnection.SystemEntitySchemaManager
				.GetInstanceByName("Contact"));
			var index = new EntitySchemaIndex { UId = Guid.NewGuid(), Name = "IXContactName" };
			schema.Indexes.Add(index);
			var indexColumn = new EntitySchemaIndexColumn { UId = Guid.NewGuid(), Name = "Name" };
			index.Columns.Add(indexColumn);
			var designer = new TreeDesigner(schema);
			// Clearing the request in finally keeps this made-up context from reaching later tests
			// on the same thread.
			try {
				designer.CreateEntitySchemaIndexNodeRow(index);
			} finally {
				HttpContext.Current = null;
			}
			// Two rows are expected: row 0 is the index node under the Indexes group, whose
			// ParentId is the property UId of Indexes, and row 1 is its one column under the
			// index's UId.
			Entity[] rows = designer.SchemaDataSource.Rows.ToArray();
			Assert.Equal(2, rows.Length);
			Assert.Equal(MetaUtilities.GetObjectPropertyUId(schema, "Indexes").ToString(),
				rows[0].GetTypedColumnValue<string>("ParentId"));
			Assert.Equal("IXContactName", rows[0].GetTypedColumnValue<string>("Caption"));
			Assert.Equal(index.UId.ToString(), rows[1].GetTypedColumnValue<string>("ParentId"));
			Assert.Equal(nameof(EntitySchemaIndexColumn), rows[1].GetTypedColumnValue<string>("NodeType"));
		}

		/// <summary>
		/// The value list designer moves an item above or below a target that lies after it, as its tree's drop asks.
		/// </summary>
		[Fact]
		public void ValueListSchemaDesignerMovesItemNextToLaterTarget() {
			var schema = new ValueListSchema(TestApp.UserConnection.ValueListSchemaManager) {
				UId = Guid.NewGuid(), Name = "UsrValues"
			};
			// The items start in the order A, B, C, D; each move's target lies after the moved
			// item.
			foreach (string name in new[] { "A", "B", "C", "D" }) {
				schema.Items.Add(new ValueListSchemaItem { Name = name });
			}
			var dataSource = new VirtualDataSource { ID = "tree" };
			var designer = new ValueListSchemaDesignModeManager { ID = "designer", Schema = schema,
				SchemaDataSource = dataSource };
			var page = new System.Web.UI.Page();
			page.Controls.Add(new ScriptManager());
			page.Controls.Add(dataSource);
			page.Controls.Add(designer);
			// OnItemMove is non-public, so it is found by reflection and invoked as an event
			// handler with the designer as sender.
			MethodInfo onItemMove = typeof(ValueListSchemaDesignModeManager).GetMethod("OnItemMove",
				BindingFlags.NonPublic | BindingFlags.Instance);
			// Builds the AJAX arguments of one drop: the moved item's UId, the target's UId and a
			// JSON data string carrying the position.
			void Move(string itemName, string targetName, string position) {
				onItemMove.Invoke(designer, new object[] { designer, new AjaxEventArgs(new ParameterCollection {
					new Parameter("itemId", schema.Items.First(item => item.Name == itemName).UId.ToString()),
					new Parameter("targetId", schema.Items.First(item => item.Name == targetName).UId.ToString()),
					new Parameter("data", "{\"position\":\"" + position + "\"}")
				}) });
			}
			// A below C: A, B, C, D becomes B, C, A, D. Then B above D: B, C, A, D becomes C, A,
			// B, D.
			Move("A", "C", "Below");
			Assert.Equal(new[] { "B", "C", "A", "D" }, schema.Items.Select(item => item.Name));
			Move("B", "D", "Above");
			Assert.Equal(new[] { "C", "A", "B", "D" }, schema.Items.Select(item => item.Name));
		}
	}
}
