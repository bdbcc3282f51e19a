using DalriRen.Common.Models;
using System.Collections.Generic;

namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IServersListViewModel : IViewModel
    {
        ICollection<Server> ServerList { get; set; }
        void RefreshList(string sortType);
    }
}
