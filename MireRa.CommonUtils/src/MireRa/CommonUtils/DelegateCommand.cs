using System;
using System.Windows.Input;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// 标准的Command类实现
    /// </summary>
    /// <remarks>RelayCommand的变体</remarks>
    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// 执行的函数
        /// </summary>
        private readonly Action ExecuteAction = null;

        /// <summary>
        /// 判断是否可以执行函数
        /// </summary>
        private readonly Func<bool> CanExecuteFunc = null;

        /// <summary>
        /// 构造一个指定命令执行代理的实例(CanExecute将始终返回true表示可以执行)
        /// </summary>
        /// <param name="executeAction">命令执行代理</param>
        public DelegateCommand(Action executeAction)
            : this(executeAction, null)
        {
        }

        /// <summary>
        /// 构造一个指定命令执行代理和是否可以执行代理的实例
        /// </summary>
        /// <param name="executeAction">命令执行代理</param>
        /// <param name="canExecuteFunc">判断命令是否可以执行的代理</param>
        public DelegateCommand(Action executeAction, Func<bool> canExecuteFunc)
        {
            // A null action makes Execute do nothing.
            ExecuteAction = executeAction;
            // A null predicate means the command is always enabled.
            CanExecuteFunc = canExecuteFunc;
        }

        /// <summary>
        /// 定义在目标上执行时是否可使用Command的方法
        /// </summary>
        public void CanExecute()
        {
            // Its result is discarded, so this overload has no effect.
            CanExecute(null);
        }

        /// <summary>
        /// 定义在目标上执行时是否可使用Command的方法
        /// </summary>
        /// <param name="parameter">命令参数，可以为null</param>
        /// <returns>True, 如果Command可以执行；否则,false</returns>
        public bool CanExecute(object parameter)
        {
            if (CanExecuteFunc == null)
            {
                return true;
            }

            return CanExecuteFunc();
        }

        /// <summary>
        /// CanExecute指示符的状态发生变化时发生的事件
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Tied to CommandManager.RequerySuggested, so WPF re-checks CanExecute on input and
            // focus changes; CommandManager holds handlers weakly, so subscribers must keep their
            // delegate alive themselves.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        /// <summary>
        /// 定义调用此Command时调用的方法。
        /// </summary>
        public void Execute()
        {
            Execute(null);
        }

        /// <summary>
        /// 定义调用此 Command 时调用的方法。
        /// </summary>
        /// <param name="parameter">命令参数，可以为null</param>
        public void Execute(object parameter)
        {
            // Every parameter is ignored; the action takes no arguments.
            if (ExecuteAction == null)
            {
                return;
            }
            ExecuteAction();
        }
    }
}
