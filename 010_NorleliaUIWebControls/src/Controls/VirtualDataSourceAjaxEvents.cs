/*
 * Extends the data source AJAX event set with an InternalLoad event that is created on first
 * access, copied by Clone only if it exists, and written to the client config under "internalload"
 * only when it is not default.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using Norlelia.UI.WebControls.Utilities.Json;
using Norlelia.UI.WebControls.Utilities.Json.Converters;

namespace Norlelia.UI.WebControls.Controls {
	public class VirtualDataSourceAjaxEvents: DataSourceAjaxEvents {

		#region Fields: Private

		private ComponentAjaxEvent _internalLoad;

		#endregion

		#region Constructors: Public
		
		public VirtualDataSourceAjaxEvents(WebControl parentControl) : base(parentControl) {
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Конструктор, используемый методом <see cref="Clone"/>.
		/// </summary>
		/// <param name="source">Объект, содержащий данные конфигурации.</param>
		public VirtualDataSourceAjaxEvents(VirtualDataSourceAjaxEvents source)
			: base(source) {
			// The event is copied only when the source has created it, so cloning doesn't create
			// one; the copy belongs to the new event set.
			if (source._internalLoad != null) {
				_internalLoad = new ComponentAjaxEvent(source.InternalLoad) { ParentAjaxEvents = this };
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Возвращает или устанавливает конфигурацию обработчика <see cref="VirtualDataSource.InternalLoad"/>.
		/// </summary>
		[ListenerArgument(0, "dataSource", typeof(VirtualDataSource))]
		[ListenerArgument(1, "request", typeof(DataSourceRequest))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent InternalLoad {
			get { return _internalLoad ?? (_internalLoad = new ComponentAjaxEvent(this)); }
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (!InternalLoad.IsDefault) {
				// The listener receives "dataSource" and "request", matching the ListenerArgument
				// attributes on InternalLoad.
				InternalLoad.ArgumentList.AddRange(new[] { "dataSource", "request" });
				var converter = new AjaxEventJsonConverter {
					EventName = "InternalLoad"
				};
				writer.WriteValue("internalload", converter, InternalLoad, null, ConfigOwner);
			}
		}

		public override object Clone() {
			var result = new VirtualDataSourceAjaxEvents(this);
			return result;
		}

		#endregion

	}

}
