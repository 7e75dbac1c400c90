/*
 * Adds two HTML editor events, ImageLoaded and EditModeChange, to the field events and handles
 * them the same way as the base does its own. Each is created on first read and, at creation, gets
 * a raw extra parameter holding a client-side expression. Both are persisted in metadata under HC1
 * and HC2 next to the base keys, copied by the copy constructor, re-linked after metadata is
 * applied and written to the client configuration after every base event.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Import

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using ClientConfigWriter = Norlelia.UI.WebControls.Utilities.Json.ClientConfigWriter;
	#endregion
	#region Class: HtmlEditAjaxEvents

	/// <summary>
	/// Makes Change the designer's default event; Change is offered for reading only, Focus and
	/// Blur for setting only, while ImageLoaded and EditModeChange carry metadata keys equal to the
	/// constants below.
	/// </summary>
	[DesignModeClass(DefEvent = "Change")]
	
	[DesignModeEvent(
		Name = "Change",
		UsageType = DesignModeUsageType.Get
	)]

	[DesignModeEvent(
		Name = "ImageLoaded",
		Group = "Action",
		UsageType = DesignModeUsageType.Get,
		MetaPropertyName = "HC1"
	)]

	[DesignModeEvent(
		Name = "Focus",
		UsageType = DesignModeUsageType.Set
	)]

	[DesignModeEvent(
		Name = "Blur",
		UsageType = DesignModeUsageType.Set
	)]

	[DesignModeEvent(
		Name = "EditModeChange",
		Group = "Action",
		UsageType = DesignModeUsageType.Get,
		MetaPropertyName = "HC2"
	)]

	public class HtmlEditAjaxEvents : FieldAjaxEvents
	{
		#region Constants: Private

		/// <summary>
		/// These must stay distinct from the base keys CY1 to CY3, because the base and this
		/// class's ApplyMetaDataValue both see every key.
		/// </summary>
		private const string ImageLoadedPropertyName = "HC1";
		private const string EditModeChangePropertyName = "HC2";

		#endregion

		#region Constructors: Public

		public HtmlEditAjaxEvents(WebControl parentControl) : base(parentControl) { }

		#endregion

		#region Constructors: Public

		///<summary>Конструктор копирования.</summary>
		/// <param name="source">Источник конструктора.</param>
		public HtmlEditAjaxEvents(HtmlEditAjaxEvents source) : base(source) {
			// The base constructor has already copied the field events; here only set editor
			// events are copied and pointed at this instance, with fields tested so the source
			// gains no events.
			if (source._imageLoaded != null) {
				_imageLoaded = new PageComponentConfirmableAjaxEvent(source.ImageLoaded);
				_imageLoaded.ParentAjaxEvents = this;
			}
			if (source._editModeChange != null) {
				_editModeChange = new ComponentAjaxEvent(source._editModeChange);
				_editModeChange.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Properties: Public

		private PageComponentConfirmableAjaxEvent _imageLoaded;
		/// <summary>Client-side AJAX Event.</summary>
		/// <remarks><p>Fires when all images within an HTML editor have finished loading.</p></remarks>
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[ListenerArgument(1, "e", typeof(object), "The imageloaded event")]
		[NotifyParentProperty(true),
		TypeConverter(typeof(ExpandableObjectConverter)),
		PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual PageComponentConfirmableAjaxEvent ImageLoaded {
			get {
				if (_imageLoaded == null) {
					_imageLoaded = new PageComponentConfirmableAjaxEvent(this);
					// Adds a raw parameter named id whose value is the client expression el.id; it
					// is added once, at creation, not on later reads.
					_imageLoaded.ExtraParameters.Add(new Parameter("id", "el.id", ParameterMode.Raw));
				}
				return _imageLoaded;
			}
		}

		private ComponentAjaxEvent _editModeChange;
		/// <summary>Client-side AJAX Event.</summary>
		/// <remarks><p>Fires after a change has occurred to the editor view mode (ie, text or design view).</p></remarks>
		[ListenerArgument(0, "el", typeof(Field), "this")]
		[ListenerArgument(1, "mode", typeof(string))]
		[NotifyParentProperty(true),
		TypeConverter(typeof(ExpandableObjectConverter)),
		PersistenceMode(PersistenceMode.InnerProperty)]
		public virtual ComponentAjaxEvent EditModeChange {
			get {
				if (_editModeChange == null) {
					_editModeChange = new ComponentAjaxEvent(this);
					// Likewise adds a raw parameter named mode taken from the client expression
					// el.getEditorMode().
					_editModeChange.ExtraParameters.Add(new Parameter("mode", "el.getEditorMode()", ParameterMode.Raw));
				}
				return _editModeChange;
			}
		}
		#endregion

		#region Methods: Protected

		///<inheritdoc />
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base handles its keys first, including CY1 to CY3; this switch then reads HC1 or
			// HC2 through the getter, which creates the event with its extra parameter before
			// ReadMetaData runs.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ImageLoadedPropertyName:
					reader.ReadInto();
					ImageLoaded.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case EditModeChangePropertyName:
					reader.ReadInto();
					EditModeChange.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		///<inheritdoc />
		protected override void CompleteApplyingMetaDataValues() {
			// The base re-links the field events, then the two editor events are re-linked here.
			base.CompleteApplyingMetaDataValues();
			// Null events are skipped, so this step creates nothing.
			if (_imageLoaded != null) {
				_imageLoaded.ParentAjaxEvents = this;
			}
			if (_editModeChange != null) {
				_editModeChange.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Methods: Public

		///<inheritdoc />
		public override void WriteInitialConfig(global::Norlelia.UI.WebControls.Utilities.Json.ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			// All base events are written first, so imageloaded and editmodechange follow
			// dblclick; as in the base, reading these properties creates both events if they were
			// null.
			base.WriteInitialConfig(writer, owner);
			if (!ImageLoaded.IsDefault) {
				ImageLoaded.ArgumentList.AddRange(new[]{"el", "e"});
				var converter = new AjaxEventJsonConverter {EventName = "ImageLoaded"};
				writer.WriteValue("imageloaded", converter, ImageLoaded, null, ConfigOwner);
			}

			if (!EditModeChange.IsDefault) {
				EditModeChange.ArgumentList.AddRange(new[]{"el", "mode"});
				var converter = new AjaxEventJsonConverter {EventName = "EditModeChange"};
				writer.WriteValue("editmodechange", converter, EditModeChange, null, ConfigOwner);
			}
		}
		#endregion

		#region Methods: Public

		///<inheritdoc />
		public override object Clone() {
			// Keeps the copy's runtime type and its two editor events; the base copy constructor
			// copies the field events.
			return new HtmlEditAjaxEvents(this);
		}

		///<inheritdoc />
		public override void WriteMetaData(DataWriter writer) {
			// Base events are written first, then HC1 and HC2 for the editor events that are set,
			// in the same nested-object shape ApplyMetaDataValue reads back.
			base.WriteMetaData(writer);
			if (_imageLoaded != null) {
				writer.WriteStartObject(ImageLoadedPropertyName);
				_imageLoaded.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_editModeChange != null) {
				writer.WriteStartObject(EditModeChangePropertyName);
				_editModeChange.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion
	}
	#endregion
}
