/*
 * Server list kept as XML in Servers.config under the user's application data folder. FromConfig
 * returns an empty list when the file does not exist, and SaveConfig writes the whole list back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Norlelia.Tools.Common
{
	using File = System.IO.File;
	/// <summary>
	/// Список серверов.
	/// </summary>
	[Serializable, XmlRoot("Servers")]
	public class ServerList: List<Server>
	{
		#region Fields: Private
		
		private static string _userSettingsFileName = Application.UserAppDataPath + @"\Servers.config";
		
		#endregion

		#region Methods: Public

		public static ServerList FromConfig()
		{
			if (!File.Exists(_userSettingsFileName)) {
				return new ServerList();
			}
			var serializer = new XmlSerializer(typeof(ServerList));
			var fileStream = File.OpenRead(_userSettingsFileName);
			try {
				// If the root does not deserialize as ServerList, "as" yields null; the stream
				// closes in finally even when deserialization throws.
				return serializer.Deserialize(fileStream) as ServerList;
			} finally {
				fileStream.Close();
			}
		}

		public void SaveConfig()
		{
			var serializer = new XmlSerializer(typeof(ServerList));
			// File.Create truncates any existing file, so earlier entries are replaced.
			var fileStream = File.Create(_userSettingsFileName);
			try {
				serializer.Serialize(fileStream, this);
			} finally {
				fileStream.Close();
			}
		}
		
		#endregion


	}
}
