namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Class: LayoutControl

	/// <summary>
	/// Base of the components placed by a layout: they have a size and a caption the layout
	/// shows beside them.
	/// </summary>
	public abstract class LayoutControl : Component
	{
		#region Fields: Protected

		/// <summary>
		/// Reads and writes the sizes of the control in its metadata.
		/// </summary>
		protected static readonly DataConverter PageUIUnitConverter = new Norlelia.UI.WebControls.Utilities.UnitDataConverter();

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected Unit _defaultWidth = Unit.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected Unit _defaultHeight = Unit.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected VerticalAlign _defaultCaptionVerticalAlign = VerticalAlign.NotSet;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected string _defaultCaptionNumber = string.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected bool _defaultAlignedByCaption = false;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected Color _defaultCaptionColor = Color.Empty;


		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected string _defaultEdges = string.Empty;

		#endregion

		#region Constructors: Public

		protected LayoutControl() {
		}

		#endregion

		#region Constructors: Protected

		protected LayoutControl(LayoutControl source) : base(source) {
			if (!source.Width.Equals(source._defaultWidth)) {
				Width = source.Width;
			}
			if (!source.Height.Equals(source._defaultHeight)) {
				Height = source.Height;
			}
			if (source.CaptionVerticalAlign != _defaultCaptionVerticalAlign) {
				CaptionVerticalAlign = source.CaptionVerticalAlign;
			}
			if (source.CaptionNumber != _defaultCaptionNumber) {
				CaptionNumber = source.CaptionNumber;
			}
			if (source.CaptionColor != _defaultCaptionColor) {
				CaptionColor = source.CaptionColor;
			}
			if (source.AlignedByCaption != _defaultAlignedByCaption) {
				AlignedByCaption = source.AlignedByCaption;
			}
			if (source.Edges != _defaultEdges) {
				Edges = source.Edges;
			}
			SingleItemMode = source.SingleItemMode;
		}

		#endregion

		#region Properties: Public

		public override Unit Width {
			get {
				object value = ViewState["Width"];
				return value == null ? _defaultWidth : (Unit)value;
			}
			set {
				ViewState["Width"] = value;
			}
		}

		public override Unit Height {
			get {
				object value = ViewState["Height"];
				return value == null ? _defaultHeight : (Unit)value;
			}
			set {
				ViewState["Height"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertical alignment of the caption beside the control.
		/// </summary>
		public virtual VerticalAlign CaptionVerticalAlign {
			get {
				object value = ViewState["CaptionVerticalAlign"];
				return value == null ? _defaultCaptionVerticalAlign : (VerticalAlign)value;
			}
			set {
				ViewState["CaptionVerticalAlign"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the number shown before the caption.
		/// </summary>
		public virtual string CaptionNumber {
			get {
				return (string)ViewState["CaptionNumber"] ?? _defaultCaptionNumber;
			}
			set {
				ViewState["CaptionNumber"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the color of the caption.
		/// </summary>
		public virtual Color CaptionColor {
			get {
				object value = ViewState["CaptionColor"];
				return value == null ? _defaultCaptionColor : (Color)value;
			}
			set {
				ViewState["CaptionColor"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the layout aligns the control by its caption.
		/// </summary>
		public virtual bool AlignedByCaption {
			get {
				object value = ViewState["AlignedByCaption"];
				return value == null ? _defaultAlignedByCaption : (bool)value;
			}
			set {
				ViewState["AlignedByCaption"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the edges of the control that have a border ("top right bottom left").
		/// </summary>
		[DefaultValue("")]
		public virtual string Edges {
			get {
				return (string)ViewState["Edges"] ?? _defaultEdges;
			}
			set {
				ViewState["Edges"] = value;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether the control shows a single item that fills it.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool SingleItemMode {
			get {
				object value = ViewState["SingleItemMode"];
				return value != null && (bool)value;
			}
			set {
				ViewState["SingleItemMode"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Returns the unit kept in the view state, or the default when none is kept.
		/// </summary>
		protected static Unit UnitCheck(object value, Unit defaultValue) {
			return value == null ? defaultValue : (Unit)value;
		}

		/// <summary>
		/// Returns the caption set on the control.
		/// </summary>
		protected LocalizableString GetCaption() {
			return base.Caption;
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("width", Width, _defaultWidth);
			writer.WriteValue("height", Height, _defaultHeight);
			writer.WriteValue("caption", Caption, _defaultCaption);
			writer.WriteValueToLower("captionVerticalAlign", CaptionVerticalAlign, _defaultCaptionVerticalAlign);
			writer.WriteValue("captionNumber", CaptionNumber, _defaultCaptionNumber);
			writer.WriteValue("alignedByCaption", AlignedByCaption, _defaultAlignedByCaption);
			writer.WriteValue("edges", Edges, _defaultEdges);
		}

		#endregion
	}

	#endregion
}
