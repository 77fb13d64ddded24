/*
 * Drives voiceprint enrollment and verification through a small state machine. `OnCapture` records
 * audio to a .pcm file, and a timer stops the recording about 6 seconds later. `StopCapture` then
 * follows the branch chosen by `nextStatus`. It either reports `ToStep` after a first sample,
 * enrolls every recorded file with `VPRTool` and caches the returned id against `App.User`, or
 * identifies one file and checks the id against that cache. The command handlers set `nextStatus`,
 * clear `AudioList` and reset the file counter before each capture. They and `StopCapture` report
 * screen changes through `OnNotifyEvent`.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;

using MireRa.Framework;
using MireRa.Core;
using MireRa.Controls;
using MireRa.Model;
using MireRa.NetTask;
using MireRa.DrawingBoard;
using MireRa.ClassManager;
using MireRa.Interface;
using MireRa.CommonUtils;
using MireRa.Framework.Events;
using System.IO;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// 声纹设置
    /// </summary>
    public class VprSetViewModel : ViewModelBase
    {
        /// <summary>
        /// Recordings are written under basePath/VprFile/&lt;UserName&gt;.
        /// </summary>
        private string basePath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Holds the recorded file paths in capture order. Enrollment passes all of them, while
        /// identification uses only the first.
        /// </summary>
        private ObservableCollection<string> _audioList = new ObservableCollection<string>();
        private string guid;
        private string audioFile;
        /// <summary>
        /// The single-argument `Timer` constructor leaves the timer unarmed. `OnCapture` arms it,
        /// and `StopCapture` or a recorder failure disarms it with (-1, -1).
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Selects which branch `StopCapture` takes once a recording ends. It is only written
        /// through `SwitchNextStatus`.
        /// </summary>
        private VprSetStatus nextStatus;

        private DelegateCommand _captureCommand;
        private DelegateCommand _stepCommand;
        private DelegateCommand _recognizeCommand;
        private DelegateCommand _finishCommand;
        private DelegateCommand _captureAgainCommand;
        private DelegateCommand _recognizeAgainCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand _againCommand;
        /// <summary>
        /// Numbers enrollment files as 0.pcm, 1.pcm and so on. It goes up once per finished
        /// recording and is reset to 0 by the recapture and recognize handlers.
        /// </summary>
        private int i = 0;
        public const string VprUser = "VprUser";

        /// <summary>
        /// Indexed by `SetState`: "0" is idle, "1" is capturing and "2" is verifying.
        /// </summary>
        private static String[] PromptArray
       = {"请点击按钮，清晰匀速地说一句话",
             "正在采集中...",
             "正在验证中..."
         };

        /// <summary>
        /// Raised through `Notify`. Results from `StopCapture` are posted to the dispatcher, so
        /// handlers run on the UI thread.
        /// </summary>
        public event Action<VprSetStatus> OnNotifyEvent;

        public ObservableCollection<string> AudioList
        {
            get { return _audioList; }
        }

        private string _promptText = PromptArray[0];
        public string PromptText
        {
            get { return _promptText; }
            set
            {
                if (value != _promptText)
                {
                    _promptText = value;
                    this.RaisePropertyChanged
                        ("PromptText");
                    this.RaisePropertyChanged(r => r.PromptText);
                }
            }
        }

        private string _setState = "0";
        public string SetState
        {
            get { return _setState; }
            set
            {
                if (value != _setState)
                {
                    _setState = value;
                    this.RaisePropertyChanged("SetState");
                    // Any value other than "0", "1" or "2" leaves `PromptText` unchanged.
                    switch (_setState)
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
                    this.RaisePropertyChanged(r => r.SetState);
                }
            }
        }
        public VprSetViewModel()
        {
            CaptureCommand = new DelegateCommand(OnCapture);
            StepCommand = new DelegateCommand(OnStep);
            RecognizeCommand = new DelegateCommand(OnRecognize);
            FinishCommand = new DelegateCommand(OnFinish);
            CaptureAgainCommand = new DelegateCommand(OnCaptureAgain);
            RecognizeAgainCommand = new DelegateCommand(OnRecognizeAgain);
            CancelCommand = new DelegateCommand(OnCancel);
            AgainCommand = new DelegateCommand(OnAgain);
            guid = Guid.NewGuid().ToString();
            timer = new Timer(StopCapture);

        }
        /// <summary>
        /// Timer callback that runs on a thread-pool thread. It stops the recorder, records the
        /// finished file, then enrolls, identifies or just notifies, depending on `nextStatus`.
        /// </summary>
        private void StopCapture(object ob)
        {
            if (timer != null)
            {
                // The timer was armed with a 6000 ms period, so it is disarmed here to keep the
                // callback from repeating every 6 seconds.
                timer.Change(-1, -1);
                SoundRecorder.Instance.Stop();
                AudioList.Add(audioFile);
                // Moves the counter on so the next enrollment capture writes a new file instead of
                // overwriting this one.
                i++;
                // After the first sample only `ToStep` is reported, and the list keeps the file
                // for the later enrollment.
                if (nextStatus == VprSetStatus.ToStep)
                {
                    //录制成功返回开始界面
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Notify(VprSetStatus.ToStep);
                    }));
                }
                else if (nextStatus == VprSetStatus.ToCapSuccess || nextStatus == VprSetStatus.ToCapFailed)
                {
                    SetState = "2";
                    // Each path is copied into an unmanaged ANSI string for the native enrollment
                    // call, and freed right after it.
                    IntPtr[] iptrs = new IntPtr[AudioList.Count];
                    for (int j = 0; j < AudioList.Count; j++)
                    {
                        iptrs[j] = Marshal.StringToHGlobalAnsi(AudioList[j]);
                    }
                    int count = AudioList.Count;
                    // A 50-byte unmanaged buffer receives the id string that the native call
                    // returns.
                    IntPtr iptr = Marshal.AllocHGlobal(50);
                    bool result = VPRTool.VPR_EnrollEx(iptr, AppConfig.CapKey, iptrs, count, "no");
                    string s = Marshal.PtrToStringAnsi(iptr);
                    Marshal.FreeHGlobal(iptr);
                    for (int j = 0; j < AudioList.Count; j++)
                    {
                        Marshal.FreeHGlobal(iptrs[j]);
                    }
                    // Enrollment counts as successful only when the call returns true and the id
                    // is non-empty.
                    if (result && !string.IsNullOrEmpty(s))
                    {
                        // The developer key is passed only when `CapKey` contains "cloud";
                        // otherwise an empty key is passed.
                        String key = AppConfig.CapKey.Contains("cloud") ? AppConfig.DeveloperKey : "";
                        //增加用户和群组，用在声纹辨认是否是本人群组中。
                        bool r1 = VPRTool.AddUserAndGroup(key, s);
                        #region
                        //声纹录制成功,把数据放到本地缓存
                        if (r1)
                        {
                            // Cache keys belonging to the same `UserId` are collected first and
                            // removed after the loop. Removing inside the `ElementAt`-indexed loop
                            // would shift the later indices and skip entries.
                            List<string> lstr = new List<string>();
                            Dictionary<string, User> vprdata = DatEx.GetData(VprUser) as Dictionary<string, User>;
                            if (vprdata != null)
                            {
                                // This loop variable `i` hides the counter field only inside the
                                // loop, so the field is not changed here.
                                for (int i = 0; i < vprdata.Count; i++)
                                {
                                    if (vprdata.ElementAt(i).Value.UserId == App.User.UserId)
                                    {
                                        String newStr = vprdata.ElementAt(i).Key;
                                        // The user's earlier id is also removed from the native
                                        // side, so each user is left with only the newly enrolled
                                        // id.
                                        VPRTool.RemoveUser(key, newStr);
                                        lstr.Add(newStr);
                                    }
                                }
                                if (lstr.Count > 0)
                                {
                                    foreach (String str in lstr)
                                    {
                                        vprdata.Remove(str);
                                    }
                                }
                                // After the removals, the new id maps to the current user, and any
                                // existing entry under that id is overwritten.
                                if (vprdata.ContainsKey(s))
                                {
                                    vprdata[s] = App.User;
                                }
                                else
                                {
                                    vprdata.Add(s, App.User);
                                }
                            }
                            else
                            {
                                // With no cache yet, a new dictionary is started holding just this
                                // id.
                                vprdata = new Dictionary<string, User>();
                                vprdata.Add(s, App.User);
                            }
                            DatEx.SetData(VprUser, vprdata);
                            Logger.Log.Info("######保存用户 + id= " + s + " user = " + App.User.UserName);

                            //跳转到成功界面
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Notify(VprSetStatus.ToCapSuccess);
                            }));
                        }
                        else
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Notify(VprSetStatus.ToCapFailed);
                            }));
                        }
                        #endregion
                    }
                    else
                    {
                        //跳转到失败界面并提供再次录制
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Notify(VprSetStatus.ToCapFailed);
                        }));
                    }
                }
                else if (nextStatus == VprSetStatus.ToRegSuccess || nextStatus == VprSetStatus.ToRegFailed)
                {
                    string[] paths = AudioList.ToArray();
                    String key = AppConfig.CapKey.Contains("cloud") ? AppConfig.DeveloperKey : "";
                    IntPtr iptr = Marshal.AllocHGlobal(50);
                    // Verification paths clear `AudioList` before capturing, so index 0 is the
                    // test.pcm just recorded.
                    IntPtr ipPah = Marshal.StringToHGlobalAnsi(AudioList[0]);
                    bool result = VPRTool.VPR_Identify(iptr, AppConfig.CapKey, key, ipPah, "no");
                    string ipStr = Marshal.PtrToStringAnsi(iptr);
                    Marshal.FreeHGlobal(ipPah);
                    Marshal.FreeHGlobal(iptr);
                    if (result && !string.IsNullOrEmpty(ipStr))
                    {
                        Dictionary<string, User> vprdata = DatEx.GetData(VprUser) as Dictionary<string, User>;
                        // Verification succeeds if the returned id is any key in the cache,
                        // whichever user that key maps to. A missing cache also counts as a
                        // failure.
                        if (vprdata != null && vprdata.ContainsKey(ipStr))
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Notify(VprSetStatus.ToRegSuccess);
                            }));
                        }
                        else
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Notify(VprSetStatus.ToRegFailed);
                            }));
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Notify(VprSetStatus.ToRegFailed);
                        }));
                    }
                }
            }
        }


        /// <summary>
        /// Sets the branch the next `StopCapture` will take; it does not notify the view.
        /// </summary>
        public void SwitchNextStatus(VprSetStatus s)
        {
            nextStatus = s;
        }

        public DelegateCommand CaptureCommand
        {
            get { return _captureCommand; }
            set
            {
                if (Equals(_captureCommand, value))
                {
                    return;
                }
                _captureCommand = value;
                RaisePropertyChanged("CaptureCommand");
            }
        }

        public DelegateCommand StepCommand
        {
            get { return _stepCommand; }
            set
            {
                if (Equals(_stepCommand, value))
                {
                    return;
                }
                _stepCommand = value;
                RaisePropertyChanged("StepCommand");
            }
        }

        public DelegateCommand RecognizeCommand
        {
            get { return _recognizeCommand; }
            set
            {
                if (Equals(_recognizeCommand, value))
                {
                    return;
                }
                _recognizeCommand = value;
                RaisePropertyChanged("RecognizeCommand");
            }
        }

        public DelegateCommand FinishCommand
        {
            get { return _finishCommand; }
            set
            {
                if (Equals(_finishCommand, value))
                {
                    return;
                }
                _finishCommand = value;
                RaisePropertyChanged("FinishCommand");
            }
        }

        public DelegateCommand CaptureAgainCommand
        {
            get { return _captureAgainCommand; }
            set
            {
                if (Equals(_captureAgainCommand, value))
                {
                    return;
                }
                _captureAgainCommand = value;
                RaisePropertyChanged("CaptureAgainCommand");
            }
        }

        public DelegateCommand RecognizeAgainCommand
        {
            get { return _recognizeAgainCommand; }
            set
            {
                if (Equals(_recognizeAgainCommand, value))
                {
                    return;
                }
                _recognizeAgainCommand = value;
                RaisePropertyChanged("RecognizeAgainCommand");
            }
        }

        public DelegateCommand CancelCommand
        {
            get { return _cancelCommand; }
            set
            {
                if (Equals(_cancelCommand, value))
                {
                    return;
                }
                _cancelCommand = value;
                RaisePropertyChanged("CancelCommand");
            }
        }

        public DelegateCommand AgainCommand
        {
            get { return _againCommand; }
            set
            {
                if (Equals(_againCommand, value))
                {
                    return;
                }
                _againCommand = value;
                RaisePropertyChanged("AgainCommand");
            }
        }


        /// <summary>
        /// 开始声纹采集
        /// </summary>
        private void OnCapture()
        {
            // The prompt switches to capturing before the recording starts.
            SetState = "1";
            if (!Directory.Exists(Path.Combine(basePath, "VprFile", App.User.UserName)))
                Directory.CreateDirectory(Path.Combine(basePath, "VprFile", App.User.UserName));

            // Verification reuses and overwrites a single test.pcm. Enrollment uses the counter,
            // so the samples go to separate files.
            if (nextStatus == VprSetStatus.ToRegSuccess || nextStatus == VprSetStatus.ToRegFailed)
            {
                audioFile = Path.Combine(basePath, "VprFile", App.User.UserName, "test.pcm");
            }
            else
            {
                audioFile = Path.Combine(basePath, "VprFile", App.User.UserName, i + ".pcm");

            }
            if (timer != null)
            {
                // The due time is 6000 ms. `StopCapture` disarms the timer on its first call, so
                // each recording lasts about 6 seconds.
                timer.Change(6000, 6000);
            }
            // The recorder starts on a pool thread. If it throws, the timer is disarmed so
            // `StopCapture` never runs, and `ToNetError` is reported on the UI thread.
            ThreadPool.QueueUserWorkItem((state) =>
                 {
                     try
                     {
                         SoundRecorder.Instance.Start(audioFile);
                     }
                     catch (Exception ex)
                     {
                         Logger.Log.Error(ex.ToString());
                         if (timer != null)
                         {
                             timer.Change(-1, -1);
                         }
                         Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                         {
                             Notify(VprSetStatus.ToNetError);
                         }));
                     }
                 });

        }

        /// <summary>
        /// 下一步，再录第二次
        /// </summary>
        private void OnStep()
        {
            // Moves to the second enrollment sample. The list is not cleared, so trace it this
            // way: `OnCaptureAgain` clears the list, a capture writes 0.pcm, `OnStep`, then a
            // capture writes 1.pcm, and enrollment receives a count of 2.
            SetState = "0";
            SwitchNextStatus(VprSetStatus.ToCapSuccess);
            Notify(VprSetStatus.ToCap);

        }

        /// <summary>
        /// 开始识别验证
        /// </summary>
        private void OnRecognize()
        {
            // Clears the counter and the files so the next capture is a single verification
            // sample.
            i = 0;
            AudioList.Clear();
            SetState = "0";
            SwitchNextStatus(VprSetStatus.ToRegSuccess);
            Notify(VprSetStatus.ToCap);

        }

        /// <summary>
        /// 完成
        /// </summary>
        private void OnFinish()
        {
            SetState = "0";
            //关闭声纹界面
            AudioList.Clear();
            SwitchNextStatus(VprSetStatus.ToPre);
            // The "VprSet" action with false is raised to close the voiceprint screen.
            AppContext.EventFacade.Action("VprSet", false);
        }

        /// <summary>
        /// 采集失败，重新采集
        /// </summary>
        private void OnCaptureAgain()
        {
            // Restarts enrollment from the first sample. That sample goes to 0.pcm and ends in
            // `ToStep`.
            i = 0;
            AudioList.Clear();
            SetState = "0";
            SwitchNextStatus(VprSetStatus.ToStep);
            Notify(VprSetStatus.ToCap);
        }

        /// <summary>
        /// 识别失败，重新验证
        /// </summary>
        private void OnRecognizeAgain()
        {
            // Clears the previous test file so the next capture is verified on its own.
            i = 0;
            AudioList.Clear();
            SetState = "0";
            SwitchNextStatus(VprSetStatus.ToRegSuccess);
            Notify(VprSetStatus.ToCap);
        }

        /// <summary>
        /// 再试一次
        /// </summary>
        private void OnAgain() {
            // Returns to the start screen with `ToPre`. `StopCapture` has no branch for that
            // status, and the counter is left unchanged.
            SetState = "0";
            AudioList.Clear();
            SwitchNextStatus(VprSetStatus.ToPre);
            Notify(VprSetStatus.ToPre);
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void OnCancel()
        {
            //关闭声纹界面
            SetState = "0";
            SwitchNextStatus(VprSetStatus.ToPre);
            AudioList.Clear();
            AppContext.EventFacade.Action("VprSet", false);
        }

        /// <summary>
        /// Stops any running capture: it disarms the timer before stopping the recorder so
        /// `StopCapture` cannot fire afterwards. Any exception is logged rather than thrown.
        /// </summary>
        public void Reset() {
            try {
                SetState = "0";
                SwitchNextStatus(VprSetStatus.ToPre);
                AudioList.Clear();
                if (timer != null)
                {
                    timer.Change(-1, -1);
                }
                SoundRecorder.Instance.Stop();
            } catch (Exception ex) {
                Logger.Log.Error(ex.ToString());
            }
        }

        private void Notify(VprSetStatus status)
        {
            // Without a subscriber, status changes are dropped.
            if (OnNotifyEvent != null)
            {
                OnNotifyEvent(status);
            }
        }


    }
}
