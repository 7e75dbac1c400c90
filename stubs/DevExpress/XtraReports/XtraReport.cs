// Stand-in for DevExpress.XtraReports.UI, .Native, .Parameters and .Localization, DevExpress.Data.ResFinder and
// DevExpress.Utils.DXDisplayNameAttribute (DevExpress report engine), with the members Norlelia.Reports calls.
// A report is a tree of named controls; its layout is saved as C# code.
namespace DevExpress.XtraReports.UI
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Resources;
	using DevExpress.XtraReports.Native;
	using DevExpress.XtraReports.Serialization;

	/// <summary>
	/// The child controls of a report control.
	/// </summary>
	public class XRControlCollection : IEnumerable
	{
		private readonly List<XRControl> _controls = new List<XRControl>();

		public int Count {
			get { return _controls.Count; }
		}

		public XRControl this[int index] {
			get { return _controls[index]; }
		}

		public void Add(XRControl control) {
			_controls.Add(control);
		}

		public void AddRange(XRControl[] controls) {
			_controls.AddRange(controls);
		}

		public IEnumerator GetEnumerator() {
			return _controls.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// A report element with a name, a text, a tag and child controls.
	/// </summary>
	public class XRControl : Component
	{
		private readonly XRControlCollection _controls = new XRControlCollection();

		public string Name { get; set; }

		public virtual string Text { get; set; }

		public object Tag { get; set; }

		public XRControlCollection Controls {
			get { return _controls; }
		}

		/// <summary>
		/// The first control of this tree (this control included) with the given name, or null.
		/// </summary>
		public XRControl FindControl(string name, bool ignoreCase) {
			StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			if (string.Equals(Name, name, comparison)) {
				return this;
			}
			foreach (XRControl child in Controls) {
				XRControl found = child.FindControl(name, ignoreCase);
				if (found != null) {
					return found;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// A report: its controls and the XML schema of its data source.
	/// </summary>
	public class XtraReport : XRControl
	{
		public string DataSourceSchema { get; set; }

		public object DataSource { get; set; }

		/// <summary>
		/// Saves the report's layout, as C# code, to the stream.
		/// </summary>
		protected virtual void SaveLayoutInternal(Stream stream) {
			var components = new DesignItemList(this);
			CollectAssociatedComponents(components);
			components.Add(this);
			new XRCodeDOMGenerator(this, components, new Microsoft.CSharp.CSharpCodeProvider(), false).GenerateCode(stream);
		}

		/// <summary>
		/// Adds every control below the report to the list, parents before children.
		/// </summary>
		protected void CollectAssociatedComponents(DesignItemList list) {
			CollectControls(this, list);
		}

		private static void CollectControls(XRControl control, IList list) {
			foreach (XRControl child in control.Controls) {
				list.Add(child);
				CollectControls(child, list);
			}
		}
	}

	/// <summary>
	/// Reads the strings of a report's serialized resources (a base64 .resources image).
	/// </summary>
	public class XRResourceManager
	{
		private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

		public XRResourceManager(string resourceString) {
			if (string.IsNullOrEmpty(resourceString)) {
				return;
			}
			byte[] data = Convert.FromBase64String(resourceString);
			using (var reader = new ResourceReader(new MemoryStream(data))) {
				IDictionaryEnumerator enumerator = reader.GetEnumerator();
				while (enumerator.MoveNext()) {
					var value = enumerator.Value as string;
					if (value != null) {
						_strings[(string)enumerator.Key] = value;
					}
				}
			}
		}

		public string GetString(string name) {
			string value;
			return _strings.TryGetValue(name, out value) ? value : null;
		}
	}
}

namespace DevExpress.XtraReports.Native
{
	using System.Collections;
	using DevExpress.XtraReports.UI;

	/// <summary>
	/// The components of a report that its layout saves.
	/// </summary>
	public class DesignItemList : ArrayList
	{
		public DesignItemList(XtraReport report) {
			Report = report;
		}

		public XtraReport Report { get; private set; }
	}
}

namespace DevExpress.XtraReports.Parameters
{
	/// <summary>
	/// A report parameter.
	/// </summary>
	public class Parameter
	{
		public string Name { get; set; }

		public object Value { get; set; }
	}
}

namespace DevExpress.XtraReports.Localization
{
	using System.ComponentModel;

	/// <summary>
	/// Names of the report engine's localized strings.
	/// </summary>
	public enum ReportStringId
	{
		CatBehavior,
		CatData,
		CatLayout
	}

	/// <summary>
	/// Puts a property in the property grid category named by a report string.
	/// </summary>
	public class SRCategoryAttribute : CategoryAttribute
	{
		public SRCategoryAttribute(ReportStringId id) : base(id.ToString().Substring(3)) {
		}
	}
}

namespace DevExpress.Data
{
	/// <summary>
	/// Marks the assembly whose resources hold display names.
	/// </summary>
	public class ResFinder
	{
	}
}

namespace DevExpress.Utils
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// A display name read from resources, with a default when the resource is missing.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event | AttributeTargets.Class | AttributeTargets.Method)]
	public class DXDisplayNameAttribute : DisplayNameAttribute
	{
		public DXDisplayNameAttribute(Type resourceFinder, string resourcePrefix, string resourceName, string defaultDisplayName)
			: base(defaultDisplayName) {
			ResourceFinder = resourceFinder;
			ResourceName = resourcePrefix + "." + resourceName;
		}

		public Type ResourceFinder { get; private set; }

		public string ResourceName { get; private set; }
	}
}
