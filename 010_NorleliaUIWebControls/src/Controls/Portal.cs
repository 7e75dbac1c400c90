/*
 * Defines three server controls, Portal, PortalColumn and Portlet, each bound to a client class
 * and xtype and cloned through its copy constructor. Portal also owns a lazily created set of
 * server-side Ajax event handlers. It saves them in metadata under a short key and reads them
 * back. It registers its client script include during pre-render, but only on requests that are
 * not Ajax requests.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using

	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	[InstanceOf(ClassName = "Ext.ux.Portal")]
	[Description("Portlet")]
	[ToolboxBitmap(typeof(Portal), "Build.Resources.ToolboxIcons.Portal.bmp")]
	public class Portal : ContentPanel
	{
	#region Constructors: Public
		
		public Portal()
		{
		}

		/// <summary>
		/// Copies the Ajax events only if the source had created them. The copy is then re-owned by
		/// this instance so that its handlers belong to the clone.
		/// </summary>
		public Portal(Portal source) : base(source)
		{
			if (source._ajaxEvents != null)
			{
				_ajaxEvents = new PortalAjaxEvents(source._ajaxEvents);
				_ajaxEvents.InitOwners(this);
			}
		}

	#endregion

	#region Properties: Public
		
		/// <summary>
		/// Gets the Control's xtype.
		/// </summary>
		/// <value>The XType.</value>
		public override string XTypeName
		{
			get
			{
				return "portal";
			}
		}

		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Server-side Ajax EventHandlers")]
		[ViewStateMember]
		public PortalAjaxEvents AjaxEvents
		{
			get
			{
				if (_ajaxEvents == null)
				{
					// Created on first access. If ViewState tracking has already started, tracking
					// starts here too, so later changes to the events are saved.
					_ajaxEvents = new PortalAjaxEvents(this);
					_ajaxEvents.InitOwners(this);
					if (IsTrackingViewState)
					{
						((IStateManager)_ajaxEvents).TrackViewState();
					}
				}
				return _ajaxEvents;
			}
		}

		private const string AjaxEventsPropertyName = "EM1";

		private PortalAjaxEvents _ajaxEvents;

	#endregion

	#region Methods: Protected
		
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The script include is registered only for full page requests.
			if (Ext.IsAjaxRequest)
			{
				return;
			}

			ScriptManager.RegisterClientScriptIncludeInternal(typeof(Portal), "rm=Norlelia.UI.WebControls&r=portal.js");
		}

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName)
			{
				case AjaxEventsPropertyName:
					// Reads the nested object opened by WriteStartObject in WriteMetaData, and
					// ReadOut returns to this control's level.
					reader.ReadInto();
					AjaxEvents.ReadMetaData(reader);
					reader.ReadOut();
					break;
				default:
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues()
		{
			base.CompleteApplyingMetaDataValues();
		}
		
	#endregion

	#region Methods: Public
		
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
		}

		public override object Clone()
		{
			return new Portal(this);
		}

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			// The getter creates the events when they are missing and never returns null, so this
			// block always runs and always writes the nested object.
			if (AjaxEvents != null)
			{
				writer.WriteStartObject(AjaxEventsPropertyName);
				AjaxEvents.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

	#endregion
	}

	[InstanceOf(ClassName = "Ext.ux.PortalColumn")]
	[Description("Portlet")]
	[ToolboxBitmap(typeof(PortalColumn), "Build.Resources.ToolboxIcons.PortalColumn.bmp")]
	public class PortalColumn : ContentPanel
	{
	#region Constructors: Public
		
		public PortalColumn()
		{
		}

		public PortalColumn(PortalColumn source) : base(source)
		{
		}
	
	#endregion
	
	#region Properties: Public
		
		/// <summary>
		/// Gets the Control's xtype.
		/// </summary>
		/// <value>The XType.</value>
		public override string XTypeName
		{
			get
			{
				return "portalcolumn";
			}
		}

	#endregion

	#region Methods: Public

		public override object Clone()
		{
			return new PortalColumn(this);
		}

		public void Clear()
		{
			// Queues a client call, such as "col1.clear();" for ClientID "col1".
			ScriptManager.AddScript("{0}.clear();", ClientID);
		}
		
	#endregion
	}

	[InstanceOf(ClassName = "Ext.ux.Portlet")]
	[Description("Portlet")]
	[ToolboxBitmap(typeof(Portlet), "Build.Resources.ToolboxIcons.Portlet.bmp")]
	public class Portlet : Panel
	{
	#region Constructors: Public
		
		public Portlet()
		{
		}

		public Portlet(Portlet source) : base(source)
		{
		}

	#endregion
	
	#region Properties: Public
		
		/// <summary>
		/// Gets the Control's xtype.
		/// </summary>
		/// <value>The XType.</value>
		public override string XTypeName
		{
			get
			{
				return "portlet";
			}
		}
		
	#endregion
	
	#region Methods: Public
		
		public override object Clone()
		{
			return new Portlet(this);
		}
		
	#endregion
	}
}
