/*
 * Describes one toolbar entry as a name, an icon, a command and a login flag, all supplied once
 * through the constructor. The private setters mean callers can read these values but cannot
 * change them after construction. Each setter still skips equal values and raises
 * OnPropertyChanged for the matching name.
 */
using MireRa.CommonUtils;
using System;
using System.Windows.Input;

namespace MireRa.Model.Tools
{
    /// <summary>
    ///     通用工具模型
    /// </summary>
    public sealed class CommonToolModel : ObservableObject
    {
        /// <summary>
        ///     工具名称
        /// </summary>
        public string Name
        {
            get { return name; }
            // Private, so the name is fixed by the constructor; the equality check only matters
            // for that first assignment.
            private set
            {
                if (string.Equals(name, value)) return;
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        private string name;

        /// <summary>
        ///     工具图标
        /// </summary>
        public string Icon
        {
            get { return icon; }
            private set
            {
                if (string.Equals(icon, value)) return;
                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }
        private string icon;

        /// <summary>
        ///     工具是否需要登录
        /// </summary>
        public bool NeedLogin
        {
            get { return needLogin; }
            private set
            {
                if (needLogin == value) return;
                needLogin = value;
                OnPropertyChanged(nameof(NeedLogin));
            }
        }
        private bool needLogin;

        /// <summary>
        ///     工具所要执行的命令
        /// </summary>
        public ICommand Command
        {
            get { return command; }
            private set
            {
                // Commands are compared with object.Equals, so a different command instance
                // replaces the stored one and raises a notification even if it does the same work.
                if (Equals(command, value)) return;
                command = value;
                OnPropertyChanged(nameof(Command));
            }
        }
        private ICommand command;

        /// <summary>
        ///     从需要的信息新建一个对象
        /// </summary>
        /// <param name="name">工具名称</param>
        /// <param name="icon">工具图标</param>
        /// <param name="command">工具所要执行的命令</param>
        /// <param name="needLogin">标示是登录授课还是远程助教授课</param>
        public CommonToolModel(string name, string icon, ICommand command, bool needLogin = false)
        {
            // The values go through the setters rather than the fields, so each assignment raises
            // a change notification during construction, while nothing is subscribed yet.
            Name = name;
            Icon = icon;
            Command = command;
            NeedLogin = needLogin;
        }
    }
}
