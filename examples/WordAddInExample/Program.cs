// Example of the Word add-in (Norlelia.Tools.MSWordReportDesigner) doing Word's part with the host stand-in:
// creates the add-in, raises its start, hands it a document, shows its ribbon and clicks the ribbon's
// authorization button, which opens the login form.
//   WordAddInExample.exe [-autoExit]   (with -autoExit each form that opens is printed and cancelled)
namespace WordAddInExample
{
	using System;
	using System.Linq;
	using System.Windows.Forms;
	using Microsoft.Office.Interop.Word;
	using Microsoft.Office.Tools.Ribbon;
	using Norlelia.Tools.MSWordReportDesigner;

	public static class Program
	{
		[STAThread]
		public static int Main(string[] args) {
			System.Windows.Forms.Application.EnableVisualStyles();
			if (args.Contains("-autoExit")) {
				CancelFormsWhenShown();
			}
			var word = new Microsoft.Office.Interop.Word.Application();
			var addIn = new ThisAddIn(word);
			addIn.OnStartup();
			Document document = word.Documents.Add();
			word.Selection.TypeText("Report template");
			Console.WriteLine("Document: {0} \"{1}\"", document.FullName, document.Content.Text.TrimEnd('\r'));
			Console.WriteLine("Add-in knows the document: {0}", addIn.OpenDocuments.ContainsKey(document.FullName));
			RibbonButton authorizationButton = null;
			foreach (RibbonBase ribbon in addIn.CreateRibbonObjects()) {
				ribbon.PerformLoad();
				foreach (RibbonTab tab in ribbon.Tabs) {
					foreach (RibbonGroup group in tab.Groups) {
						foreach (RibbonControl control in group.Items) {
							Console.WriteLine("Ribbon {0}/{1}: {2} \"{3}\" visible={4} enabled={5}", tab.Name, group.Name,
								control.Name, control.Label, control.Visible, control.Enabled);
							if (control.Name == "AuthorizatonButton") {
								authorizationButton = (RibbonButton)control;
							}
						}
					}
				}
			}
			authorizationButton.PerformClick();
			Console.WriteLine("Signed in: {0}", addIn.ReportConnection != null);
			addIn.OnShutdown();
			return 0;
		}

		/// <summary>
		/// Prints each form that opens with its controls, then cancels it.
		/// </summary>
		private static void CancelFormsWhenShown() {
			var timer = new Timer { Interval = 1500 };
			timer.Tick += (sender, e) => {
				foreach (Form form in System.Windows.Forms.Application.OpenForms) {
					if (!form.Visible) {
						continue;
					}
					Console.WriteLine("Shown: {0} \"{1}\"", form.GetType().Name, form.Text);
					foreach (Control control in form.Controls) {
						Console.WriteLine("  {0} {1} \"{2}\"", control.GetType().Name, control.Name, control.Text);
					}
					form.DialogResult = DialogResult.Cancel;
					form.Close();
					return;
				}
			};
			timer.Start();
		}
	}
}
