/*
 * Holds bindable state for an update-check screen: three Visibility flags, a status message, close
 * and update commands, and a fixed version string. Each setter returns early when the value is
 * unchanged and otherwise raises PropertyChanged with the property's name. onCloseCom cancels
 * Token if one is set and not already cancelled, then closes Window through IWindowBase.
 */
using MireRa.CommonUtils;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace MireRa.Modules.Setting
{
    public class CheckUpdateViewModel : ViewModelBase
    {
        public CheckUpdateViewModel()
        {
        }


        /// <summary>
        /// The update-related buttons start hidden until a setter makes them visible.
        /// </summary>
        private Visibility _btnNoUpdate = Visibility.Collapsed;

        public Visibility BtnNoUpdate
        {
            get { return _btnNoUpdate; }

            set
            {
                if (_btnNoUpdate == value)
                {
                    return;
                }

                _btnNoUpdate = value;

                this.RaisePropertyChanged("BtnNoUpdate");
            }
        }

        /// <summary>
        /// Without an initializer this is default(Visibility), which is Visible, so the checking
        /// indicator starts shown.
        /// </summary>
        private Visibility _CheckState;

        public Visibility CheckState
        {
            get { return _CheckState; }

            set
            {
                if (_CheckState == value)
                {
                    return;
                }

                _CheckState = value;

                this.RaisePropertyChanged("CheckState");
            }
        }

        private Visibility _btnUpdate = Visibility.Collapsed;

        public Visibility BtnUpdate
        {
            get { return _btnUpdate; }

            set
            {
                if (_btnUpdate == value)
                {
                    return;
                }

                _btnUpdate = value;

                this.RaisePropertyChanged("BtnUpdate");
            }
        }

        /// <summary>
        /// Static and read-only with no setter, so Version always returns "v1.9.0" and never raises
        /// a change.
        /// </summary>
        private static readonly string _version = "v1.9.0";

        public string Version
        {
            get { return _version; }
        }

        #region 窗口通知属性

        private string _UpdateMsg = "正在检查更新...";

        //提示信息
        public string UpdateMsg
        {
            get { return _UpdateMsg; }

            set
            {
                // The ordinal comparison is case-sensitive, so changing "a" to "A" counts as a
                // change and raises the notification.
                if (System.String.Equals(_UpdateMsg, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _UpdateMsg = value;

                this.RaisePropertyChanged("UpdateMsg");

                // The same property is announced a second time through the expression-based
                // helper.
                MireRa.CommonUtils.NotifyBaseExtensions.RaisePropertyChanged(this, r => r.UpdateMsg);
            }
        }

        #endregion

        #region 命令 closeCom updateCom
        /// <summary>
        /// 关闭窗口命令
        /// </summary>
        private ICommand closeCom;

        public ICommand CloseCom
        {
            get { return closeCom; }

            set
            {
                // Object.Equals copes with null, so setting null when the field is already null
                // returns without notifying.
                if (System.Object.Equals(closeCom, value))
                {
                    return;
                }

                closeCom = value;

                this.RaisePropertyChanged("CloseCom");
            }
        }
        /// <summary>
        /// 更新命令
        /// </summary>
        private ICommand updateCom;

        public ICommand UpdateCom
        {
            get { return updateCom; }

            set
            {
                if (System.Object.Equals(updateCom, value))
                {
                    return;
                }

                updateCom = value;

                this.RaisePropertyChanged("UpdateCom");
            }
        }
        private void onUpdateCom()
        {
        }
        #endregion
        private CancellationTokenSource Token;
        #region 关闭命令
        public void onCloseCom()
        {
            // The check skips a token that is unset or already cancelled, so calling close twice
            // does not cancel twice.
            if (Token != null && !Token.IsCancellationRequested)
            {
                Token.Cancel();
            }
            ((IWindowBase)this.Window).Close();
        }
        #endregion
    }
}
