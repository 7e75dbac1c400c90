/*
 * Hidden layout control, sent to the client as the "calculator" xtype, that keeps the ID of an
 * input box in ViewState and writes it into the client config as inputBoxID.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using

	using System.ComponentModel;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	[DesignModeClass(UsageType = DesignModeUsageType.Hidden)]
	[InstanceOf(ClassName = "Norlelia.Calculator")]
	[Description("Calculator")]
	public class Calculator : LayoutControl
	{
		#region Properties: Public

		public override string XTypeName { get { return "calculator"; } }

		#endregion

		#region Constructors: Public

		public Calculator() {
		}
		
		public Calculator(Calculator source) : base(source) {
		}

		#endregion


		#region Properties: Public

		[DefaultValue("")]
		[Description("InputBox")]
		public string InputBoxID {
			// An unset value reads as an empty string, which is the same value WriteInitialConfig
			// passes as the default.
			get { return (string)ViewState["InputBoxID"] ?? string.Empty; }
			set { ViewState["InputBoxID"] = value; }
		}

		#endregion

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("inputBoxID", InputBoxID, string.Empty);
		}
		public override object Clone() {
			return new Calculator(this);
		}
	}
}
