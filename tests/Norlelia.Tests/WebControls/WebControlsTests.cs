/*
 * Tests web controls against the shared test application. Database tests create their own contacts
 * or process schema under a unique name and remove them in finally, so leftovers do not affect
 * later runs. The other tests work on controls in memory: a data source parses an AJAX request,
 * buttons, menus and check boxes write their client configuration, clones keep their event
 * settings, designer value providers round-trip an image and a parent schema, and number editors
 * parse their text.
 */
namespace Norlelia.Tests.WebControls
{
	using System;
	using System.Globalization;
	using System.Linq;
	using Newtonsoft.Json;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.Tests.Nui;
	using Norlelia.UI.WebControls;
	using Norlelia.UI.WebControls.Controls;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Xunit;

	/// <summary>
	/// The controls' jobs: a data source reads the request its client sends, a button writes its client
	/// configuration, and the filters the client sends become the filters of an entity query (run against the
	/// database that WebApp/db creates, started from WebApp/Web.config).
	/// </summary>
	public class WebControlsTests
	{

		private static UserConnection UserConnection => TestApp.UserConnection;

		/// <summary>
		/// Creates and saves a Contact with default column values and the given name, failing the
		/// test if the save fails; callers delete it.
		/// </summary>
		private static Entity CreateContact(string name) {
			Entity entity = UserConnection.SystemEntitySchemaManager.GetInstanceByName("Contact")
				.CreateEntity(UserConnection);
			entity.SetDefColumnValues();
			entity.SetColumnValue("Name", name);
			Assert.True(entity.Save());
			return entity;
		}

		/// <summary>
		/// Builds the JSON of one Equal filter comparing the Name column with a parameter;
		/// isEnabled false yields a disabled filter. The value is inserted without JSON escaping,
		/// so it must hold no quote or backslash; the names used here are letters, a space and GUID
		/// hex.
		/// </summary>
		private static string EqualFilterJson(string name, string value, bool isEnabled = true) {
			return "{\"name\":\"" + name + "\",\"isEnabled\":" + (isEnabled ? "true" : "false") +
				",\"comparisonType\":\"Equal\",\"leftExpression\":{\"type\":\"SchemaColumn\",\"columnPath\":\"Name\"}," +
				"\"rightExpression\":{\"type\":\"Parameter\",\"parameters\":[{\"value\":\"" + value + "\"}]}}";
		}

		[Fact]
		public void FiltersFromClientSelectOnlyMatchingRows() {
			// A fresh tag per run makes the names unique, so the query matches only this test's
			// three contacts.
			string tag = Guid.NewGuid().ToString("N");
			Entity alice = CreateContact("Alice " + tag);
			Entity bob = CreateContact("Bob " + tag);
			Entity carol = CreateContact("Carol " + tag);
			try {
				EntitySchema schema = UserConnection.SystemEntitySchemaManager.GetInstanceByName("Contact");
				// An Or group of three filters in which Carol's is disabled; with the sort by Name
				// ascending the expected result is Alice then Bob, and Carol is absent although
				// her row exists.
				string json = "{\"name\":\"root\",\"logicalOperation\":\"Or\",\"items\":[" +
					EqualFilterJson("alice", "Alice " + tag) + "," + EqualFilterJson("bob", "Bob " + tag) + "," +
					EqualFilterJson("carol", "Carol " + tag, false) + "]}";
				var converter = new DataSourceFiltersJsonConverter(UserConnection, schema) {
					PreventRegisteringClientScript = true
				};
				var filters = JsonConvert.DeserializeObject<DataSourceFilterCollection>(json, converter);
				var esq = new EntitySchemaQuery(schema) { UseAdminRights = false };
				esq.AddColumn("Name").OrderByAsc();
				EntityDataSource.ApplyFilters(esq, filters);
				var names = esq.GetEntityCollection(UserConnection)
					.Select(entity => entity.GetTypedColumnValue<string>("Name")).ToList();
				Assert.Equal(new[] { "Alice " + tag, "Bob " + tag }, names);
			} finally {
				// All three contacts are deleted even when an assertion above fails.
				foreach (Entity entity in new[] { alice, bob, carol }) {
					entity.Delete();
				}
			}
		}
		[Fact]
		public void DataSourceReadsRequestAndItsFiltersFromAjaxEvent() {
			var dataSource = new VirtualDataSource { ID = "ds" };
			// One request carrying an id, a primary column value, a paging direction, a Name value
			// and an Or filter group holding one filter named byName.
			string json = "{\"id\":\"r1\",\"primaryColumnValue\":\"8b1f7c1e-3a5d-4c55-9a0e-5d4e2f3b6a71\"," +
				"\"pageableDirection\":\"Next\",\"values\":{\"Name\":\"Ann\"}," +
				"\"filters\":{\"name\":\"root\",\"logicalOperation\":\"Or\",\"items\":[{\"name\":\"byName\"," +
				"\"comparisonType\":\"Equal\",\"leftExpression\":{\"type\":\"SchemaColumn\",\"columnPath\":\"Name\"}," +
				"\"rightExpression\":{\"type\":\"Parameter\",\"parameters\":[{\"value\":\"Ann\"}]}}]}}";
			var args = new AjaxEventArgs(new ParameterCollection { new Parameter("request", json) });
			DataSourceRequest request = dataSource.GetDataSourceRequest(args);
			Assert.Equal("r1", request.Id);
			Assert.Equal(new Guid("8b1f7c1e-3a5d-4c55-9a0e-5d4e2f3b6a71"), request.PrimaryColumnValue);
			Assert.Equal(PageableSelectDirection.Next, request.PageableDirection);
			Assert.Equal("Ann", request.Values["Name"]);
			var filter = (DataSourceFilter)request.Filters.FindByName("byName");
			Assert.Equal("Name", filter.LeftExpression.TargetColumnPath);
			Assert.Equal("Ann", filter.RightExpression.Parameters[0].Value);
			// With no request parameter, GetDataSourceRequest returns null instead of a request.
			Assert.Null(dataSource.GetDataSourceRequest(new AjaxEventArgs(new ParameterCollection())));
		}

		[Fact]
		public void ButtonWritesItsClientConfigAndServerEvent() {
			var button = new Button { ID = "save", CloseResult = CloseResult.Ok };
			string config = button.GetClientConfig();
			Assert.Contains("id: \"save\"", config);
			Assert.Contains("closeResult: \"Ok\"", config);
			Assert.DoesNotContain("imageAsSprite", config);
			// Before a handler is attached, the events' client configuration holds no click;
			// attaching one makes Click appear as a server event bound to the button's id.
			Assert.DoesNotContain("click", button.AjaxEvents.GetClientConfig());
			button.AjaxEvents.Click.Event += (sender, e) => { };
			string events = button.AjaxEvents.GetClientConfig();
			Assert.Contains("eventName: \"Click\"", events);
			Assert.Contains("controlId: \"save\"", events);
			Assert.Contains("isServerEvent: true", events);
		}

		[Fact]
		public void ControlImageKeepsItsSettingsThroughTheDesignerValue() {
			Guid curSchemaUId = Guid.NewGuid();
			var image = new ControlImage { Source = ControlImageSource.Url, Url = "logo.png", CurSchemaUId = curSchemaUId,
				ImageHash = "1a2b3c" };
			var provider = new ControlImageProvider();
			// The image is serialised to a string value and read back from it; URL, schema UId and
			// hash must survive.
			provider.SerializeValue(null, null, typeof(ControlImage), image, out object value, out string displayValue);
			var read = (ControlImage)provider.DeserializeValue(null, null, typeof(ControlImage), (string)value);
			Assert.Equal("logo.png", read.Url);
			Assert.Equal(curSchemaUId, read.CurSchemaUId);
			Assert.Equal("1a2b3c", read.ImageHash);
		}

		[Fact]
		public void ProcessSchemaParentProviderReadsBackTheChosenParent() {
			ProcessSchemaManager manager = UserConnection.ProcessSchemaManager;
			string name = "UsrParentProcess" + Guid.NewGuid().ToString("N").Substring(0, 8);
			// The parent process schema is saved in a new package so the provider can read it back
			// by the serialised value; finally removes both.
			Guid packageUId = NuiApp.CreatePackage(name + "Package");
			var parent = new ProcessSchema(manager) { UId = Guid.NewGuid(), Name = name };
			var item = (ISchemaManagerItem<ProcessSchema>)manager.CreateSchema(name, null, UserConnection, parent.UId,
				false);
			item.Instance = parent;
			parent.ManagerItem = item;
			item.PackageUId = packageUId;
			try {
				Assert.True(manager.SaveSchema(item, UserConnection, false, false));
				manager.ClearItems(null, EventArgs.Empty);
				var child = new ProcessSchema(manager) { UId = Guid.NewGuid(), Name = name + "Child" };
				var provider = new ProcessSchemaParentSchemaProvider();
				// The serialised value is turned into text before it is deserialised, so only that
				// text is passed back to the provider.
				provider.SerializeValue(UserConnection, child, typeof(ProcessSchema), parent, out object value,
					out string displayValue);
				var read = (ProcessSchema)provider.DeserializeValue(UserConnection, child, typeof(ProcessSchema),
					value.ToString());
				Assert.Equal(parent.UId, read.UId);
				Assert.Equal(name, read.Name);
			} finally {
				NuiApp.RemoveSchema(parent.UId, packageUId);
				manager.ClearItems(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void CopiedMenuPanelKeepsItsMenuItemClickHandler() {
			var menu = new MenuPanel { ID = "actions" };
			menu.AjaxEvents.MenuItemClick.OnClientEvent = "onActionClick";
			// The clone must keep the client handler set on the original's MenuItemClick event.
			var copy = (MenuPanel)menu.Clone();
			string events = copy.AjaxEvents.GetClientConfig();
			Assert.Contains("menuitemclick", events);
			Assert.Contains("onActionClick", events);
		}

		[Fact]
		public void CopiedCheckBoxWritesItsOwnIdForItsProcessEvent() {
			var checkBox = new CheckBox { ID = "agree" };
			checkBox.AjaxEvents.Check.IsProcessEventHandler = true;
			// After the copy is renamed, its event configuration must carry the new id and not the
			// original's; a second call must give the same text.
			var copy = (CheckBox)checkBox.Clone();
			copy.ID = "agreeCopy";
			string events = copy.AjaxEvents.GetClientConfig();
			Assert.Contains("controlId: \"agreeCopy\"", events);
			Assert.DoesNotContain("controlId: \"agree\"", events);
			Assert.Equal(events, copy.AjaxEvents.GetClientConfig());
		}

		[Fact]
		public void TreeGridOutsideAPageFindsNoDataSource() {
			// A grid that is on no page resolves no data source for its DataSourceId and returns
			// null.
			Assert.Null(new TreeGrid { ID = "grid", DataSourceId = "ds" }.DataSource);
		}

		[Fact]
		public void NumberEditReadsItsTextUnderAnyCultureAndEmptyAsEmpty() {
			CultureInfo culture = CultureInfo.CurrentCulture;
			// Under de-DE the decimal separator is a comma, so reading "1.5" as 1.5 shows that the
			// text is parsed without the current culture, and the text comes back unchanged.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try {
				var amount = new NumberEdit { ID = "amount", Text = "1.5" };
				Assert.Equal(1.5m, amount.Number);
				Assert.Equal("1.5", amount.Text);
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
			var count = new IntegerEdit { ID = "count", Text = "7" };
			// Clearing an integer edit's text leaves it null with empty text.
			count.Text = string.Empty;
			Assert.True(count.IsNull);
			Assert.Equal(string.Empty, count.Text);
		}
	}
}
