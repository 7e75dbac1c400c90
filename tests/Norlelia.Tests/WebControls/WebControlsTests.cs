// Compiled when the test project references Norlelia.UI.WebControls (010) and defines
// NORLELIA_WEBCONTROLS_TESTS; until 010 builds, the project has no such reference.
#if NORLELIA_WEBCONTROLS_TESTS
namespace Norlelia.Tests.WebControls
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Web.UI;
	using Newtonsoft.Json;
	using Norlelia.Common.Json;
	using Norlelia.UI.WebControls;
	using Norlelia.UI.WebControls.Controls;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Xunit;

	public class WebControlsTests
	{
		private class TestPanel : Panel
		{
			public ContainerAjaxEvents Events { get; }

			public TestPanel() {
				ID = "panel1";
				Events = new ContainerAjaxEvents(this);
				Events.InitOwners(this);
			}
		}

		private static string WriteConfig(IManualConfigSerialization source) {
			return source.GetClientConfig();
		}

		[Fact]
		public void AjaxEventRaisesServerHandlerWithOwnerAndParameters() {
			var panel = new TestPanel();
			object sender = null;
			string value = null;
			Assert.True(panel.Events.Add.IsDefault);
			panel.Events.Add.Event += (s, e) => {
				sender = s;
				value = e.ExtraParameters["index"];
			};
			Assert.False(panel.Events.Add.IsDefault);
			panel.Events.Add.RaiseEvent(new ParameterCollection { new Parameter("index", "2") });
			Assert.Same(panel, sender);
			Assert.Equal("2", value);
			Assert.Contains(panel.Events.AjaxEvents, t => t.Name == "Add");
		}

		[Fact]
		public void AjaxEventConverterWritesEventNameAndControl() {
			var panel = new TestPanel();
			panel.Events.Collapse.OnClientEvent = "doCollapse()";
			string config = WriteConfig(panel.Events);
			Assert.Contains("eventName", config);
			Assert.Contains("\"Collapse\"", config);
			Assert.Contains("panel1", config);
			Assert.Contains("function(sender,args){doCollapse()}", config);
		}

		[Fact]
		public void FilterGroupFindsMovesAndRemovesNestedItems() {
			var root = new DataSourceFilterCollection();
			var a = new DataSourceFilter { Name = "a" };
			var group = new DataSourceFilterCollection { Name = "g" };
			var b = new DataSourceFilter { Name = "b" };
			root.Add(a);
			root.Add(group);
			group.Add(b);
			Assert.Same(b, root.FindByUId(b.UId));
			Assert.Same(group, root.FindByName("g"));
			root.Move(a.UId, b.UId, ItemMovePosition.Below);
			Assert.Same(group, a.ParentGroup);
			Assert.Equal(new IDataSourceFilterItem[] { b, a }, group.ToArray());
			Assert.True(root.Remove(b.UId));
			Assert.Null(root.FindByUId(b.UId));
			Assert.Throws<Norlelia.Common.ItemNotFoundException>(() => root.Move(b.UId, a.UId, ItemMovePosition.Above));
		}

		[Fact]
		public void FiltersConverterReadsGroupAndRejectsGroupAsFilter() {
			var converter = new DataSourceFiltersJsonConverter(null, (Norlelia.Core.Entities.EntitySchema)null);
			string json = "{\"name\":\"root\",\"logicalOperation\":\"Or\",\"items\":[{\"name\":\"f\"," +
				"\"comparisonType\":\"Equal\",\"leftExpression\":{\"type\":\"SchemaColumn\",\"columnPath\":\"Name\"}," +
				"\"rightExpression\":{\"type\":\"Parameter\",\"parameters\":[{\"value\":\"x\"}]}}]}";
			var group = JsonConvert.DeserializeObject<DataSourceFilterCollection>(json, converter);
			var filter = (DataSourceFilter)group.FindByName("f");
			Assert.Equal("Name", filter.LeftExpression.TargetColumnPath);
			Assert.Equal("x", filter.RightExpression.Parameters[0].Value);
			Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<DataSourceFilter>(json, converter));
			var again = JsonConvert.DeserializeObject<DataSourceFilterCollection>(Json.Serialize(group, converter), converter);
			Assert.Equal(Norlelia.Core.Entities.LogicalOperationStrict.Or, again.LogicalOperation);
		}

		[Fact]
		public void ItemsCollectionTellsAddsInsertsAndRemoves() {
			var items = new ItemsCollection<string>();
			string log = string.Empty;
			items.AfterItemAdd += i => log += "+" + i;
			items.AfterItemInsert += (n, i) => log += "^" + n + i;
			items.AfterItemRemove += i => log += "-" + i;
			items.Add("a");
			items.Insert(0, "b");
			items.Remove("a");
			items.Clear();
			Assert.Equal("+a^0b-a-b", log);
		}

		[Fact]
		public void SuspendedStateBagChangesAreNotDirty() {
			var bag = new StateBag();
			((IStateManager)bag).TrackViewState();
			bag["kept"] = 1;
			bag.Suspend();
			bag["posted"] = 2;
			bag["kept"] = 3;
			bag.Resume();
			Assert.False(bag.IsItemDirty("posted"));
			Assert.True(bag.IsItemDirty("kept"));
		}

		[Fact]
		public void ScriptManagerCollectsScriptsOnceAndInOrder() {
			var scriptManager = new ScriptManager();
			scriptManager.RegisterClientScriptIncludeInternal(typeof(WebControlsTests), "rm=A&r=a.js");
			scriptManager.RegisterClientScriptIncludeInternal("rm=A&r=a.js");
			scriptManager.AddScript("{0}.show()", "x");
			scriptManager.RegisterBeforeClientInitScript("init()");
			Assert.Single(scriptManager.ScriptIncludes);
			Assert.Equal("init();" + Environment.NewLine + "x.show();" + Environment.NewLine, scriptManager.GetScript());
		}
	}
}
#endif
