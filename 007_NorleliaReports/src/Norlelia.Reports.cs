/*
 * Saves a report as C# source whose generated class derives from Report rather than XtraReport,
 * and can compile such source back in memory and create the report class found by name. Saving
 * goes through BPMCodeDOMGenerator, which serializes the report and its components, then rewrites
 * the class's base type just before writing. PackageNameConverter shows PackageUId in the designer
 * as a package name, looking names up in the Packages dictionary of the same report instance.
 * ReportUtilities walks control trees, and GenerateReportClassBody uses that walk to give every
 * control a Guid tag before the standard layout is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Data;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.Localization;
using DevExpress.Serialization.CodeDom;
using DevExpress.Serialization.Services;
using System.ComponentModel.Design.Serialization;
using DevExpress.XtraReports.Serialization;
using DevExpress.XtraReports.Design;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Drawing.Design;
using DevExpress.XtraReports.Native;

namespace Norlelia.Reports
{
	/// <summary>
	/// XtraReport subclass that adds identity, package binding, caption and connection properties,
	/// and replaces the saved layout format with C# that inherits this class.
	/// </summary>
	public class Report : XtraReport
	{
		[Browsable(false)]
		public Guid UId
		{
			get;
			set;
		}

		/// <summary>
		/// Package uid.
		/// </summary>
		[TypeConverter(typeof(PackageNameConverter))]
		[Description("Пакет привязки отчета")]
		[SRCategory(ReportStringId.CatBehavior)]
		[DXDisplayName(typeof(DevExpress.Data.ResFinder), "Norlelia.Tools.DevExpressReportDesigner", "Property.Package", "Пакет")]
		public Guid PackageUId
		{
			get;
			set;
		}

		/// <summary>
		/// Report caption.
		/// </summary>
		[Editor("DevExpress.XtraEditors.ComboBoxEdit,DevExpress.XtraEditors.v10.1", typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Description("Заголовок отчета")]
		[SRCategory(ReportStringId.CatBehavior)]
		[DXDisplayName(typeof(DevExpress.Data.ResFinder), "Norlelia.Tools.DevExpressReportDesigner", "HelpCommandLineParameter.DescriptionMessage", "Заголовок")]
		public string Caption
		{
			get;
			set;
		}

		[Browsable(false)]
		public Norlelia.Core.UserConnection UserConnection
		{
			get;
			set;
		}

		/// <summary>
		/// Lookup table from package Guid to display name used by PackageNameConverter; it must be
		/// set before PackageUId is edited in a property grid, because the converter reads it
		/// without a null check.
		/// </summary>
		[Browsable(false)]
		public IDictionary<Guid, string> Packages
		{
			get;
			set;
		}

		/// <summary>
		/// The associated components are collected first and the report itself is added last. The
		/// whole list is then handed to the custom generator, so the saved code names Report as its
		/// base type.
		/// </summary>
		protected override void SaveLayoutInternal(Stream stream)
		{
			DesignItemList serializableObjectList = new DesignItemList(this);
			CollectAssociatedComponents(serializableObjectList);
			serializableObjectList.Add(this);
			var codeGenerator = new BPMCodeDOMGenerator(this, serializableObjectList, new Microsoft.CSharp.CSharpCodeProvider(), true);
			codeGenerator.GenerateCode(stream);
		}

		/// <summary>
		/// CreateReport.
		/// </summary>
		/// <param name="source">source.</param>
		/// <returns>Report.</returns>
		public static Report CreateReport(string source, string reportName, out CompilerErrorCollection compilerErrors)
		{
			// Framework assemblies are referenced by bare file name, while product and DevExpress
			// assemblies are taken from a "bin" folder under the running executable's directory.
			var codeCompilerReferences = new Norlelia.Core.CodeGeneration.CodeCompilerReferenceCollection();
			string path = Path.GetDirectoryName(Application.ExecutablePath) + "\\bin";
			codeCompilerReferences.Add("System", "System.dll");
			codeCompilerReferences.Add("System.Web", "System.Web.dll");
			codeCompilerReferences.Add("System.Drawing", "System.Drawing.dll");
			codeCompilerReferences.Add("System.Data", "System.Data.dll");
			codeCompilerReferences.Add("System.Linq.Expressions", "System.Core.dll");
			codeCompilerReferences.Add("Norlelia.Core", Path.Combine(path, "Norlelia.Core.dll"));
			codeCompilerReferences.Add("Norlelia.Reports", Path.Combine(path, "Norlelia.Reports.dll"));
			codeCompilerReferences.Add("Norlelia.UI.WebControls", Path.Combine(path, "Norlelia.UI.WebControls.dll"));
			codeCompilerReferences.Add("System.Xml", "System.Xml.dll");
			codeCompilerReferences.Add("Norlelia.Common", Path.Combine(path, "Norlelia.Common.dll"));
			codeCompilerReferences.Add("DevExpress.XtraReports.v10.2", Path.Combine(path, "DevExpress.XtraReports.v10.2.dll"));
			codeCompilerReferences.Add("DevExpress.XtraReports.v10.2.Extensions", Path.Combine(path, "DevExpress.XtraReports.v10.2.Extensions.dll"));
			codeCompilerReferences.Add("DevExpress.Data.v10.2", Path.Combine(path, "DevExpress.Data.v10.2.dll"));
			codeCompilerReferences.Add("DevExpress.Utils.v10.2", Path.Combine(path, "DevExpress.Utils.v10.2.dll"));
			codeCompilerReferences.Add("DevExpress.Charts.v10.2.Core", Path.Combine(path, "DevExpress.Charts.v10.2.Core.dll"));
			codeCompilerReferences.Add("DevExpress.XtraCharts.v10.2", Path.Combine(path, "DevExpress.XtraCharts.v10.2.dll"));
			codeCompilerReferences.Add("DevExpress.XtraPivotGrid.v10.2", Path.Combine(path, "DevExpress.XtraPivotGrid.v10.2.dll"));
			codeCompilerReferences.Add("DevExpress.PivotGrid.v10.2.Core", Path.Combine(path, "DevExpress.PivotGrid.v10.2.Core.dll"));
			new Norlelia.Core.CodeGeneration.CodeCompiler();
			return CreateReport(codeCompilerReferences, source, reportName, out compilerErrors);
		}

		/// <summary>
		/// CreateReport.
		/// </summary>
		/// <param name="references">references</param>
		/// <param name="source">source.</param>
		/// <returns>Report.</returns>
		public static Report CreateReport
			(Norlelia.Core.CodeGeneration.CodeCompilerReferenceCollection references, string source, string reportName, out CompilerErrorCollection compilerErrors)
		{
			// Compiles the source in memory without debug information. When there are compile
			// errors, it returns null and the caller reads the details from compilerErrors.
			CodeDomProvider codeDomProvider = CodeDomProvider.CreateProvider("CSharp");
			CompilerParameters compilerParameters = new CompilerParameters();
			compilerParameters.GenerateExecutable = false;
			compilerParameters.GenerateInMemory = true;
			compilerParameters.IncludeDebugInformation = false;
			foreach (Norlelia.Core.CodeGeneration.CodeCompilerReference reference in references)
			{
				compilerParameters.ReferencedAssemblies.Add(reference.Path);
			}
			CompilerResults compilerResults = codeDomProvider.CompileAssemblyFromSource(compilerParameters, source);
			compilerErrors = compilerResults.Errors;
			if (compilerErrors.HasErrors)
			{
				return null;
			}
			// Matching uses the simple type name only, so namespaces are ignored and the first
			// type in GetTypes order with that name is chosen.
			Type generatedType = null;
			foreach (Type type in compilerResults.CompiledAssembly.GetTypes())
			{
				if (type.Name == reportName)
				{
					generatedType = type;
					break;
				}
			}
			if (generatedType == null)
			{
				throw new DllNotFoundException("Could not load report");
			}
			// The type needs a public parameterless constructor; if it does not derive from
			// Report, the "as" cast yields null instead of throwing.
			var newReport = Activator.CreateInstance(generatedType) as Report;
			return newReport;
		}

		/// <summary>
		/// Create new temporary report, that visualize, that selected report no content.
		/// </summary>
		/// <returns>Temporary report.</returns>
		public static Report GetDefReport()
		{

			return new DefReport();
		}

        /// <summary>
        /// Walks the report and every nested control, with the report itself visited first. A
        /// missing, blank or non-Guid Tag is replaced by a new Guid string, and an existing Guid
        /// tag is kept, so identifiers stay stable across saves. Because the tags are changed on
        /// the live controls, the report is modified as a side effect.
        /// </summary>
        public void GenerateReportClassBody(Stream stream)
        {
            ReportUtilities.DoOperation(this, (control) =>
            {
                if (control.Tag == null || string.IsNullOrWhiteSpace(control.Tag.ToString()))
                {
                    control.Tag = Guid.NewGuid().ToString();
                } 
                else 
                {
                    Guid id;
                    if (control.Tag != null && !Guid.TryParse(control.Tag.ToString(), out id))
                    {
                        control.Tag = Guid.NewGuid().ToString();
                    }
                }
            });
            // Calls the base implementation directly, bypassing this class's override, so this
            // output uses the standard XtraReport layout format instead of the custom generator.
            base.SaveLayoutInternal(stream);
        }

		/// <summary>
		/// Returns an empty DataSet when DataSourceSchema is null or empty; otherwise the schema
		/// text is turned into UTF-16 bytes so ReadXmlSchema can read it from a stream.
		/// </summary>
		public DataSet CreateDataSet()
		{
			var ds = new DataSet();
			if (!string.IsNullOrEmpty(DataSourceSchema)) {
				var buffer = Encoding.Unicode.GetBytes(DataSourceSchema);
				using (var memoryStream = new MemoryStream(buffer)) {
					ds.ReadXmlSchema(memoryStream);
				}
			}
			return ds;
		}
		
		/// <summary>
		/// Each key is a control name and each value is the text to assign. Names with no matching
		/// control in the report are skipped without error.
		/// </summary>
		public void LoadLocalizableValues(Dictionary<string, string> localizableValues)
		{
			XRControl xrControl;
			foreach (var item in localizableValues)
			{
				xrControl = FindControl(item.Key, false);
				if (xrControl != null)
				{
					xrControl.Text = item.Value;
				}
			}
		}

    }

    /// <summary>
    /// Lets the designer edit a Guid property by choosing a package name. Names come from the
    /// Packages dictionary of the report being edited, and the exclusive standard values limit the
    /// choice to the existing keys.
    /// </summary>
    public class PackageNameConverter : TypeConverter, IDisposable
    {
        private IDictionary<Guid, string> GetPackages(Report report)
        {
            return report.Packages;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // context.Instance is cast to Report, so this converter works only on properties of a
            // Report.
            var packages = GetPackages((Report)context.Instance);
            return new StandardValuesCollection(packages.Keys.ToArray());
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Maps a display name back to its Guid by taking the first dictionary entry with an equal
        /// name. With Packages {g1: "Base"}, "Base" gives g1, while "Other" gives null; a null
        /// value gives Guid.Empty.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            var packages = GetPackages((Report)context.Instance);
            if (value == null)
            {
                return Guid.Empty;
            }
            foreach (KeyValuePair<Guid, string> item in packages)
            {
                if (value.ToString() == item.Value)
                {
                    return item.Key;
                }
            }
            return null;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(Guid) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Parses the value's text as a Guid and returns the matching package name, whatever
        /// destinationType is requested. For example, g1 gives "Base", and a non-Guid value or an
        /// unknown Guid such as Guid.Empty gives an empty string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            var packages = GetPackages((Report)context.Instance);
            if (value == null)
            {
                return string.Empty;
            }
            Guid id;
            if (!Guid.TryParse(value.ToString(), out id))
            {
                return string.Empty;
            }
            if (packages.ContainsKey(id))
            {
                return packages[id];
            }
            return string.Empty;
        }

        public void Dispose()
        {
        }
    }

    public static class ReportUtilities
	{
		/// <summary>
		/// Pre-order depth-first traversal that applies the operation to a parent before its
		/// children. The recursion is as deep as the control nesting.
		/// </summary>
		public static void DoOperation(this XRControl source, Action<XRControl> operation)
		{
			operation(source);
			foreach (XRControl child in source.Controls)
			{
				DoOperation(child, operation);
			}
		}
		
		/// <summary>
		/// Looks up the schema manager registered under a fixed name and casts it, so the cast
		/// throws if a manager of another type is registered under that name.
		/// </summary>
		public static ReportSchemaManager GetReportSchemaManager(this Norlelia.Core.UserConnection source)
		{
			var name = GetReportSchemaManagerName(source);
			return (ReportSchemaManager)source.GetSchemaManager(name);
		}
		
		public static string GetReportSchemaManagerName(this Norlelia.Core.UserConnection source)
		{
			return "ReportSchemaManager";
		}
	}
	
	/// <summary>
	/// CodeDOM generator that produces the same class as the base generator, except that the class
	/// is declared to inherit Report.
	/// </summary>
	public class BPMCodeDOMGenerator : XRCodeDOMGenerator
	{
		public BPMCodeDOMGenerator()
		{
		}

		public BPMCodeDOMGenerator(CodeDomProvider codeProvider)
			: base(codeProvider)
		{
		}

		public BPMCodeDOMGenerator(Report report, IList components, CodeDomProvider codeProvider, bool throwOnError)
			: base(report, components, codeProvider, throwOnError)
		{

		}

		/// <summary>
		/// Clears every base type, including any interfaces, so that Report is the only one left.
		/// </summary>
		private void CorrectBaseTypeDeclaration(CodeTypeDeclaration codeTypeDeclaration)
		{
			codeTypeDeclaration.BaseTypes.Clear();
			codeTypeDeclaration.BaseTypes.Add(typeof(Report));
		}

        protected override void GenerateCodeInternal(System.IO.TextWriter writer, string codeNamespaceName, string rootClassName)
        {
            // The serialization manager is disposed and component sites restored in finally even
            // when generation fails; any exception is rethrown to the caller.
            SCodeDomDesignerSerializationManager manager = new SCodeDomDesignerSerializationManager(new SDesignerHost(this.rootComponent));
            try
            {
                this.codeNamespace = new CodeNamespace();
                this.SaveComponentSites();
                manager.Initialize(this.GetNativeServiceProvider(), this.GetNativeServiceProvider());
                this.AddComponentsToContainer(manager);
                this.SetSerializationNames(manager);
                // When no root class name is given, the root component's site name is recorded as
                // the class name instead.
                if (rootClassName.Length != 0)
                {
                    manager.SetName(this.rootComponent, rootClassName);
                    SCodeGenerator.classNames.Add(string.Format("{0}.{1}", this.codeNamespace, rootClassName));
                }
                else
                {
                    SCodeGenerator.classNames.Add(string.Format("{0}.{1}", this.codeNamespace, this.rootComponent.Site.Name));
                }
                // The root serializer produces the class declaration for the report together with
                // its components.
                CodeTypeDeclaration classDeclaration = (CodeTypeDeclaration)manager.GetRootSerializer(this.rootComponent.GetType()).Serialize(manager, this.rootComponent);
                SDesignerResourceService resourceService = (SDesignerResourceService)manager.GetService(typeof(IResourceService));
                manager.OnSerializationComplete();
                // Resource data is collected only after the serialization-complete notification,
                // and is then placed into the declaration by CorrectResourceDeclaration.
                string xrResource = resourceService.SerializationEnded(true);
                SCodeGenerator.AddCodeConstructor(classDeclaration);
                this.codeNamespace.Types.Add(classDeclaration);
                this.CorrectResourceDeclaration(this.codeNamespace, classDeclaration, xrResource);
                // The base type is replaced last, after the constructor and resource code have
                // been added, so the written class inherits Report.
                this.CorrectBaseTypeDeclaration(classDeclaration);
                this.GenerateCodeFromNamespace(this.codeNamespace, writer);
            }
            catch
            {
                throw;
            }
            finally
            {
                manager.Dispose();
                this.RestoreComponentSites();
            }
        }
	}
}
