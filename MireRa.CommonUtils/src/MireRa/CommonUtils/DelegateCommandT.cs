using System;
using System.Windows.Input;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// DelegateCommand whose action and predicate take the command parameter as T.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> ExecuteAction = null;

        private readonly Func<T, bool> CanExecuteFunc = null;

        public DelegateCommand(Action<T> executeAction)
            : this(executeAction, null)
        {
        }

        public DelegateCommand(Action<T> executeAction, Func<T, bool> canExecuteFunc)
        {
            ExecuteAction = executeAction;
            CanExecuteFunc = canExecuteFunc;
        }

        public bool CanExecute(object parameter)
        {
            if (CanExecuteFunc == null)
            {
                return true;
            }
            return CanExecuteFunc(Cast(parameter));
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            if (ExecuteAction == null)
            {
                return;
            }
            ExecuteAction(Cast(parameter));
        }

        /// <summary>
        /// A XAML CommandParameter such as "True" arrives as text and is converted to T; a null
        /// parameter gives default(T), so value types are safe.
        /// </summary>
        private static T Cast(object parameter)
        {
            if (parameter is T value)
            {
                return value;
            }
            if (parameter is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                return (T)Convert.ChangeType(parameter, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            return default(T);
        }
    }
}
