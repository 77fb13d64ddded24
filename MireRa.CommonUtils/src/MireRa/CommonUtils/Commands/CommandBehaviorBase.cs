/*
 * Holds the element only through a WeakReference, so the behavior does not keep it alive. Setting
 * Command moves the CanExecuteChanged subscription from the old command to the new one and
 * refreshes IsEnabled. Setting CommandParameter refreshes it as well, since CanExecute is asked
 * with that parameter.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace MireRa.CommonUtils.Commands
{
    /// <summary>
    /// Ties a command to a UI element: keeps the element enabled as the command allows and
    /// executes the command (with CommandParameter) when a derived behavior calls ExecuteCommand.
    /// </summary>
    public class CommandBehaviorBase<T> where T : UIElement
    {
        private readonly WeakReference targetObject;
        private ICommand command;
        private object commandParameter;

        public CommandBehaviorBase(T targetObject)
        {
            this.targetObject = new WeakReference(targetObject);
        }

        public ICommand Command
        {
            get { return command; }
            set
            {
                // Unsubscribing from the old command first keeps it from calling back into this
                // behavior after it is replaced.
                if (command != null) command.CanExecuteChanged -= CommandCanExecuteChanged;
                command = value;
                if (command != null)
                {
                    command.CanExecuteChanged += CommandCanExecuteChanged;
                    UpdateEnabledState();
                }
            }
        }

        public object CommandParameter
        {
            get { return commandParameter; }
            set
            {
                commandParameter = value;
                UpdateEnabledState();
            }
        }

        protected T TargetObject
        {
            // Null once the element has been garbage collected.
            get { return targetObject.Target as T; }
        }

        protected virtual void UpdateEnabledState()
        {
            if (TargetObject == null)
            {
                Command = null;
                CommandParameter = null;
            }
            else if (Command != null)
            {
                // CanExecute is asked with the current parameter each time, so the enabled state
                // follows both the command and its parameter.
                TargetObject.IsEnabled = Command.CanExecute(CommandParameter);
            }
        }

        protected virtual void ExecuteCommand()
        {
            if (Command != null)
            {
                Command.Execute(CommandParameter);
            }
        }

        private void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            UpdateEnabledState();
        }
    }
}
