// Stand-in for GalaSoft.MvvmLight.Command.RelayCommand (ICommand from delegates): runs the
// action when canExecute allows it; holds the delegates strongly (keepTargetAlive is ignored).
using System;
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Command
{
    public class RelayCommand : ICommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Unlike MvvmLight, where a false keepTargetAlive holds the delegates only through weak
        /// references, this stub always keeps them alive.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute, bool keepTargetAlive)
            : this(execute, canExecute)
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute == null || canExecute();

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                execute();
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
