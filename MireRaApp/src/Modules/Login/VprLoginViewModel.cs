/*
 * Runs a voiceprint login: a command records a few seconds of speech to a PCM file, and then a
 * native identify call turns that file into a user id. Login arms a one-shot timer and starts the
 * recorder on a pool thread. When the timer fires, StopCapture stops recording, identifies the
 * speaker and looks the id up in the "VprUser" dictionary. A match raises the "VprLogin" event
 * with that user, and every failure path raises OnNotifyEvent with ToRegFailed. LoginState drives
 * PromptText, and every command first resets LoginState to "0" and clears AudioList.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Core;
using MireRa.Framework;
using MireRa.Interface;
using MireRa.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.Login
{
    public class VprLoginViewModel : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// Created unarmed in the constructor, so StopCapture runs only after Login gives it a due
        /// time.
        /// </summary>
        private Timer timer = null;//定时器
        private string basePath = AppDomain.CurrentDomain.BaseDirectory;//基础目录
        /// <summary>
        /// Path of the current recording, set by Login and read by StopCapture and by the recorder
        /// thread.
        /// </summary>
        private string audioFile;//pcm文件
        private ObservableCollection<string> _audioList = new ObservableCollection<string>();
        /// <summary>
        /// pcm数据集合
        /// </summary>
        public ObservableCollection<string> AudioList
        {
            get { return _audioList; }
        }
        /// <summary>
        /// Only the first three prompts are reachable through LoginState; the fourth is never
        /// selected by this class.
        /// </summary>
        private static string[] PromptArray = new[] { "请点击按钮，清晰匀速地说一句话", "请说话，我正在听...", "正在识别中...", "登录完成" };
        private string _promptText = PromptArray[0];
        /// <summary>
        /// 提示文本
        /// </summary>
        public string PromptText
        {
            get { return _promptText; }
            set
            {
                if (value != _promptText)
                {
                    _promptText = value;
                    this.RaisePropertyChanged(r => r.PromptText);
                }
            }
        }
        private string _loginState = "0";
        /// <summary>
        /// 登陆状态，0：初始状态。1：正在登陆，2：正在识别
        /// </summary>
        public string LoginState
        {
            get { return _loginState; }
            set
            {
                if (value != _loginState)
                {
                    _loginState = value;

                    // Maps the state to the prompt with the same index, for example "2" to the
                    // "recognizing" text; any other value leaves PromptText unchanged.
                    switch (_loginState)
                    {
                        case "0":
                            PromptText = PromptArray[0];
                            break;
                        case "1":
                            PromptText = PromptArray[1];
                            break;
                        case "2":
                            PromptText = PromptArray[2];
                            break;
                    }
                    this.RaisePropertyChanged(r => r.LoginState);
                }
            }
        }
        /// <summary>
        /// 状态通知委托
        /// </summary>
        public event Action<VprStatus> OnNotifyEvent;
        #endregion

        public VprLoginViewModel()
        {
            #region 命令初始化
            LoginCommand = new DelegateCommand(() => Login());
            // Each command returns to the initial state first, so PromptText shows the first
            // prompt again before the login view is switched or a status is sent.
            PassWordLoginCommand = new DelegateCommand(() => { LoginState = "0"; this.AudioList.Clear(); AppContext.EventFacade.Action("ChangeLogin", false); });
            RecognizeAgainCommand = new DelegateCommand(() => { LoginState = "0"; this.AudioList.Clear(); Notify(VprStatus.ToReg); });
            AgainCommand = new DelegateCommand(() => { LoginState = "0"; this.AudioList.Clear(); Notify(VprStatus.ToPre); });
            CancelCommand = new DelegateCommand(() => { LoginState = "0"; this.AudioList.Clear(); AppContext.EventFacade.Action("ChangeLogin", false); });
            #endregion

            // TimerCallback runs on a pool thread, so StopCapture routes its later UI work through
            // the Dispatcher.
            timer = new Timer(new TimerCallback(StopCapture));
        }
        /// <summary>
        /// Timer callback that ends a recording started by Login, identifies the speaker and
        /// reports the result.
        /// </summary>
        private void StopCapture(object ob)
        {
            if (timer != null)
            {
                try
                {
                    //停止计时器
                    timer.Change(-1, -1);
                    SoundRecorder.Instance.Stop();
                    LoginState = "2";

                    //识别
                    AudioList.Add(audioFile);
                    // A developer key is sent only when CapKey contains "cloud"; otherwise an
                    // empty string is passed.
                    string developerKey = AppConfig.CapKey.Contains("cloud") ? AppConfig.DeveloperKey : "";
                    // A 50-byte unmanaged buffer into which VPR_Identify writes the user id; it is
                    // read as ANSI text before being freed.
                    IntPtr uidPtr = Marshal.AllocHGlobal(50);
                    // Identifies the first entry of AudioList, which is the file just added only
                    // when the list was cleared beforehand.
                    IntPtr audioPathPtr = Marshal.StringToHGlobalAnsi(AudioList[0]);

                    bool bRes = VPRTool.VPR_Identify(uidPtr, AppConfig.CapKey, developerKey, audioPathPtr, "no");
                    string userid = Marshal.PtrToStringAnsi(uidPtr);
                    Marshal.FreeHGlobal(audioPathPtr);
                    Marshal.FreeHGlobal(uidPtr);

                    // Success needs both a true result and a non-empty id; an id with no entry in
                    // the stored dictionary is reported as ToRegFailed, the same as a failed
                    // match.
                    if (bRes && !string.IsNullOrEmpty(userid))
                    {
                        // The "as" cast yields null if the stored data is not this dictionary
                        // type, and that case also falls to the failure branch.
                        Dictionary<string, User> dic = DatEx.GetData("VprUser") as Dictionary<string, User>;
                        if (dic != null && dic.ContainsKey(userid))
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                User user = dic[userid];
                                Log.Info("######获取用户 + id= " + userid + " user = " + user.UserName);
                                AppContext.EventFacade.Action("VprLogin", user);
                            }));
                        }
                        else
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Log.Info("######获取用户 + id= " + userid);
                                Notify(VprStatus.ToRegFailed);
                            }));

                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Log.Info("识别失败######获取用户 + id= " + userid);
                            Notify(VprStatus.ToRegFailed);
                        }));
                    }

                }
                catch (Exception ex)
                {
                    Log.Error(ex.ToString());
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Notify(VprStatus.ToRegFailed);
                    }));
                }
            }
        }

        /// <summary>
        /// 开始登陆
        /// </summary>
        private void Login()
        {
            // Shows the "listening" prompt before any file work begins.
            LoginState = "1";
            if (!Directory.Exists(Path.Combine(basePath, @"VprFile")))
            {
                Directory.CreateDirectory(Path.Combine(basePath, @"VprFile"));
            }
            audioFile = Path.Combine(basePath, @"VprFile", "login.pcm");

            // Removes the previous recording so the new capture starts from an empty file at the
            // same fixed path.
            if (File.Exists(audioFile))
            {
                File.Delete(audioFile);
            }

            if (timer != null)
            {
                // Recording length is fixed: StopCapture runs 5000 ms after this call.
                timer.Change(5000, 5000);
            }

            // The recorder starts on a pool thread, so Login returns at once and the timer
            // measures the capture time.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                try
                {
                    SoundRecorder.Instance.Start(audioFile);
                }
                catch (Exception e)
                {
                    Log.Error(e.ToString());
                    // Disarms the timer so StopCapture does not try to identify a capture that
                    // never started.
                    if (timer != null)
                    {
                        timer.Change(-1, -1);
                    }
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Notify(VprStatus.ToRegFailed);
                    }));
                }
            });
        }
        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            try
            {
                LoginState = "0";
                AudioList.Clear();
                if (timer != null)
                {
                    timer.Change(-1, -1);
                }
                SoundRecorder.Instance.Stop();
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
        #region 内部方法
        /// <summary>
        /// 通知
        /// </summary>
        /// <param name="status"></param>
        private void Notify(VprStatus status)
        {
            // With no subscriber, the status is dropped.
            if (OnNotifyEvent != null)
            {
                OnNotifyEvent(status);
            }
        }
        #endregion
        #region 命令
        public DelegateCommand LoginCommand { get; set; }
        public DelegateCommand PassWordLoginCommand { get; set; }
        public DelegateCommand RecognizeAgainCommand { get; set; }
        public DelegateCommand AgainCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        #endregion
    }
}
