using DalriRen.Common.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DalriRen.Data.Local
{
	/// <summary>
	/// This is the whole persisted state, written as one XML file. Renaming a public property
	/// changes its element name, and values already saved under the old name load as defaults.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(SmartServer))]
	public class Settings
	{
		public string Token { get; set; }
		public UserInfo UserInfo { get; set; }
		/// <summary>
		/// This holds the Base64 AES-GCM output produced by Doctor.Encrypt, never the plain
		/// password.
		/// </summary>
		public string Password { get; set; }
		public List<ServerGroup> ServerGroups { get; set; }
		public List<string> AvailableProtocols { get; set; }
		public List<string> EnabledProtocols { get; set; }
		public Product Product { get; set; }
		public WireguardData WireguardData { get; set; }
		public string SelectedProtocol { get; set; }
		public string dbVersion { get; set; }
		public string SelectedSmartOption { get; set; }
		public string SelectedTheme { get; set; }
		public string SelectedLanguage { get; set; }
		public List<Server> Favorites { get; set; }
		public Server LasConnectedServer { get; set; }
		public Server SmartConnectServer { get; set; }
		public bool SplitTunnelingStatus { get; set; }
		public bool SetAutoLocationMainEnable { get; set; }
		public bool SetAutoDisconnectLocationMainEnable { get; set; }
		public bool SetAutoNetworkMainEnable { get; set; }
		public List<TunnelingApp> SplitTunnellingApps { get; set; }
		public bool HasSeenSplitTunneling { get; set; }
		public bool ConnectOnLaunch { get; set; }
		public bool EnableAdBlock { get; set; }
		public bool RedialOnDrop { get; set; }
		public bool IsIKSEnabled { get; set; }
		public bool IsMSENableorNot { get; set; }
		public bool IsConnectFallbackEnabled { get; set; }
		public bool IsMinimizeLaunchEnabled { get; set; }
		public UpgradeData UpgradeData { get; set; }
		public List<SetTrustedLocation> TrustedLocations { get; set; }

		/// <summary>
		/// Serialising to a string first means a serialisation error leaves the existing file
		/// untouched. All errors, including write failures, are silently dropped.
		/// </summary>
		public void Save(string filename)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Settings));
				using (StringWriter writer = new StringWriter())
				{
					serializer.Serialize(writer, this);
					File.WriteAllText(filename, writer.ToString());
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A missing, unreadable or malformed file yields a fresh default Settings, which the next
		/// save writes over the old file.
		/// </summary>
		public Settings Read(string filename)
		{
			try
			{
				using (StreamReader reader = new StreamReader(filename))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(Settings));
					return serializer.Deserialize(reader) as Settings;
				}
			}
			catch (Exception)
			{
			}

			return new Settings();
		}
	}
}
