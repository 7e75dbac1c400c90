/*
 * Keeps a list of named server addresses and stores it as XML in the user's local application data
 * folder; FromConfig loads it, giving an empty list when no file exists, and SaveConfig rewrites
 * that file.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Norlelia.Tools.MSWordReportDesigner.Common
{
	using File = System.IO.File;
	#region Îáúåêòû N11

	#region Serveur

	[Serializable]
	[XmlRoot("Server")]
	public class Server {
		[XmlAttribute("Name")]
		public string Name { get; set; }

		[XmlAttribute("Address")]
		public string Address { get; set; }

		/// <summary>
		/// Returns Name so list controls bound to servers show their names.
		/// </summary>
		public override string ToString() {
			return this.Name;
		}
	}

	#endregion

	[Serializable]
	[XmlRoot("Servers")]
	public class ServerList : BindingList<Server> {
		private static string _userSettingsFileName =
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
			"\\QualeTorMSWordReportServers.config";

		public static ServerList FromConfig() {
			if (!File.Exists(_userSettingsFileName)) {
				return new ServerList();
			}
			using (Stream stream = File.OpenRead(_userSettingsFileName)) {
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(ServerList));
				return xmlSerializer.Deserialize(stream) as ServerList;
			}
		}

		public void SaveConfig() {
			// File.Create truncates any existing file, so each save rewrites the whole list.
			using (Stream stream = File.Create(_userSettingsFileName)) {
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(ServerList));
				xmlSerializer.Serialize(stream, this);
			}
		}


	}
	#endregion
}
