using DalriRen.Common.Enums;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDispatcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// Base of every view model: it takes its view from DI and becomes the view's Context, and it
    /// reaches the main window (child screen, loader, dialogs) and the UI thread for its subclasses.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged, IViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected BaseViewModel(IView view)
        {
            View = view;
            if (view != null)
            {
                view.Context = this;
            }
        }

        public IView View { get; }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Main window

        public void ShowLoader()
        {
            IoC.Get<IMainViewModel>().IsLoaderVisible = true;
        }

        public void HideLoader()
        {
            IoC.Get<IMainViewModel>().IsLoaderVisible = false;
        }

        /// <summary>
        /// Shows the screen of the view model registered for T in the main window.
        /// </summary>
        public void ChangeMainChild<T>() where T : class, IViewModel
        {
            IoC.Get<IMainViewModel>().CurrentChild = IoC.Get<T>();
        }

        public bool ShowDialog(string header, string body, KeyValuePair<string, ICommand>? button1 = null, KeyValuePair<string, ICommand>? button2 = null, bool selfClose = false)
        {
            bool result = false;
            ExecuteOnUIThread(() =>
            {
                var dialog = IoC.Get<IDialogViewModel>();
                dialog.Header = header;
                dialog.Body = body;
                dialog.Button1 = button1;
                dialog.Button2 = button2;
                result = dialog.Show(selfClose);
            });

            return result;
        }

        /// <summary>
        /// Runs the action on the UI thread, or at once when no dispatcher is registered.
        /// </summary>
        public void ExecuteOnUIThread(Action action)
        {
            var dispatcher = IoC.Get<IDispatcher>();
            if (dispatcher == null)
                action();
            else
                dispatcher.InvokeAsync(action);
        }

        #endregion

        protected virtual string GetSelectedProtocolOnUI()
        {
            return IoC.Get<ILocalMiscData>().GetSelectedProtocol() ?? ProtocolUI.Auto.ToString();
        }

        public virtual void Reset()
        {
        }
    }
}
