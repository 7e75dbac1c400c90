/*
 * XML-serializable server entry whose name and address are stored as attributes; ToString returns
 * Name for display in lists.
 */
using System;
using System.Xml.Serialization;

namespace Norlelia.Tools.Common
{
	/// <summary>
	/// Сервер.
	/// </summary>
	[Serializable, XmlRoot("Server")]
	public class Server
	{
		#region Properties: Public
		
		[XmlAttribute("Name")]
		public string Name { get; set; }
		
		[XmlAttribute("Address")]
		public string Address { get; set; }
		
		#endregion
		
		#region Methods: Public
		
		public override string ToString() {
			return Name;
		}
		
		#endregion
	}
}
