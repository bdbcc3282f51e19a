/*
 * Adapts a WPF Dispatcher to ISynchronizeInvoke, so components expecting that interface run
 * delegates on the dispatcher's thread, synchronously or asynchronously.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using System.ComponentModel;

namespace DalriRen.ViewModel
{
    class DispatcherSynchronizingObject : ISynchronizeInvoke
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherSynchronizingObject(System.Windows.Threading.Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Always true, so callers always marshal through the dispatcher, even from its own thread.
        /// </summary>
        public bool InvokeRequired
        {
            get { return true; }
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            return new DispatcherAsyncResult(_dispatcher.BeginInvoke(method, args));
        }

        public object EndInvoke(IAsyncResult result)
        {
            // Yields null unless given this class's wrapper holding a DispatcherOperation;
            // otherwise blocks until it finishes, returning Wait's status.
            return ((result as DispatcherAsyncResult)?.AsyncState
                as System.Windows.Threading.DispatcherOperation)
                ?.Wait();
        }

        public object Invoke(Delegate method, object[] args)
        {
            // Blocks the caller until the delegate has run on the dispatcher thread.
            return _dispatcher.Invoke(method, args);
        }
    }
}
