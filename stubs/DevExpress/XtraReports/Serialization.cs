// Stand-in for the code serialization of DevExpress.XtraReports (DevExpress report engine): XRCodeDOMGenerator
// and the serialization manager, designer host and resource service it uses, with the members Norlelia.Reports
// calls. The layout is written as a C# class whose InitializeComponent sets each control's Name, Tag and Text.
namespace DevExpress.XtraReports.Serialization
{
	using System;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using DevExpress.Serialization.CodeDom;
	using DevExpress.XtraReports.UI;

	/// <summary>
	/// Writes a report and its components as C# source.
	/// </summary>
	public class XRCodeDOMGenerator
	{
		protected IComponent rootComponent;
		protected CodeNamespace codeNamespace;
		private readonly IList _components;
		private readonly CodeDomProvider _codeProvider;
		private readonly bool _throwOnError;
		private readonly Dictionary<IComponent, ISite> _savedSites = new Dictionary<IComponent, ISite>();

		public XRCodeDOMGenerator() : this(new Microsoft.CSharp.CSharpCodeProvider()) {
		}

		public XRCodeDOMGenerator(CodeDomProvider codeProvider) {
			_codeProvider = codeProvider;
			_components = new ArrayList();
		}

		public XRCodeDOMGenerator(XtraReport report, IList components, CodeDomProvider codeProvider, bool throwOnError) {
			rootComponent = report;
			_components = components ?? new ArrayList();
			_codeProvider = codeProvider;
			_throwOnError = throwOnError;
		}

		protected IList Components {
			get { return _components; }
		}

		/// <summary>
		/// Writes the code of the root component's class to the stream (UTF-8); the stream stays open.
		/// </summary>
		public void GenerateCode(Stream stream) {
			var writer = new StreamWriter(stream);
			var report = rootComponent as XRControl;
			GenerateCodeInternal(writer, string.Empty, report == null || report.Name == null ? string.Empty : report.Name);
			writer.Flush();
		}

		protected virtual void GenerateCodeInternal(TextWriter writer, string codeNamespaceName, string rootClassName) {
			var manager = new SCodeDomDesignerSerializationManager(new DevExpress.XtraReports.Design.SDesignerHost(rootComponent));
			try {
				codeNamespace = new CodeNamespace(codeNamespaceName);
				SaveComponentSites();
				manager.Initialize(GetNativeServiceProvider(), GetNativeServiceProvider());
				AddComponentsToContainer(manager);
				SetSerializationNames(manager);
				if (rootClassName.Length != 0) {
					manager.SetName(rootComponent, rootClassName);
				}
				var classDeclaration = (CodeTypeDeclaration)manager.GetRootSerializer(rootComponent.GetType())
					.Serialize(manager, rootComponent);
				SCodeGenerator.AddCodeConstructor(classDeclaration);
				codeNamespace.Types.Add(classDeclaration);
				GenerateCodeFromNamespace(codeNamespace, writer);
			} catch {
				if (_throwOnError) {
					throw;
				}
			} finally {
				manager.Dispose();
				RestoreComponentSites();
			}
		}

		/// <summary>
		/// The services of the root component: those of its site (none when it is not sited).
		/// </summary>
		protected IServiceProvider GetNativeServiceProvider() {
			return rootComponent?.Site;
		}

		protected void SaveComponentSites() {
			_savedSites.Clear();
			foreach (object item in _components) {
				var component = item as IComponent;
				if (component != null && !_savedSites.ContainsKey(component)) {
					_savedSites[component] = component.Site;
				}
			}
		}

		protected void RestoreComponentSites() {
			foreach (KeyValuePair<IComponent, ISite> pair in _savedSites) {
				pair.Key.Site = pair.Value;
			}
			_savedSites.Clear();
		}

		protected void AddComponentsToContainer(SCodeDomDesignerSerializationManager manager) {
			foreach (object item in _components) {
				manager.AddComponent(item);
			}
		}

		/// <summary>
		/// Gives every component its control name, or a generated one when it has none.
		/// </summary>
		protected void SetSerializationNames(SCodeDomDesignerSerializationManager manager) {
			int index = 0;
			foreach (object item in _components) {
				var control = item as XRControl;
				string name = control != null && !string.IsNullOrEmpty(control.Name) ? control.Name
					: item.GetType().Name.ToLowerInvariant() + (++index);
				manager.SetName(item, name);
			}
		}

		/// <summary>
		/// Declares the report's resources in the class as the resourceString constant, when there are any.
		/// </summary>
		protected void CorrectResourceDeclaration(CodeNamespace ns, CodeTypeDeclaration classDeclaration, string xrResource) {
			if (string.IsNullOrEmpty(xrResource)) {
				return;
			}
			var field = new CodeMemberField(typeof(string), "resourceString") {
				Attributes = MemberAttributes.Private | MemberAttributes.Const,
				InitExpression = new CodePrimitiveExpression(xrResource)
			};
			classDeclaration.Members.Add(field);
		}

		protected void GenerateCodeFromNamespace(CodeNamespace ns, TextWriter writer) {
			_codeProvider.GenerateCodeFromNamespace(ns, writer, new CodeGeneratorOptions { BracingStyle = "C" });
		}
	}
}

namespace DevExpress.XtraReports.Design
{
	using System.ComponentModel;

	/// <summary>
	/// The designer host of the component being serialized.
	/// </summary>
	public class SDesignerHost
	{
		public SDesignerHost(IComponent rootComponent) {
			RootComponent = rootComponent;
		}

		public IComponent RootComponent { get; private set; }
	}
}

namespace DevExpress.Serialization.Services
{
	using System.IO;
	using System.Resources;

	/// <summary>
	/// Collects the resources written while serializing and hands them back as a base64 .resources image.
	/// </summary>
	public class SDesignerResourceService
	{
		private readonly MemoryStream _stream = new MemoryStream();
		private ResourceWriter _writer;
		private int _count;

		public void AddResource(string name, string value) {
			if (_writer == null) {
				_writer = new ResourceWriter(_stream);
			}
			_writer.AddResource(name, value);
			_count++;
		}

		/// <summary>
		/// The resources written so far, or an empty string when there are none.
		/// </summary>
		public string SerializationEnded(bool success) {
			if (_writer == null || _count == 0 || !success) {
				return string.Empty;
			}
			_writer.Generate();
			return System.Convert.ToBase64String(_stream.ToArray());
		}
	}
}

namespace DevExpress.Serialization.CodeDom
{
	using System;
	using System.CodeDom;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using DevExpress.Serialization.Services;
	using DevExpress.XtraReports.Design;
	using DevExpress.XtraReports.UI;

	/// <summary>
	/// Helpers shared by the code generators.
	/// </summary>
	public static class SCodeGenerator
	{
		/// <summary>
		/// Full names of the classes generated in this process.
		/// </summary>
		public static readonly List<string> classNames = new List<string>();

		/// <summary>
		/// Adds a public constructor calling InitializeComponent.
		/// </summary>
		public static void AddCodeConstructor(CodeTypeDeclaration classDeclaration) {
			var constructor = new CodeConstructor { Attributes = MemberAttributes.Public };
			constructor.Statements.Add(new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "InitializeComponent"));
			classDeclaration.Members.Add(constructor);
		}
	}

	/// <summary>
	/// Turns the root component into a class declaration: a field per component and an InitializeComponent
	/// method creating them and setting their Name, Tag and Text.
	/// </summary>
	public class SRootSerializer
	{
		public object Serialize(SCodeDomDesignerSerializationManager manager, object value) {
			var classDeclaration = new CodeTypeDeclaration(manager.GetName(value) ?? value.GetType().Name) {
				IsClass = true,
				Attributes = MemberAttributes.Public
			};
			classDeclaration.BaseTypes.Add(value.GetType());
			var initializeComponent = new CodeMemberMethod {
				Name = "InitializeComponent",
				Attributes = MemberAttributes.Private
			};
			foreach (object component in manager.Components) {
				if (component == value) {
					continue;
				}
				string name = manager.GetName(component);
				classDeclaration.Members.Add(new CodeMemberField(component.GetType(), name));
				var field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), name);
				initializeComponent.Statements.Add(new CodeAssignStatement(field, new CodeObjectCreateExpression(component.GetType())));
				initializeComponent.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(field, "Name"),
					new CodePrimitiveExpression(name)));
				var control = component as XRControl;
				if (control == null) {
					continue;
				}
				if (control.Tag != null) {
					initializeComponent.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(field, "Tag"),
						new CodePrimitiveExpression(control.Tag.ToString())));
				}
				if (control.Text != null) {
					initializeComponent.Statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(field, "Text"),
						new CodePrimitiveExpression(control.Text)));
				}
			}
			var root = value as XRControl;
			if (root != null) {
				foreach (XRControl child in root.Controls) {
					initializeComponent.Statements.Add(new CodeMethodInvokeExpression(
						new CodePropertyReferenceExpression(new CodeThisReferenceExpression(), "Controls"), "Add",
						new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), manager.GetName(child))));
				}
			}
			classDeclaration.Members.Add(initializeComponent);
			return classDeclaration;
		}
	}

	/// <summary>
	/// Keeps the components being serialized, their names and the resource service.
	/// </summary>
	public class SCodeDomDesignerSerializationManager : IServiceProvider, IDisposable
	{
		private readonly SDesignerHost _host;
		private readonly List<object> _components = new List<object>();
		private readonly Dictionary<object, string> _names = new Dictionary<object, string>();
		private readonly SDesignerResourceService _resourceService = new SDesignerResourceService();

		public SCodeDomDesignerSerializationManager(SDesignerHost host) {
			_host = host;
		}

		public IEnumerable<object> Components {
			get { return _components; }
		}

		public void Initialize(IServiceProvider serviceProvider, IServiceProvider nativeServiceProvider) {
		}

		public void AddComponent(object component) {
			if (!_components.Contains(component)) {
				_components.Add(component);
			}
		}

		public void SetName(object component, string name) {
			_names[component] = name;
		}

		public string GetName(object component) {
			string name;
			return _names.TryGetValue(component, out name) ? name : null;
		}

		public SRootSerializer GetRootSerializer(Type type) {
			return new SRootSerializer();
		}

		public object GetService(Type serviceType) {
			if (serviceType == typeof(IResourceService) || serviceType == typeof(SDesignerResourceService)) {
				return _resourceService;
			}
			return null;
		}

		public void OnSerializationComplete() {
		}

		public void Dispose() {
			_components.Clear();
			_names.Clear();
		}
	}
}
