/*
 * Two ICommand types that wrap delegates so view models can expose bindable commands. The plain
 * one runs a parameterless action and checks an optional predicate; the generic one always reports
 * itself executable. Both forward CanExecuteChanged to CommandManager.RequerySuggested, so WPF
 * decides when to query CanExecute again.
 */
using System;
using System.Windows.Input;

namespace DalriRen.ViewModel
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Predicate<object> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException("execute");
            _canExecute = canExecute;
        }

        /// <summary>
        /// With no predicate the command is always executable.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// The parameter goes to the predicate only, never to the action.
        /// </summary>
        public void Execute(object parameter)
        {
            _execute();
        }
    }

    /// <summary>
    /// A command whose action takes the command parameter, cast to T (default when it is not a T).
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException("execute");
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // A null parameter or one of another type becomes default(T). For example, a
            // RelayCommand<int> given a string runs with 0.
            _execute(parameter is T value ? value : default(T));
        }
    }
}
