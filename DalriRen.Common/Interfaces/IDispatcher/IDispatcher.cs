using System;
using System.Threading.Tasks;

namespace DalriRen.Common.Interfaces.IDispatcher
{
    /// <summary>
    /// Runs an action on the UI thread.
    /// </summary>
    public interface IDispatcher
    {
        Task InvokeAsync(Action action);
    }
}
