/*
 * Combines several commands into one ICommand for a WPF multi-binding. Convert collects every
 * ICommand among the bound values and the first IInputElement, then returns this object as the
 * command. CanExecute asks the collected commands according to CanExecuteMode. Execute runs each
 * command in turn and raises routed ones on the captured element. Both depend on the state stored
 * by the latest Convert call.
 */
namespace MireRa.Windows.Input
{

    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using MireRa.Windows.Data;

    /// <summary>
    /// 用于转换多个命令的标记扩展。
    /// </summary>
    public sealed class MulticastCommandConverterExtension : MultiValueConverterExtension, ICommand
    {

        /// <summary>
        /// Set by Convert; the order follows the order of the bound values.
        /// </summary>
        private ICommand[] commands;
        /// <summary>
        /// Element that routed commands are raised on; null when no bound value is an
        /// IInputElement.
        /// </summary>
        private IInputElement target;

        /// <summary>
        /// 获取或设置相关命令执行条件。
        /// </summary>
        public CanExecuteMode CanExecuteMode { get; set; }

        bool ICommand.CanExecute(object parameter)
        {
            switch (CanExecuteMode)
            {
                // All: true only if every command can run, so an empty set yields true.
                case CanExecuteMode.All:
                    foreach (var command in this.commands)
                    {
                        if (!CanExecute(command, parameter))
                        {
                            return false;
                        }
                    }
                    return true;
                // Any: true as soon as one command can run; an empty set yields false.
                case CanExecuteMode.Any:
                    foreach (var command in this.commands)
                    {
                        if (CanExecute(command, parameter))
                        {
                            return true;
                        }
                    }
                    return false;
                case CanExecuteMode.First:
                    // With no commands, First returns false.
                    var first = this.commands.FirstOrDefault();
                    return first != null && CanExecute(first, parameter);
                default:
                    throw new NotSupportedException();
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// Runs every command in binding order, without a CanExecute check of its own.
        /// </summary>
        void ICommand.Execute(object parameter)
        {
            foreach (var command in commands)
            {
                if (command is RoutedCommand routedCommand)
                {
                    routedCommand.Execute(parameter, target);
                }
                else
                {
                    command.Execute(parameter);
                }
            }
        }

        /// <summary>
        /// Values that are not commands are ignored; e.g. values [cmdA, button, 5, cmdB] give
        /// commands [cmdA, cmdB] and target button.
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            commands = values.OfType<ICommand>().ToArray();
            target = values.OfType<IInputElement>().FirstOrDefault();
            return this;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // 返回参数。
            return this.commands;
        }

        private bool CanExecute(ICommand command, object parameter)
        {
            if (!(command is RoutedCommand routedCommand))
            {
                return command.CanExecute(parameter);
            }
            return routedCommand.CanExecute(parameter, target);
        }

    }

}
