using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using System.Collections.Generic;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    /// <summary>
    /// A modal message over the main window with up to two buttons; a button closes the dialog
    /// and then runs its command.
    /// </summary>
    public class DialogViewModel : BaseViewModel, IDialogViewModel
    {
        private string header;
        private string body;
        private KeyValuePair<string, ICommand>? button1;
        private KeyValuePair<string, ICommand>? button2;

        public DialogViewModel(IDialogView view, IMainViewModel mainViewModel) : base(view)
        {
            Main = mainViewModel;
        }

        private IMainViewModel Main { get; }

        public string Header
        {
            get { return header; }
            set { header = value; OnPropertyChanged(); }
        }

        public string Body
        {
            get { return body; }
            set { body = value; OnPropertyChanged(); }
        }

        public KeyValuePair<string, ICommand>? Button1
        {
            get { return button1; }
            set { button1 = value; OnPropertyChanged(); }
        }

        public KeyValuePair<string, ICommand>? Button2
        {
            get { return button2; }
            set { button2 = value; OnPropertyChanged(); }
        }

        public ICommand Press
        {
            get
            {
                return new RelayCommand<ICommand>(command =>
                {
                    Close();
                    if (command?.CanExecute(null) == true)
                        command.Execute(null);
                });
            }
        }

        /// <summary>
        /// Blocks until the dialog closes; true when it closed with a positive result.
        /// </summary>
        public bool Show(bool selfClose)
        {
            var view = View as IDialogView;
            view.SetOwner((Main as BaseViewModel)?.View);
            return view.ShowDialog(selfClose) == true;
        }

        public void Close()
        {
            (View as IDialogView).Close(true);
        }
    }
}
