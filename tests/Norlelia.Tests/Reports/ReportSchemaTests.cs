/*
 * Saves a report schema through the report schema manager, reads it back after clearing the
 * manager's cached items, and compiles its body into a report. The body is C# source for a class
 * named after the schema, holding one control titled Sales. Report.CreateReport compiles that
 * source against the listed assemblies, and the test checks the report's name and the control's
 * text. The finally block removes the schema and its package and clears the cache again, so later
 * tests find no leftover item.
 */
namespace Norlelia.Tests.Reports
{
	using System;
	using System.CodeDom.Compiler;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Reports;
	using Norlelia.Tests.Nui;
	using Xunit;

	/// <summary>
	/// A report schema through the program's ReportSchemaManager: saved, read back, and its body built into a report by
	/// Report.CreateReport (over the DevExpress stand-in).
	/// </summary>
	public class ReportSchemaTests
	{
		[Fact]
		public void SavedReportSchemaIsReadBackAndCreateReportBuildsItsReport() {
			UserConnection userConnection = NuiApp.UserConnection;
			ReportSchemaManager manager = userConnection.GetReportSchemaManager();
			// Eight hex characters of a fresh Guid keep the name unique for each run. The name is
			// also the generated class name, so the letter prefix keeps it a valid identifier.
			string name = "UsrReport" + Guid.NewGuid().ToString("N").Substring(0, 8);
			string body = "namespace Norlelia.Configuration {\n\tpublic class " + name + " : Norlelia.Reports.Report {\n" +
				"\t\tpublic " + name + "() {\n\t\t\tName = \"" + name + "\";\n" +
				"\t\t\tControls.Add(new DevExpress.XtraReports.UI.XRControl { Name = \"Title\", Text = \"Sales\" });\n" +
				"\t\t}\n\t}\n}";
			Guid packageUId = NuiApp.CreatePackage(name + "Package");
			var schema = new ReportSchema(manager) { UId = Guid.NewGuid(), Name = name, Body = body };
			var item = (ISchemaManagerItem<ReportSchema>)manager.CreateSchema(name, null, userConnection, schema.UId, false);
			item.Instance = schema;
			schema.ManagerItem = item;
			item.PackageUId = packageUId;
			try {
				Assert.True(manager.SaveSchema(item, userConnection, false, false));
				// Clearing the cached items makes GetInstanceByName load the schema from storage
				// rather than hand back the instance just saved.
				manager.ClearItems(null, EventArgs.Empty);

				ReportSchema read = manager.GetInstanceByName(name);
				Assert.Equal(body, read.Body);
				// Each assembly the body uses needs a reference, or CreateReport reports compiler
				// errors, which the assertion below prints.
				var references = new CodeCompilerReferenceCollection();
				references.Add("System", typeof(Uri).Assembly.Location);
				references.Add("System.Drawing", typeof(System.Drawing.Color).Assembly.Location);
				references.Add("Norlelia.Core", typeof(Schema).Assembly.Location);
				references.Add("Norlelia.Reports", typeof(Report).Assembly.Location);
				references.Add("DevExpress", typeof(DevExpress.XtraReports.UI.XtraReport).Assembly.Location);
				Report report = Report.CreateReport(references, read.Body, name, out CompilerErrorCollection errors);

				Assert.False(errors.HasErrors, string.Join(Environment.NewLine, errors.Cast<CompilerError>()));
				Assert.Equal(name, report.Name);
				Assert.Equal("Sales", report.Controls.Cast<DevExpress.XtraReports.UI.XRControl>().Single().Text);
			} finally {
				NuiApp.RemoveSchema(schema.UId, packageUId);
				manager.ClearItems(null, EventArgs.Empty);
			}
		}
	}
}
