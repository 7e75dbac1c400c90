namespace Norlelia.Tests.WebControls
{
	using System;
	using System.Linq;
	using Norlelia.Core;
	using Norlelia.Tests.Nui;
	using Norlelia.UI.WebControls;
	using Norlelia.UI.WebControls.Controls;
	using Xunit;

	/// <summary>
	/// The menu item control types that a tool button's page designer asks for by name: they resolve through the
	/// program's PageSchemaControlTypeManager, and a tool button's menu items go through a page schema's save and
	/// read back.
	/// </summary>
	public class MenuItemTests
	{
		/// <summary>
		/// The controls are in design mode, as the page designer and the metadata reader make them.
		/// </summary>
		[Fact]
		public void ToolButtonMenuItemsResolveAndAreReadBackFromSavedPage() {
			var manager = (PageSchemaManager)NuiApp.UserConnection.GetSchemaManager("PageSchemaManager");
			PageSchemaControlDesigner designer = manager.PageSchemaControlTypeManager.GetInstanceByName("ToolButton")
				.Designer;
			Assert.Equal(new[] { typeof(MenuItem), typeof(MenuSeparator), typeof(CheckMenuItem) },
				designer.DependenceCollection.Select(dependence => dependence.ChildType.WebControlType));

			string name = "UsrPage" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid packageUId = NuiApp.CreatePackage(name + "Package");
			var schema = new PageSchema(manager) { UId = Guid.NewGuid(), Name = name };
			var button = new ToolButton { Name = "ActionsButton", UId = Guid.NewGuid(), IsDesignMode = true };
			schema.Controls.Add(button);
			button.Controls.Add(new MenuItem { Name = "OpenItem", UId = Guid.NewGuid(), IsDesignMode = true });
			button.Controls.Add(new MenuSeparator { Name = "Separator", UId = Guid.NewGuid(), IsDesignMode = true });
			button.Controls.Add(new CheckMenuItem { Name = "ShowAllItem", UId = Guid.NewGuid(), IsDesignMode = true });
			var item = (ISchemaManagerItem<PageSchema>)manager.CreateSchema(name, null, NuiApp.UserConnection,
				schema.UId, false);
			item.Instance = schema;
			schema.ManagerItem = item;
			item.PackageUId = packageUId;
			try {
				Assert.True(manager.SaveSchema(item, NuiApp.UserConnection, false, false));
				manager.ClearItems(null, EventArgs.Empty);

				PageControl readButton = manager.GetInstanceByName(name).FindPageControlByName("ActionsButton");
				Assert.Equal(new[] { "OpenItem", "Separator", "ShowAllItem" },
					readButton.Controls.Cast<PageControl>().Select(control => control.Name));
				Assert.Equal(new[] { typeof(MenuItem), typeof(MenuSeparator), typeof(CheckMenuItem) },
					readButton.Controls.Cast<PageControl>().Select(control => control.GetType()));
			} finally {
				NuiApp.RemoveSchema(schema.UId, packageUId);
				manager.ClearItems(null, EventArgs.Empty);
			}
		}
	}
}
