/*
 * Drives the login window. It covers typed-in password login, QR-code scan login, anonymous entry,
 * and a list of saved accounts that prefills the form. Login checks the form and then starts a
 * background job through AsyncHelper.DoAsync. That job signs in through UserManager, loads
 * platform parameters, textbook chapters and classes, saves the user and starts several
 * fire-and-forget tasks. A completion callback then turns the outcome into UI flags and error
 * texts. In the scan flow, ShowJXBLoginCode shows a GUID-based QR code and starts a 2-second poll;
 * the first new scan result calls JXBLogin, which picks the password form through
 * ScanLoginGetPassword and then calls Login. The chapter and class fallback screens block the
 * login thread on the shared loginReset event until the screen releases it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using MireRa.Services;
using System.Windows.Media;
using MireRa.CommonUtils.QRCode;
using System.IO;
using MireRa.Model;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using MireRa.ClassManager;
using MireRa.ClassManager.Model;
using MireRa.Interface;
using MireRa.Core;
using System.Timers;
using MireRa.Framework.Events;
using System.Drawing;
using MireRa.Framework;
using MireRa.CommonUtils;
using MireRa.Modules.Minimize;
using MireRa.Modules.Authorization;
using MireRa;
using MireRa.ClassManager.Locators;
using TeachingChapter = MireRa.TaskService.ClassroomTask.TeachingChapter;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// Derives from ViewModelBase, whose string and expression RaisePropertyChanged overloads and
    /// Set helper back the properties below. Several members cast View to LoginView, so this view
    /// model expects to be bound to that view.
    /// </summary>
    public sealed class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// 刷新二维码状态定时器
        /// </summary>
        private System.Threading.Timer Timer2;
        /// <summary>
        /// Backing fields for the window's button commands. The constructor assigns each of them
        /// once.
        /// </summary>
        private ICommand _close;
        private ICommand _cancel;
        private ICommand _forgot;
        private ICommand _anonymousLogin;
        private ICommand _getAccount;

        public ICommand Close
        {
            get
            {
                return _close;
            }

            private set
            {
                // object.Equals compares the command instances, so assigning the same instance
                // again raises no notification.
                if (Equals(_close, value))
                    return;
                _close = value;
                this.RaisePropertyChanged(nameof(Close));
            }
        }

        public ICommand Cancel
        {
            get
            {
                return _cancel;
            }

            private set
            {
                if (Equals(_cancel, value))
                    return;
                _cancel = value;
                this.RaisePropertyChanged(nameof(Cancel));
            }
        }

        public ICommand Forgot
        {
            get
            {
                return _forgot;
            }

            private set
            {
                if (Equals(_forgot, value))
                    return;
                _forgot = value;
                this.RaisePropertyChanged(nameof(Forgot));
            }
        }

        public ICommand AnonymousLogin
        {
            get
            {
                return _anonymousLogin;
            }

            private set
            {
                if (Equals(_anonymousLogin, value))
                    return;
                _anonymousLogin = value;
                this.RaisePropertyChanged(nameof(AnonymousLogin));
            }
        }

        public ICommand GetAccount
        {
            get
            {
                return _getAccount;
            }

            private set
            {
                if (Equals(_getAccount, value))
                    return;
                _getAccount = value;
                this.RaisePropertyChanged(nameof(GetAccount));
            }
        }

        /// <summary>
        /// Bound to the main login button. It calls Login with all defaults, which selects the
        /// typed-in credential path.
        /// </summary>
        private DelegateCommand _loginCommand;

        public DelegateCommand LoginCommand
        {
            get
            {
                return _loginCommand;
            }

            private set
            {
                if (Equals(_loginCommand, value))
                    return;
                _loginCommand = value;
                this.RaisePropertyChanged(nameof(LoginCommand));
            }
        }

        /// <summary>
        /// Leaves the QR panel and stops polling through ReturnLogin.
        /// </summary>
        private DelegateCommand _returnLoginCommand;

        public DelegateCommand ReturnLoginCommand
        {
            get
            {
                return _returnLoginCommand;
            }

            private set
            {
                if (Equals(_returnLoginCommand, value))
                    return;
                _returnLoginCommand = value;
                this.RaisePropertyChanged(nameof(ReturnLoginCommand));
            }
        }

        /// <summary>
        /// Each run creates a new QR flag and a new poll timer.
        /// </summary>
        private DelegateCommand _showJXBLoginCodeCommand;

        public DelegateCommand ShowJXBLoginCodeCommand
        {
            get
            {
                return _showJXBLoginCodeCommand;
            }

            private set
            {
                if (Equals(_showJXBLoginCodeCommand, value))
                    return;
                _showJXBLoginCodeCommand = value;
                this.RaisePropertyChanged(nameof(ShowJXBLoginCodeCommand));
            }
        }

        /// <summary>
        /// Lets the user retry the scan login by hand with the scan result already accepted.
        /// </summary>
        private DelegateCommand _jxbLoginCommand;

        public DelegateCommand JXBLoginCommand
        {
            get
            {
                return _jxbLoginCommand;
            }

            private set
            {
                if (Equals(_jxbLoginCommand, value))
                    return;
                _jxbLoginCommand = value;
                this.RaisePropertyChanged(nameof(JXBLoginCommand));
            }
        }

        /// <summary>
        /// Opens the saved-accounts popup on the view, but only when at least one saved account is
        /// loaded.
        /// </summary>
        private DelegateCommand _selectAccountCommand;

        public DelegateCommand SelectAccountCommand
        {
            get
            {
                return _selectAccountCommand;
            }

            private set
            {
                if (Equals(_selectAccountCommand, value))
                    return;
                _selectAccountCommand = value;
                this.RaisePropertyChanged(nameof(SelectAccountCommand));
            }
        }

        /// <summary>
        /// Only raises "ChangeLogin" with true. The credentials come back later through the
        /// "VprLogin" action that the constructor registers, which ends in VprLogin(User).
        /// </summary>
        private DelegateCommand _vprLoginCommand;

        public DelegateCommand VprLoginCommand
        {
            get
            {
                return _vprLoginCommand;
            }

            private set
            {
                if (Equals(_vprLoginCommand, value))
                    return;
                _vprLoginCommand = value;
                this.RaisePropertyChanged(nameof(VprLoginCommand));
            }
        }

        /// <summary>
        /// Last scan result accepted by the poll. It starts as an empty instance, so the first
        /// comparison in the poll callback has something to compare against, and any real result
        /// differs from it. ReturnLogin and a failed scan login reset it to a new empty instance so
        /// the same account can be accepted again.
        /// </summary>
        private QRCLoginUserInfo CurrentQRCUserInfo = new QRCLoginUserInfo();
        /// <summary>
        /// Token source of the running login or anonymous-entry job. OnClose, OnCancel and
        /// CancelLoginAction call Cancel on it. The login body checks the token at its start and
        /// end, and the completion callback returns early for a cancelled result.
        /// </summary>
        private CancellationTokenSource CancelLogin;
        /// <summary>
        /// Shared with ChapterErrorView and ClassErrorView. The login thread calls WaitOne on it
        /// while one of those screens is shown, and the screen receives the event so it can release
        /// the thread. An AutoResetEvent lets one waiter through per Set, so each screen must call
        /// Set once for its own wait.
        /// </summary>
        public AutoResetEvent loginReset = new AutoResetEvent(false);

        /// <summary>
        /// Set to true by the completion callback for account or credential failures such as a
        /// wrong password, a wrong user name, a frozen or inactive account, or a non-teacher
        /// account. Network-type failures leave it alone, and this class never sets it back to
        /// false.
        /// </summary>
        public bool IsNomalLoginError = false;

        /// <summary>
        /// Filled by ScanLoginGetPassword from the platform entry chosen for the scanned account.
        /// The fields are static, so the values outlive this instance.
        /// </summary>
        public static string PlatformUrl = string.Empty;
        public static string LoginUrl = string.Empty;


        /// <summary>
        /// 加载中时的状态变化
        /// </summary>
        public event Action<bool> IsLoadingChanged;


        /// <summary>
        /// Flag of the QR code on screen: a GUID in "N" format, which is 32 hex digits. The poll
        /// queries scan results with it, and a successful scan login reports it through
        /// PostQRCLoginStatus and stores it in GlobalConstantCU.
        /// </summary>
        string _latestLoginFlag;
        private string LatestLoginFlag
        {
            get
            {
                return _latestLoginFlag;
            }

            set
            {
                if (string.Equals(_latestLoginFlag, value, StringComparison.Ordinal))
                {
                    return;
                }

                _latestLoginFlag = value;
                RaisePropertyChanged("LatestLoginFlag");
            }
        }

        /// <summary>
        /// Key under which DeleteLocalUser writes the remaining saved accounts through DatEx.
        /// </summary>
        private string LocalUserName = "loginUsers";
        /// <summary>
        /// Data file in the application's base directory that DeleteLocalUser saves the account
        /// list to.
        /// </summary>
        private string UsersPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UsersInfo.Dat");

        private bool m_isAnonymous;
        public bool IsAnonymous
        {
            get
            {
                return m_isAnonymous;
            }
            set
            {
                if (m_isAnonymous != value)
                {
                    m_isAnonymous = value;
                    RaisePropertyChanged("IsAnonymous");
                }
            }
        }

        /// <summary>
        /// One-shot gate for the scan flow. The poll callback goes on to JXBLogin only while this
        /// is 0, and raises it to 1 before doing so. ReturnLogin and a failed scan login reset it
        /// to 0.
        /// </summary>
        private int QRCLoginCount = 0;
        /// <summary>
        /// Picture bytes of the account shown in the form. SetLoginUser fills it from the first
        /// saved account, and InitializeUserManager copies it onto the signed-in User.
        /// </summary>
        private byte[] m_imageByte;

        public byte[] ImageByte
        {
            get
            {
                return m_imageByte;
            }

            set
            {
                // Arrays compare by reference here, so a new array with the same bytes still
                // counts as a change.
                if (Equals(ImageByte, value))
                    return;
                this.Set(ref m_imageByte, value, obj => obj.ImageByte);
                this.RaisePropertyChanged(nameof(ImageByte));
            }
        }

        private bool _isSavePassWord;
        public bool IsSavePassWord
        {
            get { return _isSavePassWord; }
            set
            {
                if (value == _isSavePassWord)
                    return;
                _isSavePassWord = value;
                // Both the string and the expression form of the notification are raised. Most
                // properties below follow the same pattern.
                RaisePropertyChanged("IsSavePassWord");
                this.RaisePropertyChanged(a => a.IsSavePassWord);
            }
        }

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    RaisePropertyChanged("UserName");
                    this.RaisePropertyChanged(r => r.UserName);
                }
            }
        }

        /// <summary>
        /// Password exactly as bound from the form. Login only tests it for empty, then passes it
        /// unchanged to UserManager.Login on the typed-in path, and InitializeUserManager stores it
        /// on the User for that path.
        /// </summary>
        private string _passWord;
        public string PassWord
        {
            get { return _passWord; }
            set
            {
                if (_passWord != value)
                {
                    _passWord = value;
                    RaisePropertyChanged("PassWord");
                    this.RaisePropertyChanged(r => r.PassWord);
                }
            }
        }

        private bool _isFocusedPassword = false;
        public bool IsFocusedPassword
        {
            get { return _isFocusedPassword; }
            set
            {
                if (value != _isFocusedPassword)
                {
                    _isFocusedPassword = value;
                    RaisePropertyChanged("IsFocusedPassword");
                    this.RaisePropertyChanged(r => r.IsFocusedPassword);
                }
            }
        }

        /// <summary>
        /// Starts true so the user name box has focus when the window opens.
        /// </summary>
        private bool _isFocusedUserName = true;
        public bool IsFocusedUserName
        {
            get { return _isFocusedUserName; }
            set
            {
                if (value != _isFocusedUserName)
                {
                    _isFocusedUserName = value;
                    RaisePropertyChanged("IsFocusedUserName");
                    this.RaisePropertyChanged(r => r.IsFocusedUserName);
                }

            }
        }
        private bool _isEmptyUserName = false;
        public bool IsEmptyUserName
        {
            get { return _isEmptyUserName; }
            set
            {
                if (value != _isEmptyUserName)
                {
                    _isEmptyUserName = value;
                    RaisePropertyChanged("IsEmptyUserName");
                    this.RaisePropertyChanged(r => r.IsEmptyUserName);
                }

                // This test sits outside the change check, so focus is requested again every time
                // true is assigned. IsFocusedUserName raises nothing when its value is already
                // true, which is why the extra notification is sent.
                if (IsEmptyUserName)
                {
                    IsFocusedUserName = true;
                    this.RaisePropertyChanged(r => r.IsFocusedUserName);
                }
            }
        }
        private bool _isWrongUserName = false;
        public bool IsWrongUserName
        {
            get { return _isWrongUserName; }
            set
            {
                if (value != _isWrongUserName)
                {
                    _isWrongUserName = value;
                    RaisePropertyChanged("IsWrongUserName");
                    this.RaisePropertyChanged(r => r.IsWrongUserName);
                }

                // Like IsEmptyUserName, a wrong user name puts focus back on the user name box on
                // every true assignment.
                if (_isWrongUserName)
                {
                    IsFocusedUserName = true;
                    this.RaisePropertyChanged(r => r.IsFocusedUserName);
                }
            }
        }
        private bool _isEmptyPassword = false;
        public bool IsEmptyPassword
        {
            get { return _isEmptyPassword; }
            set
            {
                if (value != _isEmptyPassword)
                {
                    _isEmptyPassword = value;
                    RaisePropertyChanged("IsEmptyPassword");
                    this.RaisePropertyChanged(r => r.IsEmptyPassword);
                }
                // An empty password moves focus to the password box, with a forced notification
                // for the same reason as for the user name.
                if (IsEmptyPassword)
                {
                    IsFocusedPassword = true;
                    this.RaisePropertyChanged(r => r.IsFocusedPassword);
                }
            }
        }
        private bool _isWrongPassword = false;
        public bool IsWrongPassword
        {
            get { return _isWrongPassword; }
            set
            {
                if (value != _isWrongPassword)
                {
                    _isWrongPassword = value;
                    RaisePropertyChanged("IsWrongPassword");
                    this.RaisePropertyChanged(r => r.IsWrongPassword);
                }

                // A wrong password moves focus to the password box, again forcing the focus
                // notification.
                if (_isWrongPassword)
                {
                    IsFocusedPassword = true;
                    this.RaisePropertyChanged(r => r.IsFocusedPassword);
                }
            }
        }

        /// <summary>
        /// True while a login job runs, and also while the platform chooser is shown. Login returns
        /// at once when this is true, unless IsMultiPlate is also true.
        /// </summary>
        private bool _isOnlogin;
        public bool IsOnlogin
        {
            get { return _isOnlogin; }
            set
            {
                if (value != _isOnlogin)
                {
                    _isOnlogin = value;
                    RaisePropertyChanged("IsOnlogin");
                    this.RaisePropertyChanged(r => r.IsOnlogin);
                }
            }
        }
        private bool _isShowLoading = false;
        public bool IsShowLoading
        {
            get { return _isShowLoading; }
            set
            {
                if (value != _isShowLoading)
                {
                    _isShowLoading = value;
                    RaisePropertyChanged("IsShowLoading");
                    this.RaisePropertyChanged(r => r.IsShowLoading);
                    

                    // Subscribers to IsLoadingChanged are called only when the value actually
                    // changes, and they receive the new value.
                    if (IsLoadingChanged != null)
                    {
                        IsLoadingChanged(value);
                    }
                }
            }
        }

        /// <summary>
        /// True while the QR panel is shown. ShowJXBLoginCode turns it on; JXBLogin and ReturnLogin
        /// turn it off.
        /// </summary>
        private bool _isJXBOnlogin;
        public bool IsJXBOnlogin
        {
            get { return _isJXBOnlogin; }
            set
            {
                if (value != _isJXBOnlogin) { _isJXBOnlogin = value; RaisePropertyChanged("IsJXBOnlogin"); this.RaisePropertyChanged(r => r.IsJXBOnlogin); }
            }
        }

        /// <summary>
        /// False after a failed scan login, so the QR panel can show JXBOnloginError. JXBLogin and
        /// ReturnLogin set it back to true.
        /// </summary>
        private bool _isJXBOnloginStates = true;
        public bool IsJXBOnloginStates
        {
            get { return _isJXBOnloginStates; }
            set
            {
                if (value != _isJXBOnloginStates) { _isJXBOnloginStates = value; RaisePropertyChanged("IsJXBOnloginStates"); this.RaisePropertyChanged(r => r.IsJXBOnloginStates); }
            }
        }

        /// <summary>
        /// Error text for the QR panel, chosen in the completion callback only for scan logins.
        /// </summary>
        private string _JXBOnloginError = "";
        public string JXBOnloginError
        {
            get { return _JXBOnloginError; }
            set
            {
                if (value != _JXBOnloginError) { _JXBOnloginError = value; RaisePropertyChanged("JXBOnloginError"); this.RaisePropertyChanged(r => r.JXBOnloginError); }
            }
        }

        private bool _isOnline = true;
        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                if (value != _isOnline) { _isOnline = value; RaisePropertyChanged("IsOnline"); this.RaisePropertyChanged(r => r.IsOnline); }
            }
        }

        /// <summary>
        /// QR bitmap set by UpdateQrInfo. It keeps the previous image if generation fails.
        /// </summary>
        private ImageSource _qrcImage;
        public ImageSource QRCImage
        {
            get { return _qrcImage; }
            set
            {
                if (value != _qrcImage) { _qrcImage = value; RaisePropertyChanged("QRCImage"); this.RaisePropertyChanged(r => r.QRCImage); }
            }
        }

        /// <summary>
        /// True while the platform chooser is shown. It also lets Login run again while IsOnlogin
        /// is true, so that choosing a platform submits again.
        /// </summary>
        private bool _isMultiPlate = false;
        public bool IsMultiPlate
        {
            get { return _isMultiPlate; }
            set
            {
                if (value != _isMultiPlate)
                {
                    _isMultiPlate = value;
                    RaisePropertyChanged("IsMultiPlate");
                    this.RaisePropertyChanged(r => r.IsMultiPlate);
                }

            }
        }

        /// <summary>
        /// Set true after a failed login and cleared at the start of the next one. This setter
        /// raises only the string notification.
        /// </summary>
        private bool _isCannntLink;

        public bool IsCannntLink
        {
            get { return _isCannntLink; }
            set
            {
                if (value != _isCannntLink)
                {
                    _isCannntLink = value;
                    RaisePropertyChanged("IsCannntLink");
                }
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<LocalUser> _userLoginInfoCollection = null;
        /// <summary>
        /// 登录用户集合对象
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<LocalUser> UserLoginInfoCollection
        {
            // The getter creates an empty collection on first read, and again after null has been
            // assigned. Count and FirstOrDefault calls on it therefore need no null check.
            get { return (_userLoginInfoCollection == null) ? _userLoginInfoCollection = new System.Collections.ObjectModel.ObservableCollection<LocalUser>() : _userLoginInfoCollection; }
            set
            {
                if (Equals(_userLoginInfoCollection, value))
                {
                    return;
                }
                _userLoginInfoCollection = value;
                RaisePropertyChanged("UserLoginInfoCollection");
            }
        }

        /// <summary>
        /// False while a login job runs, to lock the input fields. It is true again after success,
        /// failure or cancel, but stays false while the platform chooser is open.
        /// </summary>
        private bool _isLoginInput = true;
        public bool IsloginInput
        {
            get { return _isLoginInput; }
            set
            {
                if (value != _isLoginInput)
                {
                    _isLoginInput = value;
                    RaisePropertyChanged("IsloginInput");
                    this.RaisePropertyChanged(r => r.IsloginInput);
                }
            }
        }

        /// <summary>
        /// Shown after failed logins; hidden at the start of each login and when the platform
        /// chooser appears.
        /// </summary>
        private bool _isShowErrorImg;
        /// <summary>
        /// 重试等按钮是否显示
        /// </summary>
        public bool IsShowErrorImg
        {
            get { return _isShowErrorImg; }
            set
            {
                if (value != _isShowErrorImg)
                {
                    _isShowErrorImg = value;
                    RaisePropertyChanged("IsShowErrorImg");
                    this.RaisePropertyChanged(r => r.IsShowErrorImg);
                }
            }
        }

        /// <summary>
        /// Platform picked in the chooser. Login uses its LoginPlantFormCode only when UserManager
        /// is in multi-platform mode, and shows the chooser instead while this is still null.
        /// </summary>
        private PlantForm _curPlatForm;
        /// <summary>
        /// 当前登录平台
        /// </summary>
        public PlantForm CurPlatForm
        {
            get { return _curPlatForm; }
            set
            {
                if (value != _curPlatForm)
                {
                    _curPlatForm = value;
                    RaisePropertyChanged("CurPlatForm");
                    this.RaisePropertyChanged(r => r.CurPlatForm);
                }
            }
        }

        /// <summary>
        /// Mirrors AppConfig.IsOnline at the start of a login: true means an offline login was
        /// attempted. Both outcomes clear it again.
        /// </summary>
        private bool _isOfflineLogin = false;
        public bool IsOfflineLogin
        {
            get { return _isOfflineLogin; }
            set
            {
                if (value != _isOfflineLogin) { _isOfflineLogin = value; RaisePropertyChanged("IsOfflineLogin"); this.RaisePropertyChanged(r => r.IsOfflineLogin); }
            }
        }
        /// <summary>
        /// General error text under the form. Login clears it at the start, and the completion
        /// callback fills it from the error type, code or message.
        /// </summary>
        private string _messageError1;
        public string MessageError1
        {
            get { return _messageError1; }
            set
            {
                if (_messageError1 != value) { _messageError1 = value; RaisePropertyChanged("MessageError1"); this.RaisePropertyChanged(r => r.MessageError1); }
            }
        }

        private bool _isLoginFail;
        public bool IsLoginFail
        {
            get { return _isLoginFail; }
            set
            {
                if (value != _isLoginFail) { _isLoginFail = value; RaisePropertyChanged("IsLoginFail"); this.RaisePropertyChanged(r => r.IsLoginFail); }
            }
        }


        private bool _isAutoLogin;
        public bool IsAutoLogin
        {
            get { return _isAutoLogin; }
            set
            {
                if (_isAutoLogin == value)
                {
                    return;
                }
                _isAutoLogin = value;
                RaisePropertyChanged("IsAutoLogin");
                // Turning auto login on also turns on saving the password. Turning it off leaves
                // IsSavePassWord as it is.
                if (value)
                {
                    IsSavePassWord = true;
                }
                this.RaisePropertyChanged(r => r.IsAutoLogin);
            }
        }
        private System.Collections.ObjectModel.ObservableCollection<MireRa.Model.PlantForm> _platFormList;
        /// <summary>
        /// 多平台列表集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MireRa.Model.PlantForm> PlatFormList
        {
            get { return _platFormList ?? (_platFormList = new System.Collections.ObjectModel.ObservableCollection<PlantForm>()); }
            set
            {
                if (value != _platFormList)
                {
                    _platFormList = value;
                    RaisePropertyChanged("PlatFormList");
                    this.RaisePropertyChanged(r => r.PlatFormList);
                    // Assigning a new list resets FirstOne to 0, so the first platform is
                    // preselected.
                    FirstOne = 0;
                }
            }
        }

        private int _firstOne;
        public int FirstOne
        {
            get { return _firstOne; }
            set { if (_firstOne == value) return; _firstOne = value; RaisePropertyChanged("FirstOne"); this.RaisePropertyChanged(r => r.FirstOne); }
        }

        /// <summary>
        /// Commands are created first. Then GetLocalUsers fills the saved-account list, and
        /// SetLoginUser reads its first entry, so these two calls must stay in this order.
        /// </summary>
        public LoginViewModel()
        {
            this.Close =
                new DelegateCommand(this.OnClose);
            this.Cancel =
                new DelegateCommand(this.OnCancel);
            this.Forgot =
                new DelegateCommand(this.OnForgot);
            this.AnonymousLogin = new DelegateCommand(() => { this.OnAnonymousLogin(); });
            this.GetAccount = new DelegateCommand(() => { this.OnGetAccount(); });
            this.LoginCommand = new DelegateCommand(() => { this.Login(); });
            ShowJXBLoginCodeCommand = new DelegateCommand(() => { this.ShowJXBLoginCode(); });
            JXBLoginCommand = new DelegateCommand(() => { this.JXBLogin(); });
            ReturnLoginCommand = new DelegateCommand(() => { this.ReturnLogin(); });
            // Opens the popup on the LoginView directly rather than through a bound property.
            SelectAccountCommand = new DelegateCommand(() => { if (UserLoginInfoCollection.Count > 0) { ((LoginView)this.View).popAccount.IsOpen = true; } });
            VprLoginCommand = new DelegateCommand(() => { AppContext.EventFacade.Action("ChangeLogin", true); });
            GetLocalUsers();
            SetLoginUser();
            // The payload is cast through dynamic, so overload resolution happens at run time, and
            // the payload has to be a User for VprLogin(User) to bind.
            AppContext.EventFacade.AddAction("VprLogin", (p) => { this.VprLogin((dynamic)p); });

        }

        /// <summary>
        /// 刷新二维码状态定时器
        /// </summary>
        private void StartIsOnlineCheck()
        {
            try
            {
                // The callback first runs immediately (due time 0) and then every 2000 ms on a
                // thread-pool thread. The lookup runs there, and only the comparison and the login
                // are sent to the UI thread.
                this.Timer2 = new System.Threading.Timer(o =>
                {
                    QRCLoginUserInfo QRCUserInfo = null;
                    try
                    {
                    // Asks UserManager for the scan result stored under the flag on screen. A
                    // failure is logged and treated like no result, so polling continues.
                    QRCUserInfo = UserManager.Instance.GetQRCLoginInfo(LatestLoginFlag);
                }
                catch(Exception ex)
                {
                    Logger.Log.Error(ex);
                }
                   
                    if (QRCUserInfo != null)
                    {
                        // BeginInvoke only queues the work, so several ticks can queue comparisons
                        // before the timer is disposed. QRCLoginCount keeps them from starting
                        // more than one login.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                // A result equal to the last accepted one in user name, password
                                // and platform code is ignored, so a single scan is acted on only
                                // once.
                                if (QRCUserInfo.UserName == CurrentQRCUserInfo.UserName && QRCUserInfo.Password == CurrentQRCUserInfo.Password && QRCUserInfo.LoginPlatformCode == CurrentQRCUserInfo.LoginPlatformCode)
                                {
                                    return;
                                }
                                else
                                {
                                CurrentQRCUserInfo = QRCUserInfo;
                                
                                // The differing result is stored either way, but only the first
                                // one after the gate was reset goes on to a login.
                                if (QRCLoginCount != 0) return;
                                QRCLoginCount++;
                                // UserManager receives the scan result before the login starts.
                                UserManager.Instance.QRCodeUserInfo = CurrentQRCUserInfo;
                                    // Polling stops before JXBLogin so no later tick can compete
                                    // with this login.
                                    Timer2.Dispose();
                                    JXBLogin();
                                }
                            
                            }
                            catch (Exception e)
                            {
                                Logger.Log.Error(e);

                            }

                        }));
                    }

                }, null, 0, 2000);
            }
            catch (Exception e)
            {
                Logger.Log.Error(e);
            }
        }

        /// <summary>
        /// 推送扫码登录成功状态
        /// </summary>
        /// <param name="loginFlag"></param>
        public void PostQRCLoginStatus(string loginFlag)
        {
            // Sends {"guid": flag, "loginStatus": "1"} as UTF-8 JSON with a 10000 ms timeout. Only
            // a result of "000000" is logged; any other result is left without action.
            JObject j = new JObject(new JProperty("guid", loginFlag), new JProperty("loginStatus", "1"));
            var result = HttpHelperEx.HttpPost(AppConfig.PostQRLoginStatus, j.ToString(), 10000, "application/json;charset=utf-8");
            if (result.JObject.GetValue("result").ToString() == "000000")
            {
                Logger.Log.Info(string.Format("上报扫码登录成功状态信息！,guid:{0}", loginFlag));
            }
        }

        /// <summary>
        /// 显示二维码
        /// </summary>
        private void ShowJXBLoginCode()
        {
            // A new 32-digit hex flag is made for every code, so the poll only matches scans of
            // the code now on screen.
            string loginFlag = Guid.NewGuid().ToString("N");
            this.LatestLoginFlag = loginFlag;
            // The QR payload is the flag with an "I_" prefix, and UpdateQrInfo then places it
            // after the download URL.
            string str = "I_" + loginFlag;
            this.UpdateQrInfo(str);
            IsShowLoading = false;
            IsMultiPlate = false;
            IsJXBOnlogin = true;
            // Each call starts a new 2000 ms poll bound to the new LatestLoginFlag.
            StartIsOnlineCheck();
        }
        private void UpdateQrInfo(string str)
        {
            try
            {
                // The payload is the configured download URL, then "?0?", then the prefixed flag,
                // for example <url>?0?I_ followed by 32 hex digits.
                str = AppConfig.QrCodeDownloadMobUrl + "?0?" + str;
                // Rendered at 260 by 260 with black modules on a transparent background, using
                // UTF-8 text. Any exception is swallowed, so QRCImage keeps its previous value.
                this.QRCImage = QRCodeHelper.GenerateQRCodeEx(str, 260, 260, 0, System.Drawing.Color.Black, System.Drawing.Color.Transparent, "UTF-8");
            }
            catch { }
        }
        /// <summary>
        /// Returns from the QR panel to the form. It resets the scan gate and the last accepted
        /// result so the next QR session starts fresh, and stops polling when a timer exists.
        /// </summary>
        private void ReturnLogin()
        {
            IsOnlogin = false;
            IsJXBOnlogin = false;
            IsJXBOnloginStates = true;
            QRCLoginCount = 0;
            CurrentQRCUserInfo = new QRCLoginUserInfo();
            if (Timer2 != null)
            {
                Timer2.Dispose();
            }
        }
        /// <summary>
        /// Called on the UI thread, either by the poll's dispatched callback or by JXBLoginCommand.
        /// ScanLoginGetPassword makes a blocking HTTP call before Login is reached, and its
        /// exceptions pass up to the caller, which on the poll path logs them.
        /// </summary>
        private void JXBLogin()
        {

            var password = ScanLoginGetPassword();
            // isJXBLoad true makes the completion callback report scan success and show failures
            // in the QR panel instead of the form.
            this.Login(CurrentQRCUserInfo.UserName, password, CurrentQRCUserInfo.LoginPlatformCode, true);
            // These flags are set after Login has started its background job, so the loading view
            // replaces the QR panel while the job runs.
            IsShowLoading = true;
            IsJXBOnloginStates = true;
            IsMultiPlate = false;
            IsJXBOnlogin = false;
        }

        /// <summary>
        /// Asks the login endpoint which platform or platforms the scanned user belongs to. That
        /// platform's Encryption value then decides which password form from the scan result is
        /// returned. Only the data array of the reply is read.
        /// </summary>
        public string ScanLoginGetPassword()
        {
            // The request carries the scanned user name, a fixed password field, the software
            // version twice and src "2". The timeout is 30000 ms.
            JObject j = new JObject(new JProperty("userName", CurrentQRCUserInfo.UserName), new JProperty("password", "E1786865F3D7024B76DFD51F520D51DF"), new JProperty("versionCode", AppConfig.SoftwareVersion), new JProperty("version", AppConfig.SoftwareVersion), new JProperty("src", "2"));
            JsonResultAgent authJsonResult = HttpHelperEx.HttpPostAgent(AppConfig.LoginUrl, j.ToString(), 30000, "application/json;charset=utf-8");
            // Stays "normal" when no platform entry applies, and that falls to the RC4 branch
            // below.
            string Encryption = "normal";

            // An empty reply body throws ApplicationException with the agent's text.
            if (string.IsNullOrEmpty(authJsonResult.JsonString))
            {
                throw new ApplicationException(authJsonResult.ToString());
            }
            // A single-platform reply uses its first data entry for the encryption type and both
            // static URLs.
            if (authJsonResult.IsSucceed)
            {
                var data = authJsonResult.JObject.GetValue("data").ToObject<List<PlantForm>>();
                Encryption = data[0].Encryption;
                LoginViewModel.PlatformUrl = data[0].PlantFormUrl;
                LoginViewModel.LoginUrl = data[0].LoginUrl;
            }
            else if (authJsonResult.JObject.Value<string>("result") == "301000")
            {
                // Code 301000 means several platforms. The entry whose LoginPlantFormCode equals
                // the scanned platform code supplies the values; if several entries match, the
                // last one wins, and with no match Encryption stays "normal".
                IsMultiPlate = true;
                var PlatForms = authJsonResult.JObject.GetValue("data").ToObject<List<PlantForm>>();
                foreach (var item in PlatForms)
                {
                    if (item.LoginPlantFormCode.Equals(CurrentQRCUserInfo.LoginPlatformCode))
                    {
                        Encryption = item.Encryption;
                        LoginViewModel.PlatformUrl = item.PlantFormUrl;
                        LoginViewModel.LoginUrl = item.LoginUrl;
                    }
                }
            }
            string pwd;
            // The comparison is case-insensitive through ToUpper. "MD5" returns the stored
            // Password, "SHA1" or "BAOAN" return DesPassword, and any other value returns Password
            // encoded by RC4Crypto.encodenew.
            switch (Encryption.ToUpper())
            {
                case "MD5":
                    pwd = CurrentQRCUserInfo.Password;
                    break;
                case "SHA1":
                case "BAOAN":
                    pwd = CurrentQRCUserInfo.DesPassword;
                    break;
                default:
                    pwd = RC4Crypto.Instance.encodenew(CurrentQRCUserInfo.Password);
                    break;
            }
            return pwd;
        }

        protected override void Load(object sender, RoutedEventArgs e)
        {
            base.Load(sender, e);

        }

        /// <summary>
        /// Stops the QR poll when the view unloads, so ticks do not keep running for a view that is
        /// gone.
        /// </summary>
        protected override void UnLoad(object sender, RoutedEventArgs e)
        {
            base.UnLoad(sender, e);
            if (Timer2 != null)
            {
                Timer2.Dispose();
            }
        }

        private void OnClose()
        {
            // Any running job is cancelled before the launcher closes with false.
            if(this.CancelLogin!=null)  CancelLogin.Cancel();
            LauncherWindow.ForceClose(false);
        }

        private void OnCancel()
        {
            // Cancels the running job and unlocks the form at once, without waiting for the job to
            // finish.
            if (this.CancelLogin != null) CancelLogin.Cancel();
            IsOnlogin = false;
            IsShowLoading = false;
        }

        private void OnForgot()
        {
            // An empty URL is replaced with about:blank and written back to AppConfig, so later
            // calls skip this log line.
            if(String.IsNullOrEmpty(AppConfig.FindPasswordUrl))
            {
                Logger.Log.Info("AppConfig.FindPasswordUrl还未赋值,将打开空白页");
                AppConfig.FindPasswordUrl = "about:blank";
            }
            // The browser is launched on a pool thread so the UI does not wait for it. Errors are
            // logged only.
            Task.Factory.StartNew(() =>
            {
                try
                {
            		   Process.Start(AppConfig.FindPasswordUrl);
                }
                catch (Exception e)
                {
                    Logger.Log.Error(e);
                }   
            });
        }

        private void OnAnonymousLogin()
        {
            // Shows the busy state at once; the actual entry happens after a short random delay.
            IsOnlogin = true;
            IsAnonymous = true;
            IsShowLoading = true;

            Task.Factory.StartNew(() =>
            {
                // CancelLogin is replaced here, so Close or Cancel during the delay stops this
                // anonymous entry.
                CancelLogin = new CancellationTokenSource();
                // The predicate is never true, so this just waits for the timeout: a random 1024
                // to 2047 ms, since Next excludes its upper bound.
                SpinWait.SpinUntil(() => false, new Random().Next(1024, 2048));
                // Checked before queueing and again on the UI thread, because a cancel can arrive
                // between the two points.
                if (!CancelLogin.IsCancellationRequested)
                {
                    App.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!CancelLogin.IsCancellationRequested)
                        {

                            // Records anonymous mode in Application.Properties as the string
                            // "True". It then clears the flags, signs out any user, closes the
                            // launcher with true and maximizes the main window.
                            App.Current.Properties["IsAnonymous"] = "True";
                            IsOnlogin = false;
                            IsAnonymous = false;
                            IsShowLoading = false;
                            UserManager.Instance.LoginOut();
                            LauncherWindow.ForceClose(true);
                            MireRa.Modules.Minimize.MinWindow.Default.OnMaximize();
                        }

                    }), System.Windows.Threading.DispatcherPriority.Background);
                }


            });
        }
        private void OnGetAccount()
        {
            // Opens a fixed account-help page through the shell on a pool thread.
            Task.Factory.StartNew(() =>
            {
            
                    Process.Start("http://assistant.example/teacher-assistant/intro/findpw");
            });
        }

        /// <summary>
        /// 窗口唤出后，使用之前登陆成功的用户名及密码
        /// </summary>
        private void SetLoginUser()
        {
            if (UserLoginInfoCollection != null && UserLoginInfoCollection.Count > 0)
            {
                // Prefills the form from the first saved account. The password is filled only when
                // that account saved it; otherwise it is cleared.
                LocalUser u = UserLoginInfoCollection[0];
                ImageByte = u.ImageByte;
                UserName = u.UserName;
                PassWord = u.SavePassword ? u.Password : string.Empty;
                IsSavePassWord = u.SavePassword;
            }
        }

        /// <summary>
        /// 读取dat中的用户
        /// </summary>
        private void GetLocalUsers()
        {
            try
            {
                // Replaces the collection with UserManager's saved list. Accounts flagged for
                // phone or email login show that value as UserName, and when both flags are set
                // the email wins because it is applied last.
                UserLoginInfoCollection = MireRa.Services.UserManager.Instance.GetLocalUser();
                if (UserLoginInfoCollection != null)
                {
                    foreach (LocalUser userInfoObj in UserLoginInfoCollection)
                    {
                        if (userInfoObj.IsTelephoneLogin)
                        {
                            userInfoObj.UserName = userInfoObj.MobilePhone;
                        }
                        if (userInfoObj.IsEmailLogin)
                        {
                            userInfoObj.UserName = userInfoObj.Email;
                        }
                    }
                }
               
            }
            catch (Exception exception)
            {
                // Read failures are only logged, so the window still opens with whatever the
                // collection holds.
                Logger.Log.Error(exception);
            }
        }

        public void VprLogin(User user)
        {
            // The user name is non-empty here, so Login skips the form checks and takes the
            // passed-credentials path with isJXBLoad false.
            this.Login(user.UserName, user.PassWord, user.LoginPlatformCode);
        }

        /// <summary>
        /// 登录
        /// </summary>
        public void Login(string sUserName = null, string sPassWord = null, string sLoginPlatFormCode = null, bool isJXBLoad = false)
        {
            // Guards against re-entry while a login runs. The exception is the platform chooser
            // (IsMultiPlate), where this call is the user confirming a platform.
            if (IsOnlogin && IsMultiPlate == false)
                return;

            var start = DateTime.Now.Ticks;

            if (!string.IsNullOrEmpty(sUserName))
            {
                Logger.Log.Info("开始家校帮扫码登录，用户名：{0}", sUserName);
            }

            // Clears the flags and message from any previous attempt before validating.
            IsAnonymous = false;
            IsOnlogin = false;
            IsShowLoading = false;
            IsMultiPlate = false;
            IsCannntLink = false;
            IsWrongPassword = false;
            IsWrongUserName = false;
            MessageError1 = "";

            try
            {
                // The form is checked only when no user name was passed and the platform code is
                // not "TS". Scan logins, VprLogin calls and "TS" calls skip these checks.
                if (sLoginPlatFormCode != "TS" && (string.IsNullOrEmpty(sUserName)))
                {
                    // The user name is read from the view's text box, while the password is read
                    // from the bound PassWord property.
                    if (string.IsNullOrWhiteSpace(((LoginView)this.View).UserName.Text))
                    {
                        IsEmptyUserName = true;
                    
                        return;
                    }
                    else
                    {
                        IsEmptyUserName = false;
                       
                    }
                    if (string.IsNullOrEmpty(PassWord))
                    {
                        IsEmptyPassword = true;
                      
                        return;
                    }
                    else
                    {
                        IsEmptyPassword = false;
                       
                    }
                }

                // From here the form is locked and the loading view shown, until the completion
                // callback or an early return undoes it.
                IsShowLoading = true;
                IsOnlogin = true;
                IsloginInput = false;
                IsShowErrorImg = false;
                string loginPlatFormCode = string.Empty;
                // The saved account whose name matches the form's UserName. It is passed to
                // UserManager.Login only on the typed-in path.
                var localUser = UserLoginInfoCollection.FirstOrDefault(r => r.UserName == UserName);
                
                if (UserManager.Instance.IsMultiPlate)
                {
                    // With no platform chosen yet, the chooser is shown and the call ends. The
                    // next call, made with CurPlatForm set, sends its code.
                    if (CurPlatForm == null)
                    {
                        IsMultiPlate = true;
                        IsShowLoading = false;
                        IsOnlogin = false;
                        return;
                    }
                    else
                    {
                        loginPlatFormCode = CurPlatForm.LoginPlantFormCode;
                    }
                }
                else
                {
                    // When UserManager is not in multi-platform mode, no platform code is sent.
                    loginPlatFormCode = string.Empty;
                }
                if (AppConfig.IsOnline)
                {
                    IsOfflineLogin = false;
                }
                else
                {
                    IsOfflineLogin = true;
                }
                // The first delegate runs off the UI thread and the second is the completion
                // callback. The returned token source goes into CancelLogin so Close, Cancel and
                // CancelLoginAction can stop it.
                CancelLogin = AsyncHelper.DoAsync<UserManager.UserCache>((task) =>
                {
                    if (task.IsCancellationRequested)
                    {
                        task.ThrowIfCancellationRequested();
                    }

                    // The view is captured for the chapter and class fallback screens, which use
                    // its dispatcher and parent Grid.
                    LoginView loginView = View as LoginView;
                    UserManager.UserCache userCache = null;
                    //确保学生信息每次登录都重新获取
                    ViewModelLocator.GetInstance().StudentMangerViewModel.IsLoaded = false;
                    
                    // With no user name and no platform code, this is the typed-in login using the
                    // trimmed UserName, PassWord and matching saved account, with false as the
                    // last argument. With a passed user name, it uses the given password and
                    // platform code, no saved account, and true.
                    if (string.IsNullOrEmpty(sUserName) && string.IsNullOrEmpty(sLoginPlatFormCode))
                    {
                        Logger.Log.Info(string.Format("普通登录，UserManager.Instance.Login({0},{1},{2})", UserName.Trim(), loginPlatFormCode , localUser == null ? "null" : "not null"));//testlog

                        userCache = UserManager.Instance.Login(UserName.Trim(), PassWord, loginPlatFormCode, localUser, false);
                    }
                    else if (!string.IsNullOrEmpty(sUserName))
                    {
                        Logger.Log.Info(string.Format("扫码登录，UserManager.Instance.Login({0},{1},{2})", sUserName, sLoginPlatFormCode, localUser == null ? "null" : "not null"));//testlog
                        userCache = UserManager.Instance.Login(sUserName, sPassWord, sLoginPlatFormCode, null, true);
                    }

                    // Platform parameters are fetched only when a login returned a cache, the URL
                    // is configured and the app is online.
                    if (userCache != null && !String.IsNullOrEmpty( AppConfig.GetUserPlatFormParamsUrl)
                         && AppConfig.IsOnline)
                    {
                        try
                        {

                            var params_ = UserManager.Instance.GetUserPlatformParams(AppConfig.GetUserPlatFormParamsUrl,userCache.UserInfo.PlatformCode, userCache.UserInfo.LoginPlatformCode);
                            // Only UserType "6" gets its workspace URL from the teacher
                            // course-centre parameter.
                            if (params_ != null && userCache.UserInfo.UserType == "6")
                            {
                                userCache.UserInfo.WorkspaceUrl = params_.coursecenter_url_teacher;//教师工作台的url
                            }
                            // A non-empty cmsType is stored. For "local", the catalog URL comes
                            // from the parameters, and the four CMS file-transfer URLs are the
                            // cmsFtDomain plus a fixed path, such as <domain>/cms-ft/createFid.
                            // Other cmsType values leave these URLs as they were.
                            if (params_ != null && !String.IsNullOrEmpty(params_.cmsType))
                            {
                                AppConfig.GetCmsType = params_.cmsType;
                                if (AppConfig.GetCmsType == "local")
                                {
                                    AppConfig.QueryCatalogUrl = params_.queryChapters;
                                    if (!string.IsNullOrEmpty(params_.cmsFtDomain))
                                    {
                                        AppConfig.CMS_CreateFidUrl = string.Format("{0}{1}", params_.cmsFtDomain, "/cms-ft/createFid");
                                        AppConfig.CMS_FileResumeUrl = string.Format("{0}{1}", params_.cmsFtDomain, "/cms-ft/fileResume");
                                        AppConfig.CMS_UncompletedFilesUrl = string.Format("{0}{1}", params_.cmsFtDomain, "/cms-ft/uncompletedFiles");
                                        AppConfig.CMS_DeleteUncompleteFiles = string.Format("{0}{1}", params_.cmsFtDomain, "/cms-ft/deleteUncompleteFiles");
                                    }
                                    else
                                    {
                                        Logger.Log.Error("cmsFtDomain is null:" );
                                    }
                                }
                            }
                            else
                            {
                                // When parameters are missing or carry no cmsType, the URLs are
                                // rebuilt from config as a domain key plus a path key.
                                AppConfig.QueryCatalogUrl = AppConfig.Get("WebAPIDomain") + AppConfig.Get("QueryCatalogUrl");
                                AppConfig.CMS_CreateFidUrl = AppConfig.Get("CMSDomain") + AppConfig.Get("CMS_CreateFidUrl");
                                AppConfig.CMS_FileResumeUrl = AppConfig.Get("CMSDomain") + AppConfig.Get("CMS_FileResumeUrl");
                                AppConfig.CMS_UncompletedFilesUrl = AppConfig.Get("CMSDomain") + AppConfig.Get("CMS_UncompletedFilesUrl");
                                AppConfig.CMS_DeleteUncompleteFiles = AppConfig.Get("CMSDomain") + AppConfig.Get("CMS_DeleteUncompleteFiles");
                            }


                        }
                        catch (Exception Networkexception)
                        {
                            // Failures while fetching parameters are only logged, and the login
                            // continues with the URLs as they stand.
                            Logger.Log.Info("获取用户平台参数失败" + Networkexception);
                        }



                    }

                    User user = userCache.UserInfo;

                    // Holds the last textbook, chapter and class for this user. The following
                    // steps read it and update it.
                    Core.Config.CustomConfiguration.UserLastInfo userLastInfo = new Core.Config.CustomConfiguration.UserLastInfo(userCache.UserInfo);

                    // Firewall setup runs as a separate task and is not awaited.
                    SetFireWall();
                    // Order matters: chapters must be in the cache before
                    // SetLastTeachingChapterInfo reads them, and classes are resolved after that.
                    // Both steps may block this thread while a fallback screen is open.
                    GetAllTeachingChapter(loginView, userCache);

                    SetLastTeachingChapterInfo(userCache, userLastInfo);

                    GetClassesAndSetLastSelected(loginView, userCache, userLastInfo);

                    // The user is saved into UserManager before the background sync and the
                    // edge-server lookup start.
                    InitializeUserManager(sUserName,sPassWord, userCache);

                    // Both tasks run on the default scheduler and are not awaited, so the login
                    // finishes without them.
                    MireRa.Threading.Tasks.TaskFactoryExtensions.StartNew<User>(Task.Factory, UserManager.Instance.SynUserInfo, user, TaskScheduler.Default);


                    MireRa.Threading.Tasks.TaskFactoryExtensions.StartNew<User>(Task.Factory, GetEdgeServer, user, TaskScheduler.Default);
                    // Waits up to 9632 ms for Authority3DES to report verified and logs whether it
                    // did. The login continues either way.
                    Logger.Log.Info("等待授权验证信息：{0}。", SpinWait.SpinUntil(() => Authority3DES.Instance.IsVerified, 9632));

                    ModuleStatisticsManager.logintime = (int)((DateTime.Now.Ticks - start) / 10000);
                    ModuleStatisticsManager.loginNowtime = DateTime.Now;
                    // Every 300000 ms, which is 5 minutes, Timer_Elapsed records a sample of
                    // online student terminals.
                    ModuleStatisticsManager.timer.Interval = 300000;
                    ModuleStatisticsManager.timer.Enabled = true;
                    ModuleStatisticsManager.timer.Elapsed += Timer_Elapsed;
                    ModuleStatisticsManager.timer.Start();
                    // A final cancellation check, so a cancel that arrives during the long steps
                    // above ends the job with a cancellation instead of returning the cache.
                    if (task.IsCancellationRequested)
                    {
                        task.ThrowIfCancellationRequested();
                    }

                    return userCache;
                }, (e) =>
                {
                    // A cancelled job changes no UI state, because whoever cancelled has already
                    // reset the flags.
                    if (e.Cancelled)
                    {
                        return;
                    }

                    

                    if (e.Error == null)
                    {
                        // Success restores the form flags, records the login statistic and raises
                        // the "Login" event.
                        IsOfflineLogin = false;
                        IsLoginFail = false;
                        IsShowLoading = false;
                        IsloginInput = true;
                        IsOnlogin = false;

                        App.Statistics.Behavior(Interface.ICModuleEnum.Login);

                        // Scan logins report success for the flag on screen and store that flag in
                        // GlobalConstantCU.
                        if (isJXBLoad)
                        {
                            PostQRCLoginStatus(LatestLoginFlag);
                            GlobalConstantCU.IsQRLogin = true;
                            GlobalConstantCU.LatestLoginFlag = LatestLoginFlag;
                        }
                        AppContext.EventFacade.Action("Login");

                        Logger.Log.Info("结束打开主界面");  //testlog
                    }
                    else
                    {
                        // When credentials were passed in, the failure is announced through
                        // "ChangeLogin" with false.
                        if (!string.IsNullOrEmpty(sUserName))
                        {
                            AppContext.EventFacade.Action("ChangeLogin", false);
                        }
                        IsOfflineLogin = false;
                        IsShowErrorImg = true;
                        IsMultiPlate = false;
                        IsloginInput = true;
                        IsShowLoading = false;
                        IsOnlogin = false;
                        // Shared failure state: the error image and "cannot link" flag are shown,
                        // the form is unlocked, and UserManager leaves multi-platform mode. The
                        // branches below may override part of this.
                        IsCannntLink = true;
                        UserManager.Instance.IsMultiPlate = false;
                        Logger.Log.Error(e.Error.Message);

                        // A failed scan login brings back the QR panel with a new code and flag, a
                        // new poll and an error text. The accepted result is then cleared so the
                        // same account can be scanned again.
                        if (isJXBLoad)
                        {
                            IsJXBOnlogin = true;
                            IsShowLoading = false;
                            IsJXBOnloginStates = false;
                            QRCLoginCount = 0;
                            ShowJXBLoginCode();
                            CurrentQRCUserInfo = new QRCLoginUserInfo();
                            // For scan logins, ApplicationException with the not-a-teacher message
                            // shows the teacher-account text, and any other ApplicationException
                            // shows the timeout text. LoginException "999999" shows the network
                            // text, other LoginException codes show the timeout text, and all
                            // other errors ask for a new scan.
                            if (e.Error is ApplicationException)
                            {
                                if (e.Error.Message == "当前登录用户不是教师！")
                                {
                                    JXBOnloginError = "该账号非教师类型，请使用教师账号登录";
                                }
                                else
                                {
                                    JXBOnloginError = "网络超时，请重试";
                                }
                            }
                            else if (e.Error is LoginException)
                            {
                                var exception = e.Error as LoginException;
                                if (exception.Code == "999999")
                                {
                                    JXBOnloginError = "网络连接失败，请检查网络设置";
                                }
                                else
                                {
                                    JXBOnloginError = "网络超时，请重试";
                                }
                            }
                            else
                            {
                                JXBOnloginError = "登录失败，请重新扫码！";
                            }
                        }
                        else
                        {
                            if (e.Error is ApplicationException)
                            {
                                // The not-a-teacher ApplicationException marks a credential error
                                // and returns the form to input state.
                                if (e.Error.Message == "当前登录用户不是教师！")
                                {
                                    MessageError1 = "该账号非教师类型，请使用教师账号登录";
                                    this.IsNomalLoginError = true;
                                    CancelLoginAction();
                                }
                                else if (e.Error.Message == "777777")
                                {
                                    PlatFormList = UserManager.Instance.PlatFormList;
                                    UserManager.Instance.IsMultiPlate = true;
                                    UserManager.Instance.IsFirstLocalLogin = false;
                                    IsMultiPlate = true;
                                    IsShowErrorImg = false;
                                    IsOnlogin = true;
                                    IsloginInput = false;
                                }
                                else
                                {
                                    MessageError1 = "网络超时，请重试";
                                    CancelLoginAction();
                                }
                            }
                            else if (e.Error is LoginException)
                            {
                                LoginException loginE = e.Error as LoginException;
                                // Code 301003 is a wrong password: the password box is marked and
                                // the "cannot link" flag cleared.
                                if (loginE.Code == "301003")
                                {
                                    IsWrongPassword = true;
                                    IsCannntLink = false;
                                    this.IsNomalLoginError = true;
                                    CancelLoginAction();
                                }
                                else if (loginE.Code == "301000")
                                {

                                    PlatFormList = UserManager.Instance.PlatFormList;
                                    UserManager.Instance.IsMultiPlate = true;
                                    IsMultiPlate = true;
                                    IsShowErrorImg = false;
                                    IsOnlogin = true;
                                    IsloginInput = false;
                                }
                                else if (loginE.Code == "cannotOffLogin")
                                {
                                    MessageError1 = "请联网验证账号";
                                    this.IsNomalLoginError = true;
                                    CancelLoginAction();
                                }
                                else if (loginE.Code == "301001" || loginE.Code == "000006" || loginE.Code == "000008" || loginE.Code == "000001")
                                {
                                    IsWrongUserName = true;
                                    IsCannntLink = false;
                                    this.IsNomalLoginError = true;
                                    CancelLoginAction();
                                }
                                else if (loginE.Code == "301004" || loginE.Code == "000005")
                                {
                                    MessageError1 = "账号被冻结，请联系在线客服";
                                    this.IsNomalLoginError = true;
                                    CancelLoginAction();
                                }
                                else if (loginE.Code == "301005")
                                {
                                    MessageError1 = "账号未激活，请联系在线客服";
                                    this.IsNomalLoginError = true;
                                    CancelLoginAction();
                                }
                                else if (loginE.Code == "000009" || e.Error.Message == "非老师帐号不能登录")
                                {
                                    MessageError1 = "该账号非教师类型，请使用教师账号登录";
                                    this.IsNomalLoginError = true;
                                    CancelLoginAction();
                                }
                                else if (loginE.Code == "001001" || loginE.Code == "001002" || loginE.Code == "002001" || loginE.Code == "002002" || loginE.Code == "111111")
                                {
                                    MessageError1 = loginE.Message;
                                    this.IsNomalLoginError = true;
                                    CancelLoginAction();
                                }
                                else if (loginE.Code == "999999")
                                {
                                    MessageError1 = "网络连接失败，请检查网络设置";
                                    CancelLoginAction();
                                }
                                else
                                {
                                    MessageError1 = "网络超时，请重试";
                                    CancelLoginAction();
                                }
                            }
                            else
                            {
                                // Other exceptions are matched on their exact message text. A
                                // connection failure shows the network text, a timeout or closed
                                // connection shows the server text, and anything else shows the
                                // timeout text.
                                if (e.Error.Message == "无法连接到远程服务器")
                                {
                                    MessageError1 = "网络连接失败，请检查网络设置";
                                    CancelLoginAction();
                                }
                                else if (e.Error.Message == "操作超时" || e.Error.Message == "基础连接已经关闭: 接收时发生错误。")
                                {
                                    MessageError1 = "服务器连接失败,请重试或联系在线客服";
                                    CancelLoginAction();
                                }
                                else
                                {
                                    MessageError1 = "网络超时，请重试";
                                    CancelLoginAction();
                                }
                            }
                        }
                    }
                });
            }
            catch (Exception exception)
            {
                // Covers failures while validating or starting the job on this thread. The form
                // goes back to input state with the timeout text.
                UserManager.Instance.IsMultiPlate = false;
                IsOfflineLogin = false;
                IsShowErrorImg = true;
                IsShowLoading = false;
                MessageError1 = "网络超时，请重试";
                IsOnlogin = false;
                IsMultiPlate = false;
                IsloginInput = true;
                IsCannntLink = true;
                CancelLoginAction();
                Logger.Log.Error(exception);
            }

        }

        /// <summary>
        /// 此方法表示获取教材章节信息是在线的。
        /// </summary>
        /// <param name="loginView"></param>
        /// <param name="userCache"></param>
        private void GetAllTeachingChapter(LoginView loginView, UserManager.UserCache userCache)
        {
            // Runs on the login thread. When the fetch fails or returns no chapters,
            // ChapterErrorView is shown and this thread blocks until that screen releases
            // loginReset.
            try
            {
                Logger.Log.Info("开始获取教材章节信息...");
                userCache.ChapterDict = UserManager.Instance.GetAllTeachingChapter(userCache.UserInfo);

                if (userCache.ChapterDict == null || userCache.ChapterDict.Count == 0)
                {
                    Logger.Log.Warning("未获取到任何教材章节信息！");
                    ShowChapterErrorView(loginView, "Empty", userCache);
                }
            }
            catch (Exception e)
            {
                Logger.Log.Warning("获取教材章节信息时发生错误：", e.Message);
                ShowChapterErrorView(loginView, "Error", userCache);
            }
        }

        private void ShowChapterErrorView(LoginView loginView, string state, UserManager.UserCache userCache)
        {
            ChapterErrorView cev = null;
            // BeginInvoke only queues the screen's creation. The view can call Set only after it
            // exists, so cev is assigned by the time WaitOne returns.
            loginView.Dispatcher.BeginInvoke(new Action(() =>
            {
                cev = new ChapterErrorView(loginReset, state, userCache.UserInfo);
                loginView.Visibility = Visibility.Hidden;
                (loginView.Parent as Grid).Children.Add(cev);
            }));

            //此线程会阻塞直到loginReset.Set()被调用
            loginReset.WaitOne();
            // The chapter dictionary from the screen replaces the cache's before the screen is
            // removed.
            userCache.ChapterDict = cev.ChapterDict;
            // The login view is shown again and the screen removed from the parent, which must be
            // a Grid.
            loginView.Dispatcher.BeginInvoke(new Action(() =>
            {
                loginView.Visibility = Visibility.Visible;
                (loginView.Parent as Grid).Children.Remove(cev);
            }));
        }
        /// <summary>
        /// 从用户本地信息中，获取上次选中的教材章节并保存到Dictionary中
        /// </summary>
        /// <param name="userCache"></param>
        /// <param name="userLastInfo"></param>
        private void SetLastTeachingChapterInfo(UserManager.UserCache userCache, Core.Config.CustomConfiguration.UserLastInfo userLastInfo)
        {
            var chapters = userCache.ChapterDict.Values;
            // The root is the chapter with the last used textbook id if one is still present,
            // otherwise the first chapter with any textbook id. For example, last id "A" with
            // chapters of textbooks B and C gives B.
            var root = (!string.IsNullOrEmpty(userLastInfo.LastTextBookId) ? (chapters.FirstOrDefault(chapter => chapter.TextbookId == userLastInfo.LastTextBookId) ??
                                                                               chapters.FirstOrDefault(chapter => !string.IsNullOrEmpty(chapter.TextbookId))) :
                                                                              chapters.FirstOrDefault(chapter => !string.IsNullOrEmpty(chapter.TextbookId)));
            // Chapters under that root are fetched first, and UserManager's chapter dictionary is
            // cleared after.
            var list = UserManager.Instance.GetTeachingChapterByRoot(root, userCache.UserInfo);
            UserManager.Instance.ClearChapterDict();
            // The chapter is chosen the same way: the last used chapter id if it is still in the
            // list, otherwise the first entry with a chapter id.
            var defaultChapter = (!string.IsNullOrEmpty(userLastInfo.LastChapterId)
                ? (list.FirstOrDefault(chapter => chapter.ChapterId == userLastInfo.LastChapterId) ??
                   list.FirstOrDefault(
                       chapter => !string.IsNullOrEmpty(chapter.ChapterId)))
                : list.FirstOrDefault(chapter => !string.IsNullOrEmpty(chapter.ChapterId)));
            userLastInfo.LastTextBookId = root.TextbookId;
            userLastInfo.LastChapterId = defaultChapter.ChapterId;
            // The stored name is the textbook name and chapter name joined by one space.
            userLastInfo.LastChapterName = string.Format("{0} {1}", defaultChapter.TextbookName, defaultChapter.ChapterName);
        }


        private void GetClassesAndSetLastSelected(LoginView loginView, UserManager.UserCache userCache, Core.Config.CustomConfiguration.UserLastInfo userLastInfo)
        {
            ClassCollection classes = null;
            // The class query URL is the user's platform URL followed by the configured request
            // path.
            string realStuQuery = userCache.UserInfo.PlatformData.PlantFormUrl + AppConfig.queryClassStudentReq;
            Logger.Log.Info("开始加载班级学生...");
            // Refreshes the student cache and blocks on it with Wait. This sits outside the try
            // below, so an exception here fails the whole login job.
            StudentManger.GetInstance().RefreshCacheAsync(userCache.UserInfo, UserManager.Instance.ClassList, realStuQuery, AppConfig.IsOnline).Wait();

            try
            {
                try
                {
                    // Tries the online source first. A NetException retries with the online flag
                    // false, so only the offline data is used.
                    classes = StudentManger.GetInstance().GetClasssByLoad(userCache.UserInfo, UserManager.Instance.ClassList, realStuQuery, AppConfig.IsOnline) as ClassCollection;
               
                }
                catch(NetException ex)
                {
                    Logger.Log.Info("获取在线班级学生时发生网络错误：", ex.ToString());
                    classes = StudentManger.GetInstance().GetClasssByLoad(userCache.UserInfo, UserManager.Instance.ClassList, realStuQuery, false) as ClassCollection;
                   
                }

                // A null or empty result opens ClassErrorView, which supplies the class list once
                // it releases loginReset.
                if (classes == null || classes.Count == 0)
                {
                    Logger.Log.Warning("未获取到任何班级学生信息！");
                    ShowClassErrorView(loginView, "Empty", userCache, realStuQuery, ref classes);
                }
            }
            catch (Exception e)
            {
                Logger.Log.Warning("获取班级学生信息时发生错误：", e.ToString());
                ShowClassErrorView(loginView, "Error", userCache, realStuQuery, ref classes);
            }

            if (classes != null)
            {
                // The last used class is kept if it is still present, otherwise the first class is
                // used, and its id and name are stored.
                var lastClass = classes.FirstOrDefault(@class => @class.Id == userLastInfo.LastClassId) ?? classes.FirstOrDefault();
                userLastInfo.LastClassId = lastClass.Id;
                userLastInfo.LastClassName = lastClass.Name;
            }
        }
        /// <summary>
        /// 获取班级学生错误界面
        /// </summary>
        /// <param name="loginView"></param>
        /// <param name="state"></param>
        /// <param name="userCache"></param>
        /// <param name="realStuQuery"></param>
        /// <param name="classes"></param>
        internal void ShowClassErrorView(LoginView loginView, string state, UserManager.UserCache userCache, string realStuQuery, ref ClassCollection classes)
        {
            // Works like ShowChapterErrorView. The result goes back through the ref parameter from
            // the screen's ClassList after WaitOne returns.
            ClassErrorView cev = null;
            loginView.Dispatcher.BeginInvoke(new Action(() =>
            {
                cev = new ClassErrorView(loginReset, state, userCache.UserInfo, realStuQuery);
                loginView.Visibility = Visibility.Hidden;
                (loginView.Parent as Grid).Children.Add(cev);

            }));

            //此线程会阻塞直到loginReset.Set()被调用
            loginReset.WaitOne();
            classes = cev.ClassList;
            loginView.Dispatcher.BeginInvoke(new Action(() =>
            {
                loginView.Visibility = Visibility.Visible;
                (loginView.Parent as Grid).Children.Remove(cev);
            }));

        }
        /// <summary>
        /// 初始化用户UserManager
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="userCache"></param>
        private void InitializeUserManager(string userName, string passWord, UserManager.UserCache userCache)
        {
            // passWord is the one passed to Login. It is empty on the typed-in path, where the
            // form's password and save checkbox are stored. When it was passed, a saved account
            // with the same name supplies both values; if none matches, the User keeps what the
            // login returned.
            User user = userCache.UserInfo;
            if (string.IsNullOrEmpty(passWord))
            {
                user.IsSavePassWord = IsSavePassWord;
                user.PassWord = PassWord;
            }
            else
            {
                if (UserLoginInfoCollection != null && UserLoginInfoCollection.Count > 0)
                {
                    foreach (LocalUser userInfoObj in UserLoginInfoCollection)
                    {
                        if (userName == userInfoObj.UserName)
                        {
                            user.IsSavePassWord = userInfoObj.SavePassword;
                            user.PassWord = userInfoObj.Password;
                        }
                    }
                }
            }
            // Logo, picture bytes and the cache are set before ModifyDirectory. Save runs last,
            // after the optional client-interface update.
            user.LogoUrl = GetLogoUrl(user);
            user.ImageByte = ImageByte;
            UserManager.Instance.IsChangeLogin = false;
            UserManager.Instance.UserCacheData = userCache;

            UserManager.Instance.ModifyDirectory();
            if(UserManager.Instance.IsGetLocalClientInterfanceInfo)
            {
                UserManager.Instance.UpdateClientInterfaceInfo();
            } 
            UserManager.Instance.Save();
        }

        private String GetLogoUrl(User user)
        {
            if (user == null || user.UserLogoList == null)
            {
                return null;
            }
            // The first logo of type "2" is used, and its URL is the logo domain of the current
            // interface info plus the logo's path. The result is null when there is no user, no
            // list or no such logo.
            var tgtUserLogo = user.UserLogoList.FirstOrDefault(predicate => predicate.UserLogoType == "2");
            if (tgtUserLogo != null)
            {
                return user.ClientCurrentInterfaceInfo.Userlogodomain + tgtUserLogo.UserLogoUrl;
            }
            return null;
        }

        /// <summary>
        /// 获取边缘服务器
        /// </summary>
        /// <param name="state"></param>
        private void GetEdgeServer(object state)
        {
            try
            {
                // The state object is the User passed to StartNew in Login.
                var user = (User)state;
                Logger.Log.Info("开始获取边缘服务器...");
                // Without OrgId or PlatformCode no query is made, and the edge-server settings are
                // cleared.
                if (string.IsNullOrEmpty(user.OrgId) || string.IsNullOrEmpty(user.PlatformCode))
                {
                    AppConfig.IsExistEdgeServ = false;
                    AppConfig.CurrentServerInfo = null;
                    Logger.Log.Info("获取边缘服务器列表失败，OrgId: {0}, PlatformCode: {1}", user.OrgId, user.PlatformCode);
                }
                else
                {
                    EdgeServListQuery query = EdgeServListQuery.CreateEdgeServListQuery(user.OrgId, user.PlatformCode);
                    var list = ServiceFactory.EdgeServService.GetServerInfo(query).ToList();
                    if (list != null && list.Count > 0)
                    {
                        // The first server returned becomes current, and its LocationAddress is
                        // used as the network edge server. IsExistEdgeServ is only ever set to
                        // false in this method.
                        AppConfig.CurrentServerInfo = list.FirstOrDefault();
                        MireRa.TaskService.Network.EdgeServer = AppConfig.CurrentServerInfo.LocationAddress;                     

                        Logger.Log.Info("查询到边缘服务器：{0}", JsonConvert.SerializeObject(AppConfig.CurrentServerInfo));
                    }
                    else
                    {
                        AppConfig.IsExistEdgeServ = false;
                        AppConfig.CurrentServerInfo = null;
                        Logger.Log.Info("没有查询到边缘服务器！");
                    }
                }
            }
            catch (Exception e)
            {
                // Any error clears the edge-server settings and is logged, so the login result
                // does not depend on this lookup.
                AppConfig.IsExistEdgeServ = false;
                AppConfig.CurrentServerInfo = null;
                Logger.Log.Info("获取边缘服务器列表异常：{0}", e.ToString());
            }

        }

        private void SetFireWall()
        {
            Task.Factory.StartNew(() =>
            {
                // Allows the entry assembly through the firewall only when the helper's
                // environment check passes, and logs the result. The task is not awaited.
                if (MireRa.Core.FireWallHelper.CheckEnvironment())
                {
                    Logger.Log.Info("设置防火墙：{0}", MireRa.Core.FireWallHelper.EnsureAppAllow((System.Reflection.Assembly.GetEntryAssembly().Location)));
                }
                else
                {
                    Logger.Log.Warning("设置防火墙时发生错误：组件缺失。");
                }
            });
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var padcount = 0;
            var pencount = 0;
            var cardcount = 0;
            // Counts online student terminals by type. A terminal whose flags combine types, such
            // as Pad and Pen, is counted in each matching tally.
            Net.ClassManager.Instance.TerminalInteractiveInfos.Foreach(t =>
            {
                if (t.TerminalTyppeOnline.HasFlag(BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType.Pad))
                {
                    padcount++;
                }
                if (t.TerminalTyppeOnline.HasFlag(BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType.Pen))
                {
                    pencount++;
                }
                if (t.TerminalTyppeOnline.HasFlag(BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType.Card))
                {
                    cardcount++;
                }
                return true;
            });
            // Each tick adds one sample to each of the three statistics lists.
            ModuleStatisticsManager._StudentPadCounts.Add(padcount);
            ModuleStatisticsManager._StudentPenCounts.Add(pencount);
            ModuleStatisticsManager._CardCounts.Add(cardcount);
        }

        public void CancelLoginAction()
        {
            try
            {
                // Returns the form to input state, leaves multi-platform mode in both places and
                // cancels the job token. Exceptions are logged.
                IsOnlogin = false;
                IsloginInput = true;
                IsShowLoading = false;
                IsMultiPlate = false;
                UserManager.Instance.IsMultiPlate = false;
                if (this.CancelLogin != null) CancelLogin.Cancel();
            }
            catch (Exception e)
            {
                Logger.Log.Error(e);
            }
        }

        public void DeleteLocalUser(string userName)
        {
            // Nothing changes when no saved account has this name.
            var tgt = UserLoginInfoCollection.FirstOrDefault(localUser => localUser.UserName == userName);
            if (tgt != null)
            {
                // The form's user name is cleared, and the account is removed both from this
                // collection and from UserManager's list.
                UserName = "";
                UserLoginInfoCollection.Remove(tgt);
                if (UserManager.Instance.LocalUserList != null)
                {
                    LocalUser user = UserManager.Instance.LocalUserList.FirstOrDefault(localUser => localUser.UserName == userName);
                    if (user != null)
                    {
                        UserManager.Instance.LocalUserList.Remove(user);
                    }
                }
                // The remaining accounts are stored under "userInfo" with the LocalUserName key
                // and then written to UsersPath.
                MireRa.CommonUtils.DatEx.SetData("userInfo", LocalUserName, UserLoginInfoCollection);
                MireRa.CommonUtils.DatEx.SaveDataInfo1("userInfo", UsersPath);
            }
        }
    }
}
