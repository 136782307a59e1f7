// Stand-in for DevExpress.Mvvm (DevExpress MVVM framework): the view-model side of the dialog,
// dispatcher and message box services, commands and the parent link.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public enum MessageButton { OK, OKCancel, YesNo, YesNoCancel }

    public enum MessageResult { None, OK, Cancel, Yes, No }

    public enum ServiceSearchMode { PreferLocal, LocalOnly, PreferParents }

    public interface IDialogService
    {
        /// <summary>Shows the dialog with the given buttons; returns the command that closed it.</summary>
        UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel);

        /// <summary>Shows the dialog with standard buttons; returns the button pressed.</summary>
        MessageResult ShowDialog(MessageButton dialogButtons, string title, object viewModel);
    }

    public interface IDispatcherService
    {
        void BeginInvoke(Action action);
    }

    public interface IMessageBoxService
    {
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
    }

    public interface ISupportParentViewModel
    {
        object ParentViewModel { get; set; }
    }

    /// <summary>
    /// A dialog button: its caption, the command it runs, and whether it closes the dialog.
    /// </summary>
    public class UICommand
    {
        public object Caption { get; set; }
        public ICommand Command { get; set; }
        public bool IsCancel { get; set; }
        public bool IsDefault { get; set; }
        public bool AllowCloseWindow { get; set; } = true;
        public object Tag { get; set; }
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(Convert(parameter));

        public void Execute(object parameter) => _execute(Convert(parameter));

        private static T Convert(object parameter) => parameter is T value ? value : default;
    }
}
