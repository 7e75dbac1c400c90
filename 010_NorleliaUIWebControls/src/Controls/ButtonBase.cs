namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Class: ButtonBase

	/// <summary>
	/// Base of the buttons: a component with an image.
	/// </summary>
	public abstract class ButtonBase : Component
	{
		#region Constructors: Public

		protected ButtonBase() {
		}

		#endregion

		#region Constructors: Protected

		protected ButtonBase(ButtonBase source) : base(source) {
			if (source.ViewState["Image"] != null) {
				Image = new ControlImage(source.Image);
			}
			if (!source.ImageAsSprite) {
				ImageAsSprite = false;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets a value indicating whether the button is pressed when the user presses Enter in its window.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool DefaultButton {
			get {
				object value = ViewState["DefaultButton"];
				return value != null && (bool)value;
			}
			set {
				ViewState["DefaultButton"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the button is pressed when the user presses Escape in its window.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool CancelButton {
			get {
				object value = ViewState["CancelButton"];
				return value != null && (bool)value;
			}
			set {
				ViewState["CancelButton"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the image of the button.
		/// </summary>
		[TypeConverter(typeof(ControlImageConverter))]
		public ControlImage Image {
			get {
				if (ViewState["Image"] == null) {
					ViewState["Image"] = new ControlImage();
				}
				return (ControlImage)ViewState["Image"];
			}
			set {
				ViewState["Image"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the image is a part of a sprite image.
		/// </summary>
		[DefaultValue(true)]
		public bool ImageAsSprite {
			get {
				object value = ViewState["ImageAsSprite"];
				return value == null || (bool)value;
			}
			set {
				ViewState["ImageAsSprite"] = value;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("imageConfig", new ControlImageJsonConverter(), Image, null);
			writer.WriteValue("imageAsSprite", ImageAsSprite, true);
			writer.WriteValue("defaultButton", DefaultButton, false);
			writer.WriteValue("cancelButton", CancelButton, false);
		}

		#endregion
	}

	#endregion
}
