/*
 * Wraps the read-only schema grid built in the designer part and, when Localize is called,
 * replaces its caption and column headers with localized strings.
 */
namespace Norlelia.Tools.Common
{
	#region Using Directives

	using System;
	using System.Windows.Forms;
	using Norlelia.Common;

	#endregion

	public partial class SchemaLookupControl : UserControl
	{

		#region Constructors: Public

		public SchemaLookupControl()
		{
			InitializeComponent();
		}

		#endregion

		#region Methods: Public

		public virtual void Localize()
		{

			// Each key takes the form SchemaLookupControl.<resource>.Caption; for example,
			// "NameGridColumn" reads SchemaLookupControl.NameGridColumn.Caption.
			Func<string, string>resourceValue = resource => new LocalizableString("Norlelia.Tools.Common", "SchemaLookupControl." + resource + ".Caption").ToString();
			Text = resourceValue("Caption");
			CaptionGridColumn.Caption = resourceValue("CaptionGridColumn");
			NameGridColumn.Caption = resourceValue("NameGridColumn");
			UIdGridColumn.Caption = resourceValue("UIdGridColumn");
		}

		#endregion
	}
}
