/*
 * Adds an InternalLoad event to the data source ajax events, and its listener gets the data source
 * and the request. The event is created on first access, copied only when the source had one, and
 * written to the client config under "internalload" only when it is not in its default state.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#region Class: EntityDataSourceAjaxEvents

	/// <summary>
	/// Represents class that is used for containing control ajax client side event descriptions.
	/// </summary>
	public class EntityDataSourceAjaxEvents : DataSourceAjaxEvents
	{
		#region Fields: Private

		/// <summary>
		/// Backing field for InternalLoad; it stays null until the event is first read or copied.
		/// </summary>
		private ComponentAjaxEvent _internalLoad;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the EntityDataSourceAjaxEvents class.
		/// </summary>
		public EntityDataSourceAjaxEvents(WebControl parentControl)
			: base(parentControl) { }

		public EntityDataSourceAjaxEvents(EntityDataSourceAjaxEvents source)
			: base(source) {
				// The field is checked before reading source.InternalLoad, so copying never
				// creates an event on the source. The copied event is re-parented to this
				// container.
				if (source._internalLoad != null) {
					_internalLoad = new ComponentAjaxEvent(source.InternalLoad) { ParentAjaxEvents = this };
				}
		}
		#endregion

		#region Properties: Public
		[ListenerArgument(0, "dataSource", typeof(EntityDataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent InternalLoad {
			get {
				return _internalLoad ?? (_internalLoad = new ComponentAjaxEvent(this));
			}
		}

		#endregion
		
		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			// The argument names added here match the ListenerArgument attributes on InternalLoad,
			// in the same order.
			if (!InternalLoad.IsDefault) {
				InternalLoad.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var internalLoadConverter = new AjaxEventJsonConverter {
					EventName = "InternalLoad"
				};
				// The converter is told the event name, and the container's ConfigOwner is passed
				// as the owner.
				writer.WriteValue("internalload", internalLoadConverter, InternalLoad, null, ConfigOwner);
			}
		}
		
		public override object Clone() {
			return new EntityDataSourceAjaxEvents(this);
		}

		#endregion

	}

	#endregion
}
