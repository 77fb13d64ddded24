/*
 * Backs the send-file window by keeping a list of files the user picked, checking each against
 * size, duplicate and readability rules, and handing the unfinished ones to one of two senders
 * chosen by AppConfig.CommunicationProtocolVersion. CanOpen, CanStart, CanDelete, CanStop and
 * ShowStart act as button states, and OnOpenFile, OnStart, OnDel, OnStop and
 * Instance_AllFileSendFinished switch them between the picking, sending and finished phases. Under
 * CommonProtocol, FileSender reports completion through its AllFileSendFinished event. Under
 * ServerSwitching, NewFileSender reports progress per file, which is applied on the UI thread and
 * ends in the same completion method. The allFinished flag links a finished run to the next pick,
 * which then starts from an empty list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using MireRa.CommonUtils;
using MireRa.Core;
using System.Management;
using MireRa.Net;
using MireRa.Model.More;
using System.IO;
using MireRa.CommonUtils.PopWindow;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using MireRa.Model;
using BelraTro.MireRa.Communication.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
    
namespace MireRa.Modules.More
{
    public class SendFileWindowViewModel : ObservableObject
    {
        /// <summary>
        /// Raised at the end of every OnOpenFile call that gets past the online check, whether the
        /// dialog was accepted or cancelled.
        /// </summary>
        public event Action OnChangedOpenFile;
        /// <summary>
        /// The list shown in the window. Finished entries stay in it until OnDel runs, or until the
        /// next accepted pick after a completed run.
        /// </summary>
        FileSendCollectionModel _sendfiledata = new FileSendCollectionModel();
        public FileSendCollectionModel SendFileData
        {
            get { return _sendfiledata; }
            set
            {
                if (_sendfiledata != value)
                {
                    _sendfiledata = value;
                    OnPropertyChanged("SendFileData");
                    Notify("SendFileData");
                }
            }
        }
        /// <summary>
        /// Backs CanOpen, which is the CanExecute of AddFileCommand. It starts true, so files can
        /// be picked before anything else is enabled.
        /// </summary>
        bool canAdd = true;
        public bool CanOpen
        {
            get { return this.canAdd; }
            set
            {
                if (canAdd != value)
                {
                    canAdd = value;
                    OnPropertyChanged("CanOpen");
                    Notify("IsOpen");
                }
            }
        }
        /// <summary>
        /// Backs CanStart, which is the CanExecute of StartCommand. It becomes true only after an
        /// accepted pick.
        /// </summary>
        bool canStart = false;
        public bool CanStart
        {
            get { return this.canStart; }
            set
            {
                if (canStart != value)
                {
                    canStart = value;
                    OnPropertyChanged("CanStart");
                    Notify("IsStart");
                }
            }
        }
        bool canDelete = false;
        public bool CanDelete
        {
            get { return this.canDelete; }
            set
            {
                if (canDelete != value)
                {
                    canDelete = value;
                    OnPropertyChanged("CanDelete");
                    Notify("IsDel");
                }
            }
        }
        bool canStop = false;
        public bool CanStop
        {
            get { return this.canStop; }
            set
            {
                if (canStop != value)
                {
                    canStop = value;
                    OnPropertyChanged("CanStop");
                    Notify("IsStop");
                }
            }
        }
        bool _showStart = true;
        public bool ShowStart
        {
            get { return this._showStart; }
            set
            {
                if (_showStart != value)
                {
                    _showStart = value;
                    OnPropertyChanged("ShowStart");
                    Notify("ShowStart");
                }
            }
        }
        /// <summary>
        /// Set when every listed file is finished. The next accepted pick then clears the list
        /// before adding, and resets this flag.
        /// </summary>
        bool allFinished = false;
        ImageSource _openimg = new BitmapImage(new Uri(@"pack://application:,,,/MireRaApp;component/Images/UpdateIcon/文件激活.png", UriKind.RelativeOrAbsolute));
        public ImageSource OpenImg
        {
            get
            {
                return this._openimg;
            }
            set
            {
                if (_openimg != value)
                {
                    _openimg = value;
                    OnPropertyChanged("OpenImg");
                    Notify("OpenImg");
                }
            }
        }

        FileSendCollectionModel _selectModel;
        public FileSendCollectionModel SelectModel
        {
            get
            {
                return this._selectModel;
            }
            set
            {
                if (_selectModel != value)
                {
                    _selectModel = value;
                    OnPropertyChanged("SelectModel");
                    Notify("SelectModel");
                }
            }
        }


        private DelegateCommand addFileCommand;
        public DelegateCommand AddFileCommand
        {
            get
            {
                return addFileCommand;
            }
            set
            {
                if (object.Equals(addFileCommand, value))
                    return;
                addFileCommand = value;
                OnPropertyChanged("AddFileCommand");
            }
        }
        private DelegateCommand startCommand;
        public DelegateCommand StartCommand
        {
            get
            {
                return startCommand;
            }
            set
            {
                if (object.Equals(startCommand, value))
                    return;
                startCommand = value;
                OnPropertyChanged("StartCommand");
            }
        }
        private DelegateCommand deleteCommand;
        public DelegateCommand DelegateCommand
        {
            get
            {
                return deleteCommand;
            }
            set
            {
                if (object.Equals(deleteCommand, value))
                    return;
                deleteCommand = value;
                OnPropertyChanged("DelegateCommand");
            }
        }
        private DelegateCommand stopCommand;
        public DelegateCommand StopCommand
        {
            get
            {
                return stopCommand;
            }
            set
            {
                if (object.Equals(stopCommand, value))
                    return;
                stopCommand = value;
                OnPropertyChanged("StopCommand");
            }
        }


        public SendFileWindowViewModel()
        {
            // AddFileCommand and StartCommand are gated by CanOpen and CanStart, while the delete
            // and stop commands carry no guard.
            this.AddFileCommand = new DelegateCommand(OnOpenFile, () => CanOpen);
            this.StartCommand = new DelegateCommand(OnStart, () => CanStart);
            this.DelegateCommand = new DelegateCommand(OnDel);
            this.StopCommand = new DelegateCommand(OnStop);

            // The completion handler is only attached to FileSender under CommonProtocol;
            // ServerSwitching reaches completion through the progress handler instead.
            if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.CommonProtocol)
            {
                FileSender.Instance.AllFileSendFinished -= Instance_AllFileSendFinished;
                FileSender.Instance.AllFileSendFinished += new Action(Instance_AllFileSendFinished);
            }
        }

        /// <summary>
        /// True when at least one student in the current class has IsActived set.
        /// </summary>
        private bool StudentOnline()
        {
            if (ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.FirstOrDefault(s => s.IsActived) == null)
            {
                return false;
            }
            return true;
        }

        private void OnOpenFile()
        {
            // The configured limit is in megabytes and is converted to bytes; for example, 100
            // gives 104,857,600.
            int maxSize = AppConfig.FileSendMaximumSize * 1024 * 1024;

            // When no student is active, the dialog is not shown and OnChangedOpenFile is not
            // raised.
            if (ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.FirstOrDefault(s => s.IsActived) == null)
            {
                new MessageWindowAutoHide("当前没有学生在线，请勿使用发送文件功能。", CommonUtils.PopWindow.EMessageType.Info).ShowDialog();
                return;
            }

            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "所有文件|*.*";
            openFileDialog.CheckFileExists = true;
            // Holds only the files accepted by the latest FileOk pass. It is cleared at the start
            // of each pass, so files from a rejected pass do not carry over into the next one.
            FileSendCollectionModel sendModelTmp = new FileSendCollectionModel();//用于临时保存可用的选择
            openFileDialog.FileOk += (o, e) =>
                {
                    // The remaining budget is the limit minus the sizes of files still unfinished
                    // in the list. With a 100 MB limit and 30 MB pending, 70 MB is left. Picking a
                    // 50 MB and a 30 MB file leaves 20 MB after the first and goes below zero on
                    // the second, which rejects the whole selection.
                    double serverAllFileSize = maxSize - SendFileData.Sum(selector => selector.IsFinished ? 0 : selector.FileSize);//本次传送服务器所剩下限
                    sendModelTmp.Clear();
                    foreach (var fileName in openFileDialog.FileNames)
                    {
                        // Paths that no longer exist are skipped, and so is any path already
                        // queued and not yet finished, so the same file is not added twice to a
                        // run.
                        if (!File.Exists(fileName)) continue;
                        if (SendFileData.FirstOrDefault(predicate => !predicate.IsFinished && predicate.FilePath == fileName) != null) continue;
                        FileInfo fi = new FileInfo(fileName);
                        // An empty file, an over-budget file or a file that cannot be opened
                        // rejects the whole selection. Setting e.Cancel keeps the dialog open so
                        // the user can choose again.
                        if (fi.Length == 0)
                        {
                            new MessageWindowAutoHide("请勿选择空文件！", CommonUtils.PopWindow.EMessageType.Error).ShowDialog();
                            e.Cancel = true;
                            return;
                        }
                        // The budget is reduced as each file is counted, so the check applies to
                        // the running total of this selection plus the pending files.
                        if ((serverAllFileSize = serverAllFileSize - fi.Length) < 0)
                        {
                            new MessageWindowAutoHide(string.Format("为了获得更好的传输体验，请不要一次性发送超过{0}M的文件。", AppConfig.FileSendMaximumSize), CommonUtils.PopWindow.EMessageType.Info).ShowDialog();
                            e.Cancel = true;
                            return;
                        }

                        FileSendModel fm = new FileSendModel();
                        fm.FilePath = fileName;
                        // The name is the text after the last backslash. FileType drops the
                        // leading dot of the extension and is empty when the file has no
                        // extension.
                        fm.FileName = fileName.Substring(fileName.LastIndexOf(@"\") + 1);
                        fm.FileSize = fi.Length;
                        fm.FileType = fi.Extension.Length > 0 ? fi.Extension.Substring(1) : string.Empty;
                        // ModifyTime records the time the file was picked as hours, minutes and
                        // seconds, not the file's last write time.
                        fm.ModifyTime = DateTime.Now.ToString("HH:mm:ss");

                        FileStream fs = null;
                        try
                        {
                            // The file is opened for reading with read sharing only to test
                            // access. It is kept only if the open succeeds, and the stream is
                            // closed straight away in finally.
                            fs = File.Open(fm.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                            sendModelTmp.Add(fm);
                        }
                        catch     //如果此文件已经被访问就不可以打开
                        {
                            new MessageWindowAutoHide("您要发送的文件:" + fm.FilePath + "正在使用,请关闭后重试。", CommonUtils.PopWindow.EMessageType.Info).ShowDialog();
                            e.Cancel = true;
                            return;
                        }
                        finally
                        {
                            if (fs != null)
                                fs.Close();
                        }
                    }
                };
            // ShowDialog returns true once the user confirms a selection that FileOk did not
            // cancel. The accepted files are then appended, or they replace the list if the
            // previous run had completed, and starting is enabled.
            if (openFileDialog.ShowDialog().Value)
            {
                if (allFinished)
                {
                    SendFileData.Clear();
                }
                foreach (var nm in sendModelTmp)
                {
                    SendFileData.Add(nm);
                }
                this.CanStart = true;
                this.allFinished = false;
            }

            // The event is copied to a local before the null check, so a handler removed between
            // the check and the call cannot cause a null invocation.
            Action calB;
            if ((calB = OnChangedOpenFile) != null)
            {
                calB();
            }
        }

        private void OnStart()
        {
            // Sending also needs an active student; without one, the button states stay unchanged.
            if (ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.FirstOrDefault(s => s.IsActived) == null)
            {
                new MessageWindowAutoHide("当前没有学生在线，请勿使用发送文件功能。", CommonUtils.PopWindow.EMessageType.Info).ShowDialog();
                return;
            }

            //防止再次发送
            this.CanDelete = true;
            // Besides blocking another start, picking is disabled, stop is enabled and ShowStart
            // is cleared, so the window shows the sending phase.
            this.CanStart = false;
            this.CanOpen = false;
            this.CanStop = true;
            this.ShowStart = false;

            GlobalMethod.UnLockScreen();

            if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.CommonProtocol)
            {
                // Only unfinished files are passed to FileSender, in a new collection. The filter
                // also hides their delete buttons and gives each a fresh Id.
                FileSender.Instance.Start(new FileSendCollectionModel(SendFileData.Where(item =>
                 {
                     if (item.IsFinished) return false;
                     item.ShowDelete = false;
                     item.InvalidateID();          //将以前发送的ID作废
                     return true;
                 })), false);
            }
            else if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.ServerSwitching)
            {
                // The progress handler is removed before it is added, so repeated starts on the
                // shared NewFileSender instance do not deliver each report twice.
                NewFileSender.GetInstance().FileTransferProgressNotify -= SendFileWindowViewModel_FileTransferProgressNotify;
                NewFileSender.GetInstance().FileTransferProgressNotify += SendFileWindowViewModel_FileTransferProgressNotify;

                if (this.SendFileData != null)
                {
                    // Every listed entry adds a file-transfer statistics record, finished or not.
                    // Only unfinished entries get a fresh progress timestamp, a hidden delete
                    // button and a new Id, and they are queued under that Id, which is the key the
                    // progress handler matches on.
                    this.SendFileData.ToList().ForEach((f) =>
                    {
                        GlobalConstantCU.clsassenumerator.Add(ClassroomStatisticsICModuleEnum.文件传输);

                        if (!f.IsFinished)
                        {
                            f.PercentUpdateTime = DateTime.Now;
                            f.ShowDelete = false;
                            f.InvalidateID();

                            // An error while queuing one file is swallowed, so the remaining files
                            // are still queued.
                            try
                            {
                                NewFileSender.GetInstance().AddFileToSendBuffer(f.Id, f.FilePath);
                            }
                            catch
                            {
                            }
                        }
                    });
                }
            }
        }

        private void SendFileWindowViewModel_FileTransferProgressNotify(Dictionary<string, FileTransferProgressInfo> fileTransferInfoDic)
        {
            // Null or empty reports are ignored. The rest is applied through the application
            // dispatcher because the updated models are bound to the window.
            if (fileTransferInfoDic == null || fileTransferInfoDic.Count <= 0) return;

            Application.Current.Dispatcher.BeginInvoke(new Action( ()=>
            {
                foreach (KeyValuePair<string, FileTransferProgressInfo> infoPair in fileTransferInfoDic)
                {
                    string fileLocalManagerID = infoPair.Key;

                    if (string.IsNullOrWhiteSpace(fileLocalManagerID) || infoPair.Value == null || this.SendFileData == null)
                        continue;

                    // Each report is matched to a list entry by the Id given in OnStart; keys with
                    // no matching entry are ignored.
                    FileSendModel currentSendFile = this.SendFileData.FirstOrDefault(f => { return f.Id.Equals(fileLocalManagerID); });

                    if (currentSendFile != null)
                    {
                        // TransferRate is scaled by 100 to a percentage. Speed is the percentage
                        // gained since the last report, converted to bytes of FileSize, then
                        // divided by 1000 and by the elapsed seconds; the gain is floored at 0 and
                        // the seconds at 1. For example, a 2,000,000-byte file going from 10% to
                        // 35% in 5 s gives 25 × 2,000,000 / 100000 / 5 = 100.
                        double percentDetla = Math.Max(infoPair.Value.TransferRate * 100 - currentSendFile.Percent, 0);
                        int seconds = Math.Max(DateTime.Now.Subtract(currentSendFile.PercentUpdateTime).Seconds, 1);

                        currentSendFile.SendSpeed = percentDetla * currentSendFile.FileSize / 100000 / seconds;

                        currentSendFile.Percent = infoPair.Value.TransferRate * 100;
                        currentSendFile.IsFinished = infoPair.Value.IsFinishTransfer;
                        currentSendFile.PercentUpdateTime = DateTime.Now;
                    }
                }

                // Once the collection reports every file finished, the same completion method that
                // the CommonProtocol event uses is run.
                if (this.SendFileData != null && this.SendFileData.IsAllFileFinished)
                {
                    Instance_AllFileSendFinished();
                }
            }));
        }

        private void OnDel()
        {
            // Clears the whole list, finished or not, and returns the buttons to the picking
            // phase.
            SendFileData.Clear();
            this.CanStart = false;
            this.CanDelete = false;
            this.CanOpen = true;
        }

        private void OnStop()
        {
            // Stopping disables stop and re-enables picking; CanStart and ShowStart are not
            // changed here.
            this.CanStop = false;
            this.CanOpen = true;

            // Under CommonProtocol the shared FileSender is stopped, and under ServerSwitching the
            // NewFileSender instance is disposed.
            if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.CommonProtocol)
            {
                FileSender.Instance.Stop();
            }
            else
                if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.ServerSwitching)
                {
                    NewFileSender.DisposeEx();
                }

            // Every entry, including finished ones, is marked unfinished with zero speed. A later
            // start therefore treats all of them as unsent, and the next pick counts them against
            // the size budget.
            foreach (var vm in SendFileData)
            {
                vm.SendSpeed = 0;
                vm.IsFinished = false;
            }
        }



        /// <summary>
        /// Called by FileSender's event under CommonProtocol and by the progress handler under
        /// ServerSwitching. When every entry is finished, which is also true of an empty list, the
        /// buttons return to the picking phase and allFinished makes the next pick start from an
        /// empty list.
        /// </summary>
        public void Instance_AllFileSendFinished()
        {

            if (SendFileData.Count(fsm => fsm.IsFinished) == SendFileData.Count)
            {
                this.allFinished = true;

                CanOpen = true;
                CanStart = false;
                CanStop = false;
                CanDelete = false;
                ShowStart = true;
            }

            // The sender is stopped or disposed whether or not every file finished.
            if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.CommonProtocol)
            {
                FileSender.Instance.Stop();
            }
            else
                if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.ServerSwitching)
                {
                    NewFileSender.DisposeEx();
                }

            // Commands are requeried so that AddFileCommand and StartCommand pick up the changed
            // CanOpen and CanStart values.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
