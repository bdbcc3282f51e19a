using System.Collections.Generic;
using System.Windows.Input;

namespace DalriRen.Common.Interfaces.IViewModels
{
    public interface IDialogViewModel : IViewModel
    {
        string Header { get; set; }
        string Body { get; set; }
        KeyValuePair<string, ICommand>? Button1 { get; set; }
        KeyValuePair<string, ICommand>? Button2 { get; set; }
        bool Show(bool selfClose);
    }
}
