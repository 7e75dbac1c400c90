// Example of the Word add-in (Norlelia.Tools.MSWordReportDesigner) doing Word's part with the host stand-in:
// creates the add-in, raises its start, hands it a document, shows its ribbon and clicks the ribbon's
// authorization button, which opens the login form.
//   WordAddInExample.exe [-autoExit] [-login <server address> <user> <password>]
// With -autoExit each form that opens is printed and cancelled, and disposed at the end, owned forms first. With -login
// the program at the address is put in the add-in's server list and the login form is filled in and sent once, as a
// user would; a message box is printed.
namespace WordAddInExample
{
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Forms;
	using Microsoft.Office.Interop.Word;
	using Microsoft.Office.Tools.Ribbon;
	using Norlelia.Tools.MSWordReportDesigner;
	using Norlelia.Tools.MSWordReportDesigner.Common;

	public static class Program
	{
		private static string[] _login;
		private static readonly System.Collections.Generic.List<Form> _shownForms = new System.Collections.Generic.List<Form>();

		[STAThread]
		public static int Main(string[] args) {
			System.Windows.Forms.Application.EnableVisualStyles();
			int loginIndex = Array.IndexOf(args, "-login");
			if (loginIndex >= 0) {
				System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
				new ServerList { new Server { Name = "Program", Address = args[loginIndex + 1] } }.SaveConfig();
				_login = new[] { args[loginIndex + 2], args[loginIndex + 3] };
			}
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
			// The add-in keeps its login form and Mono's message box is owned by it; neither is disposed, and the
			// finalizer, disposing the owner after its fonts, throws. Owned forms are disposed first.
			foreach (Form form in Enumerable.Reverse(_shownForms)) {
				form.Dispose();
			}
			return 0;
		}

		/// <summary>
		/// Prints each form that opens with its controls, then cancels it.
		/// </summary>
		private static void CancelFormsWhenShown() {
			var timer = new Timer { Interval = 1500 };
			timer.Tick += (sender, e) => {
				foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Reverse().ToList()) {
					if (!form.Visible) {
						continue;
					}
					if (!_shownForms.Contains(form)) {
						_shownForms.Add(form);
					}
					Console.WriteLine("Shown: {0} \"{1}\" {2}", form.GetType().Name, form.Text, form.GetType()
						.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form));
					if (form is LoginForm && _login != null) {
						SendLogin(form);
						return;
					}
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

		/// <summary>
		/// Fills in the login form as a user would: picks the server, opens the workspace list, which the server
		/// answers, picks the first workspace, types the user and password and clicks the login button.
		/// </summary>
		private static void SendLogin(Form form) {
			Control Find(string name) => form.Controls[name];
			string[] login = _login;
			_login = null;
			var serverEdit = (ComboBox)Find("ServerEdit");
			serverEdit.SelectedIndex = 0;
			var solutionsEdit = (ComboBox)Find("SolutionsEdit");
			typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(solutionsEdit, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
			Console.WriteLine("Workspaces: {0}", string.Join(", ", solutionsEdit.Items.Cast<object>()));
			solutionsEdit.SelectedIndex = 0;
			Find("UserNameEdit").Text = login[0];
			Find("UserPasswordEdit").Text = login[1];
			// Clicked after this tick returns, so that the timer ticks again while a message box is shown.
			form.BeginInvoke(new Action(((Button)Find("DoLoginButton")).PerformClick));
		}
	}
}
