// Example of Norlelia.Tools.Common: a WinForms tool with its command line.
//   -operation:Login|Servers  -user:<name>  -workspaceName:<name>  [-autoExit:true]
// Login shows the login form, Servers the server lookup form; with autoExit the form is closed after it
// has shown. A required parameter left out is reported and the program ends with exit code 2.
namespace ToolsExample
{
	using System;
	using System.Windows.Forms;
	using Norlelia.Common;
	using Norlelia.Tools.Common;

	public enum ToolsExampleOperation
	{
		Login,
		Servers
	}

	public class ToolsExampleCommandLine : BaseApplicationCommandLine<ToolsExampleOperation>
	{
	}

	public class ToolsExampleApplication : BaseWinFormsApplication<ToolsExampleCommandLine, ToolsExampleOperation>
	{
		public int Run() {
			try {
				return Execute();
			} catch (CommandLineParameterNullOrEmptyException e) {
				Console.Error.WriteLine("Missing command line parameter: " + e.Message);
				return 2;
			}
		}

		protected override int Execute() {
			CheckRequiredCommandLineParameter("user", CommandLine.UserName);
			CheckRequiredCommandLineParameter("workspaceName", CommandLine.WorkspaceName);
			ToolsExampleOperation operation = CommandLine.Operation;
			if (CommandLine.AutoExit) {
				CloseFormsWhenShown();
			}
			var connection = new ServiceModelConnection();
			if (operation == ToolsExampleOperation.Servers) {
				ServerList servers = ServerList.FromConfig();
				if (servers.Count == 0) {
					servers.Add(new Server { Name = "Local", Address = "http://localhost:8080" });
				}
				var form = new ServerLookupForm(connection, servers);
				DialogResult result = form.ShowDialog();
				Console.WriteLine("Server lookup form closed: " + result);
				return 0;
			}
			DialogResult loginResult = connection.ShowLoginForm();
			Console.WriteLine("Login form closed: " + loginResult);
			return loginResult == DialogResult.OK ? 0 : 1;
		}

		/// <summary>
		/// Prints each form that opens with its controls, then cancels it.
		/// </summary>
		private static void CloseFormsWhenShown() {
			var timer = new Timer { Interval = 1500 };
			timer.Tick += (sender, e) => {
				foreach (Form form in Application.OpenForms) {
					if (!form.Visible) {
						continue;
					}
					Console.WriteLine("Shown: {0} \"{1}\" {2}x{3}", form.GetType().Name, form.Text, form.Width, form.Height);
					PrintControls(form, "  ");
					form.DialogResult = DialogResult.Cancel;
					form.Close();
					return;
				}
			};
			timer.Start();
		}

		private static void PrintControls(Control parent, string indent) {
			foreach (Control control in parent.Controls) {
				if (control.Visible && !string.IsNullOrEmpty(control.Name)) {
					Console.WriteLine("{0}{1} {2} \"{3}\"", indent, control.GetType().Name, control.Name, control.Text);
				}
				var grid = control as DataGridView;
				if (grid != null) {
					foreach (DataGridViewRow row in grid.Rows) {
						var cells = new System.Collections.Generic.List<string>();
						foreach (DataGridViewCell cell in row.Cells) {
							cells.Add(Convert.ToString(cell.Value));
						}
						Console.WriteLine("{0}  row: {1}", indent, string.Join(" | ", cells));
					}
				}
				PrintControls(control, indent);
			}
		}
	}

	public static class Program
	{
		[STAThread]
		public static int Main() {
			Application.EnableVisualStyles();
			return new ToolsExampleApplication().Run();
		}
	}
}
