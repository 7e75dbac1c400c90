namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.ComponentModel;
	using System.Web.UI.WebControls;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Class: Spacer

	/// <summary>
	/// An empty component that keeps a space of the given size between the components of a layout.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.Spacer")]
	public class Spacer : Component
	{
		#region Constructors: Public

		public Spacer() {
		}

		#endregion

		#region Constructors: Protected

		protected Spacer(Spacer source) : base(source) {
			Size = source.Size;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the size of the space along the layout's direction.
		/// </summary>
		public virtual Unit Size {
			get {
				object value = ViewState["Size"];
				return value == null ? Unit.Empty : (Unit)value;
			}
			set {
				ViewState["Size"] = value;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("size", Size, Unit.Empty);
		}

		public override object Clone() {
			return new Spacer(this);
		}

		#endregion
	}

	#endregion
}
