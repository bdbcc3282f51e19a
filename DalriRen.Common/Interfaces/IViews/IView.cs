using DalriRen.Common.Interfaces.IViewModels;
using System;

namespace DalriRen.Common.Interfaces.IViews
{
    public interface IView
    {
        event EventHandler OnLoaded;
        IViewModel Context { get; set; }
    }
}
