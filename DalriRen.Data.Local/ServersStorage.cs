using DalriRen.Common.Interfaces;
using DalriRen.Common.Models;
using System.Collections.Generic;

namespace DalriRen.Data.Local
{
	public class ServersStorage : StorageBase, Common.Interfaces.ILocalData.ILocalServers
	{
		public List<ServerGroup> GetServerCollection()
		{
			return Settings.ServerGroups;
		}

		public void SetServerCollection(List<ServerGroup> serversCollection)
		{
			Settings.ServerGroups = serversCollection;
			SaveSettings();
		}
	}
}
