using System;
using System.IO;

namespace DalriRen.Data.Local
{
	public abstract class StorageBase
	{
		/// <summary>
		/// All storage classes share one file under the per-user local app-data folder.
		/// </summary>
		private static readonly string StorageFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalriRen");
		private static readonly string StorageFilePath = Path.Combine(StorageFolder, "localdata.xml");
		/// <summary>
		/// This is static, so every storage subclass shares one in-memory copy. It is loaded only
		/// by the first instance constructed.
		/// </summary>
		protected static Settings Settings { get; set; }

		public StorageBase()
		{
			if (!Directory.Exists(StorageFolder))
			{
				Directory.CreateDirectory(StorageFolder);
			}

			if (!File.Exists(StorageFilePath))
			{
				// A new install writes defaults and then reads them back, so the cache matches the
				// file.
				Settings = new Settings();
				SaveSettings();
				RefreshSettings();
			}

			if (Settings == null)
			{
				RefreshSettings();
			}
		}

		private void RefreshSettings()
		{
			Settings = new Settings().Read(StorageFilePath);
		}

		protected void SaveSettings()
		{
			Settings.Save(StorageFilePath);
		}
	}
}
