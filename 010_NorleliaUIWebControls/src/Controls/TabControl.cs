/*
 * Adjusts the Ajax event set used by tabs and supplies a designer for the tab control.
 * TabAjaxEvents inherits the panel events but hides seven of them from the property grid and code
 * completion, overriding each with a getter that simply returns the base event, so behaviour is
 * unchanged. It adds a MenuItemClick event, built on first read, whose extra parameters and
 * argument list line up with its ListenerArgument positions. That event is written into the client
 * config only when it is not in its default state.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.Web;
using Microsoft.CSharp;
using Norlelia.Core;
using Norlelia.UI.WebControls.Utilities.Json;

namespace Norlelia.UI.WebControls.Controls
{
	/// <summary>
	/// Declares Expand and Collapse as client-side events for design mode.
	/// </summary>
	[DesignModeEvent(Name = "Expand", UsageType = DesignModeUsageType.Client)]
	[DesignModeEvent(Name = "Collapse", UsageType = DesignModeUsageType.Client)]
	public class TabAjaxEvents : PanelAjaxEvents
	{
		#region Constructors: Public

		public TabAjaxEvents(WebControl parentControl)
			: base(parentControl)
		{}

		public TabAjaxEvents(TabAjaxEvents source)
			: base(source)
		{}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Overrides like this one exist only to carry the attributes that hide the event; the
		/// getter passes the base event through.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override ComponentAjaxEvent Close
		{
			get { return base.Close; }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ComponentAjaxEvent BeforeHide
		{
			get { return base.BeforeHide; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override ComponentAjaxEvent BeforeDestroy
		{
			get { return base.BeforeDestroy; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override ComponentAjaxEvent BeforeCollapse
		{
			get { return base.BeforeCollapse; }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ComponentAjaxEvent BeforeClose
		{
			get { return base.BeforeClose; }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ComponentAjaxEvent Activate
		{
			get { return base.Activate; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override ComponentAjaxEvent Deactivate
		{
			get { return base.Deactivate; }
		}

		private ComponentAjaxEvent _menuItemClick;

		/// <summary>
		/// MenuItemClick Event. Event args:
		/// - menuItem - The clicked item.
		/// - Ext.EventObject e - The click event.
		/// </summary>
		[ListenerArgument(0, "menuItem", typeof (object))]
		[TypeConverter(typeof (ExpandableObjectConverter))]
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[ListenerArgument(1, "e", typeof(Tab), "Ext.EventObject")]
		[ListenerArgument(4, "tag", typeof(string))]
		[NotifyParentProperty(true)]
		[ListenerArgument(3, "itemIndex", typeof(int))]
		[ListenerArgument(2, "itemId", typeof(string))]
		public virtual ComponentAjaxEvent MenuItemClick
		{
			get
			{
				if (_menuItemClick == null)
				{
					// Parameters are added only when the event is first created, so repeated reads
					// do not duplicate them; their names match ListenerArgument positions 2, 3 and
					// 4.
					_menuItemClick = new ComponentAjaxEvent(this);
					_menuItemClick.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("itemIndex", "itemIndex", ParameterMode.Raw));
					_menuItemClick.ExtraParameters.Add(new Parameter("tag", "tag", ParameterMode.Raw));
				}
				return _menuItemClick;
			}
		}

		#endregion

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			// When IsDefault is true, nothing is written for this event.
			if (!MenuItemClick.IsDefault)
			{
				// The order must match the ListenerArgument positions 0 to 4.
				MenuItemClick.ArgumentList.AddRange(new[] { "menuItem", "e", "itemId", "itemIndex", "tag" });
				// A new converter is made for each write and tagged with the event name; the event
				// is emitted under the lower-case key menuitemclick, with ConfigOwner as its
				// owner.
				var converter =
					new Utilities.Json.Converters.AjaxEventJsonConverter { EventName = "MenuItemClick" };
				writer.WriteValue("menuitemclick", converter, MenuItemClick, configOwner: ConfigOwner);
			}
		}
	}

	public class TabControlDesigner : PageSchemaControlDesigner
	{
		public override bool ParentDepended
		{
			// Returns true unconditionally; this override is the only change from
			// PageSchemaControlDesigner.
			get {
				return true;
			}
		}
	}
}
