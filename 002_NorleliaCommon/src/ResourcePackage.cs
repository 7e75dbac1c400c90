namespace Norlelia.Common
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	#region Class: ResourcePackage

	/// <summary>
	/// The resources of one culture: a root group with nested groups and resources.
	/// </summary>
	[XmlRoot("Resources")]
	public class ResourcePackage : IXmlSerializable
	{

		#region Constants: Private

		private const string CultureAttribute = "Culture";

		#endregion

		#region Constructors: Public

		public ResourcePackage() : this(CultureInfo.InvariantCulture) {
		}

		public ResourcePackage(string cultureName) : this(new CultureInfo(cultureName ?? string.Empty)) {
		}

		public ResourcePackage(CultureInfo culture) {
			Culture = culture;
			RootGroup = new ResourceGroup { Package = this };
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Culture of the resources.
		/// </summary>
		public CultureInfo Culture { get; private set; }

		/// <summary>
		/// The root group.
		/// </summary>
		public ResourceGroup RootGroup { get; private set; }

		/// <summary>
		/// Full names of the resources that the package holds.
		/// </summary>
		public ISet<string> ResourceItemNames { get; } = new HashSet<string>();

		#endregion

		#region Methods: Public

		public XmlSchema GetSchema() {
			return null;
		}

		public void ReadXml(XmlReader reader) {
			string cultureName = reader.GetAttribute(CultureAttribute);
			Culture = new CultureInfo(cultureName ?? string.Empty);
			ResourceItemNames.Clear();
			RootGroup = new ResourceGroup { Package = this };
			RootGroup.ReadXml(reader);
		}

		public void WriteXml(XmlWriter writer) {
			writer.WriteAttributeString(CultureAttribute, Culture.Name);
			RootGroup.WriteXml(writer);
		}

		#endregion

	}

	#endregion

}
