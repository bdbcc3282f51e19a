using DalriRen.Common.Interfaces.IDispatcher;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace DalriRen
{
    /// <summary>
    /// The UI thread of the app; an action already on it runs at once.
    /// </summary>
    public class WpfDispatcher : IDispatcher
    {
        public Task InvokeAsync(Action action)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
                return Task.CompletedTask;
            }
            return dispatcher.InvokeAsync(action).Task;
        }
    }
}
