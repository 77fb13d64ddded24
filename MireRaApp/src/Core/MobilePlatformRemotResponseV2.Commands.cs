/*
 * Carries out commands that arrive from a mobile remote controller on the teacher's board
 * application. These include opening the student work and answer panels, jumping to a board page,
 * inserting uploaded images, driving video, Flash and sound items, zooming an item, reporting PPT
 * page info back, and deciding whether a pen may move the board. Most item commands find their
 * target in Course.Instance by comparing the current board's page GUID and each DesignerItem's ID
 * as strings, then act on that item's content. PPT info is read on a thread-pool worker,
 * serialized as TeacherNotifyCommandData JSON and sent as UTF-8 bytes through
 * MobilePlatformController. The sum and currentPage fields are shared by both PPT senders and are
 * written from those workers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils.PopWindow;
using MireRa.DrawingBoard.BasicElements.FileControls;
using MireRa.DrawingBoard.BasicElements.FileControls.View;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.Model;
using MireRa.Model.Tools;
using MireRa.Modules;
using MireRa.Modules.InterVote;
using MireRa.Modules.Main;
using MireRa.Modules.Minimize;
using MireRa.Modules.WorkShow;
using MireRa.RemoteControl;
using MireRa.RemoteControl.Mark;
//PPT
using MireRa.CommonUtils;
using System.IO;
using System.Windows.Controls;

namespace MireRa.Core
{
    /// <summary>
    /// 实际执行指令
    /// </summary>
    public partial class MobilePlatformRemotResponseV2
    {
        /// <summary>
        /// Static, so a single PPTController created at type initialization is shared by every
        /// instance of this class.
        /// </summary>
        public static PPTController pptControl = new PPTController();

        /// <summary>
        /// 获取标记程序的模式（教师端）
        /// </summary>
        /// <returns></returns>
        private MarkControlerMode GetMarkControlerMode()
        {
            // Both the client and its DataControler must exist; if either is missing the mode
            // falls back to None.
            if (MobilePlatformController.Instance.MarkControlerClient != null
                && MobilePlatformController.Instance.MarkControlerClient.DataControler != null)
            {
                return MobilePlatformController.Instance.MarkControlerClient.DataControler.ControlerMode;
            }
            return MarkControlerMode.None;
        }

        /// <summary>
        /// 友教学第三期改版
        /// 课堂作业
        /// </summary>
        private void Cmd_OpenStuWork()
        {
            GlobalMethod.CloseZoomOutNew();
            // The minimized state is captured before SetWorkShow runs, so the view model knows
            // whether the window was minimized when the command arrived.
            bool IsMin = false;
            if (mainWindow.WindowState == System.Windows.WindowState.Minimized)
            {
                IsMin = true;
            }

            (boardMainView.rightFuncControl.DataContext as RightFuncControlVM).SetWorkShow(IsMin);

            // Echoes the current work state back to the mobile side: question count, selected
            // index, and whether receiving is still open (the negation of IsEndReceive).
            WorkControlViewModel.Instance.NotifyMobileCommand(WorkControlViewModel.Instance.QuestionNum, WorkControlViewModel.Instance.SelectIndex, !WorkControlViewModel.Instance.IsEndReceive);
        }

        /// <summary>
        /// 友教学第三期改版
        /// 课堂回答
        /// </summary>
        private void Cmd_OpenStuAnswer()
        {
            GlobalMethod.CloseZoomOutNew();
            bool IsMin = false;
            if (mainWindow.WindowState == System.Windows.WindowState.Minimized)
            {
                // When minimized, the answer count is sent through the minimized window's
                // screenshot path first, and only then is the window restored, so the count goes
                // out while still in the minimized state.
                SendStuAnswerWhenMinize();
                IsMin = true;
                MinWindow.Default.OnMaximize();
            }
            (boardMainView.rightFuncControl.DataContext as RightFuncControlVM).SetStuAnswer(IsMin);

            StudentAnswerManage.Instance.NotifyMobileCommand(StudentAnswerManage.Instance.CurrentAnswerState);
        }

        /// <summary>
        /// 新版本移动端跳到指定板书
        /// </summary>
        /// <param name="boardId"></param>
        public void Cmd_RemoteSwitchBoard(string boardId)
        {
            GlobalMethod.CloseZoomOutNew();
            // Finds the board whose PageGuid equals the given id; when none matches, the command
            // is silently ignored.
            CourseBoard board = Course.Instance.BoardList.FirstOrDefault(b => b.PageGuid.Equals(boardId));
            if (board != null)
            {
                // Page switching is skipped entirely while an import is in progress.
                if (GlobalConstant.IsImporting)
                    return;
                int index = Course.Instance.BoardList.IndexOf(board);
                if (index >= 0 && index < Course.Instance.BoardList.Count)
                {
                    try
                    {
                        // BoardIndex is compared with the list position plus one. Example: target
                        // at list position 2 gives page 3; with BoardIndex 5 it steps backward
                        // (false) to 3, with BoardIndex 1 it steps forward (true), and when equal
                        // nothing happens.
                        int currIndex = Course.Instance.BoardIndex;
                        //需要往后翻
                        if (currIndex > index + 1)
                        {
                            boardMainView.bottomFuncControl.turnPageControl.RemotoStepToPage(false, index + 1);
                        }
                        else if (currIndex < index + 1)
                        {
                            boardMainView.bottomFuncControl.turnPageControl.RemotoStepToPage(true, index + 1);
                        }
                    }
                    catch (Exception e)
                    {
                        // Paging failures are logged and swallowed, so the remote command never
                        // throws to the caller.
                        Log.Error(e);
                    }
                }
            }
        }

        /// <summary>
        /// Saves each uploaded image and inserts them on the board only when every entry in the
        /// list produced a saved file.
        /// </summary>
        public void Instance_ImageUploaded(List<byte[]> listobj)
        {
            List<DisplayImg> listPath = new List<DisplayImg>();
            for (int i = 0; i < listobj.Count; i++)
            {
                // Null or empty arrays are skipped without adding a path, which later makes the
                // count check fail.
                if (listobj[i] != null && listobj[i].Length > 0)
                {
                    string filePath = boardMainView.ViewModel.Saveimage(listobj[i]);
                    // An empty path from Saveimage stops the loop, leaving the remaining images
                    // unsaved.
                    if (String.IsNullOrEmpty(filePath))
                        break;
                    listPath.Add(new DisplayImg() { Path = filePath });
                }
            }
            // Example: three arrays with one empty yields two paths, 2 ≠ 3, so nothing is inserted
            // even though two files were saved.
            if (listPath.Count > 0 && listPath.Count == listobj.Count)
            {
                // Insertion is queued onto the view's dispatcher without waiting, because the
                // upload may arrive off the UI thread.
                boardMainView.Dispatcher.BeginInvoke((Action)delegate
                {
                    boardMainView.ViewModel.InsertImageList(listPath, SourceCategory.Mobile);
                });
            }
            // The caller's list is emptied whatever the outcome; listPath is a separate list, so
            // the queued insertion is unaffected.
            listobj.Clear();
        }

        #region 语文备课系统
        //声音&视频代码
        //控制视频播放
        public void ControlVideo(string _selfId, string _boardId, int FlagState)
        {
            // Commands aimed at any board other than the current one are ignored.
            if (Course.Instance.CurrentBoard.PageGuid.ToString() == _boardId)
            {
                DesignerItem designerItem = Course.Instance.CurrentBoard.DesingerCanvas.Children.OfType<DesignerItem>().
                    FirstOrDefault(item => item.ID.ToString() == _selfId);
                if (designerItem == null)
                    return;
                if (designerItem.ChildTypeExtend == DesignerItemType.Video)
                {
                    // If the Video item does not hold a VideoDisplayer, the command is dropped.
                    if (!(designerItem.Content is VideoDisplayer)) return;
                    VideoDisplayer VV = designerItem.Content as VideoDisplayer;
                    if (VV == null)
                        return;
                    Course.Instance.CurrentBoard.DesingerCanvas.SelectionService.ClearSelection();
                    Course.Instance.CurrentBoard.DesingerCanvas.SetItemTop(designerItem);
                    Course.Instance.CurrentBoard.DesingerCanvas.BringToFront_Executed(null, null);
                    // Any other video in full screen is taken out of it before this video is acted
                    // on.
                    VV.ExitFullScreenOtherVideo();
                    switch (FlagState)
                    {
                        case 1://播放
                            // Play and pause are only issued when the player is not already in
                            // that state.
                            if (VV.playerStatus != PlayerStatus.Play)
                                VV.wmPlay();
                            break;
                        case 2://暂停
                            if (VV.playerStatus != PlayerStatus.Pause)
                                VV.wmPause();
                            break;
                        case 3://停止
                            VV.wmStop();
                            break;
                        case 4://还原
                            VV.ExitFullScreen();
                            break;
                        case 5://最大化
                            VV.FullScreen(false);
                            break;
                        case 6://静音设置
                            if (VV.videoDisplayerData == null)
                                return;
                            // In full screen the mute toggle goes to the full-screen player's own
                            // mPlayer, otherwise to the embedded player.
                            if (VV.videoDisplayerData.isFullScreen && null != VV.videoFullScreen && null != VV.videoFullScreen.mPlayer)
                                VV.videoFullScreen.mPlayer.wmChangeSilent();
                            else
                                VV.wmChangeSilent();
                            break;
                        case 7://截图
                            VV.ShotButton_OnClick(null, null);
                            // The item is raised to the top again after the screenshot.
                            Course.Instance.CurrentBoard.DesingerCanvas.SetItemTop(designerItem);
                            break;
                    }
                }
                else if (designerItem.ChildTypeExtend == DesignerItemType.Flash)
                {
                    Course.Instance.CurrentBoard.DesingerCanvas.SelectionService.ClearSelection();
                    Course.Instance.CurrentBoard.DesingerCanvas.SelectionService.SelectItem(designerItem);
                    Course.Instance.CurrentBoard.DesingerCanvas.BringToFront_Executed(null, null);
                    if (designerItem.Content is FlashDisplayer)
                    {
                        FlashDisplayer flashDisplayer = designerItem.Content as FlashDisplayer;
                        // Full screen is always exited before the switch, so case 5 maximizes from
                        // the normal state and case 4 repeats an exit already done.
                        flashDisplayer.VM.ExitFullScreenCommand.Execute(null);
                        switch (FlagState)
                        {
                            case 1://播放
                                flashDisplayer.PlayOrStopByRemote(true);
                                break;
                            case 3://停止
                                flashDisplayer.PlayOrStopByRemote(false);
                                break;
                            case 4://还原
                                flashDisplayer.VM.ExitFullScreenCommand.Execute(null);
                                break;
                            case 5://最大化
                                flashDisplayer.VM.FullScreenCommand.Execute(flashDisplayer);
                                break;
                            case 6://静音设置
                                flashDisplayer.btnSilent_Click(null, null);
                                break;
                        }
                    }
                    else
                    {
                        // When the Flash item's content is not a FlashDisplayer, the board-level
                        // FlashDisplayer helpers below are used instead; pause (2) has no Flash
                        // handling.
                        switch (FlagState)
                        {
                            case 1://播放
                                PlayFlash();
                                break;
                            case 3://停止
                                StopFlash();
                                break;
                            case 4://还原
                                RestoreFlash();
                                break;
                            case 5://最大化
                                MaximizeFlash();
                                break;
                            case 6://静音设置
                                SettingVoiceFlash();
                                break;
                        }
                    }
                }
                else if (designerItem.ChildTypeExtend == DesignerItemType.Sound)
                {
                    SoundDisplayer ss = designerItem.Content as SoundDisplayer;
                    Course.Instance.CurrentBoard.DesingerCanvas.SelectionService.ClearSelection();
                    Course.Instance.CurrentBoard.DesingerCanvas.SetItemTop(designerItem);
                    Course.Instance.CurrentBoard.DesingerCanvas.BringToFront_Executed(null, null);
                    switch (FlagState)
                    {
                        // Play and pause both call PlayMethod, so the sound item decides the
                        // resulting state itself.
                        case 1://播放
                        case 2://暂停
                            ss.PlayMethod();
                            break;
                        case 6://静音设置
                        case 7://静音设置
                            // Codes 6 and 7 both flip the volume button's checked state.
                            ss.BtnVolume.IsChecked = !ss.BtnVolume.IsChecked;
                            break;
                    }
                }
            }
        }

        public void PlayFlash()
        {
            Course.Instance.CurrentBoard.FlashDisplayer.PlayOrStopByRemote(true);
        }

        public void StopFlash()
        {
            Course.Instance.CurrentBoard.FlashDisplayer.PlayOrStopByRemote(false);
        }

        /// <summary>
        /// Toggles full screen; entering it records the normal size, parent item and media source,
        /// which RestoreFlash reads back later.
        /// </summary>
        public void MaximizeFlash()
        {
            FlashDisplayer fd = Course.Instance.CurrentBoard.FlashDisplayer;
            if (!fd.VM.IsFullScreen)
            {
                fd.VM.IsFullScreen = true;
                fd.VM.NormalScreenHeight = fd.Height;
                fd.VM.NormalScreenWidth = fd.Width;
                fd.VM.NormalScreenParent = fd.Parent as DesignerItem;
                // The media source is stored in the parent item's Tag so it can be recovered after
                // the displayer leaves that item.
                fd.VM.NormalScreenParent.Tag = fd.MediaSource;
            }
            else
            {
                fd.VM.IsFullScreen = false;
            }
        }

        /// <summary>
        /// Moves the displayer out of the board's MainGrid back into its parent item and restores
        /// the size saved by MaximizeFlash; does nothing when the board has no FlashDisplayer.
        /// </summary>
        public void RestoreFlash()
        {
            if (Course.Instance.CurrentBoard.FlashDisplayer != null)
            {
                Course.Instance.CurrentBoard.FlashDisplayer.VM.IsFullScreen = false;
                Course.Instance.CurrentBoard.MainGrid.Children.Remove(Course.Instance.CurrentBoard.FlashDisplayer);
                Course.Instance.CurrentBoard.FlashDisplayer.ParentItem.Content = Course.Instance.CurrentBoard.FlashDisplayer;
                Course.Instance.CurrentBoard.FlashDisplayer.Height = Course.Instance.CurrentBoard.FlashDisplayer.VM.NormalScreenHeight;
                Course.Instance.CurrentBoard.FlashDisplayer.Width = Course.Instance.CurrentBoard.FlashDisplayer.VM.NormalScreenWidth;
            }
        }

        public void SettingVoiceFlash()
        {
            FlashDisplayer fd = Course.Instance.CurrentBoard.FlashDisplayer;
            if (fd != null)
            {
                fd.btnSilent_Click(null, null);
            }
        }
        #endregion

        #region 主屏控制缩放
        /// <summary>
        /// 主屏控制缩放
        /// </summary>
        /// <param name="_boardId"></param>
        /// <param name="_selfId"></param>
        public void ZoomOut(string _boardId, string _selfId)
        {
            // Uses the same board and item matching as ControlVideo and hands the found item to
            // the item tool view model's zoom.
            if (Course.Instance.CurrentBoard.PageGuid.ToString() == _boardId)
            {
                DesignerItem item = Course.Instance.CurrentBoard.DesingerCanvas.Children.OfType<DesignerItem>().
                    FirstOrDefault(i => i.ID.ToString() == _selfId);
                if (item == null)
                    return;
                (boardMainView.designitemToolControl.DataContext as DesignitemToolControlViewModel).ZoomOut(item);
            }
        }

        public void CloseZoomOut()
        {
            (boardMainView.designitemToolControl.DataContext as DesignitemToolControlViewModel).zo_OnClosePreview();
        }
        #endregion

        /// <summary>
        /// 最小化发送学生答题数
        /// </summary>
        public void SendStuAnswerWhenMinize()
        {
            // preStuAnswermD5Hash is passed by ref, so OnScreenshot can read and replace the hash
            // kept between calls.
            MinWindow.Default.OnScreenshot(1, ref preStuAnswermD5Hash);
        }

        public string preStuAnswermD5Hash;

        //获取ppt文件总数和当前页    加上执行指令0 1 2 3 以判断是否时ppt
        private void SendPPTInfo(PPTController pptControl, int i)
        {
            // Page reads run on a thread-pool worker, so the 1-second wait does not block the
            // caller.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    sum = pptControl.GetPageCount();
                    currentPage = pptControl.GetCurrentPageNum();
                    // A single retry after one second covers the first call, when the page count
                    // or current page may still read as 0.
                    if (sum == 0 || currentPage == 0)//第一次进来可能获取不到后台的总页数和当前页
                    {
                        Thread.Sleep(1000);
                        sum = pptControl.GetPageCount();
                        currentPage = pptControl.GetCurrentPageNum();
                    }
                    // OperType carries the caller's operation code through unchanged so the mobile
                    // side can tell which action triggered the report.
                    string pptcommanddata = JsonHelper.Serialize(new TeacherNotifyCommandData()
                    {
                        Command = TeacherNotifyOperType.NotifyPPTInfo,
                        CommandParams = new
                        {
                            Count = sum,
                            PageNum = currentPage,
                            OperType = i,
                        }
                    });
                    MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(pptcommanddata), true);

                }
                catch (Exception ex)
                {
                    Log.Error("PPT返回信息：", ex);
                }
            });
        }
        /// <summary>
        /// Shared by SendPPTInfo and SendPPTInfoNew and written from worker threads.
        /// </summary>
        private int sum;
        private int currentPage;

        /// <summary>
        /// ppt路径改版标识
        /// </summary>
        /// <param name="pptControl"></param>
        /// <param name="i"></param>
        private void SendPPTInfoNew(PPTController pptControl, int i)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    sum = pptControl.GetPageCount();
                    currentPage = pptControl.GetCurrentPageNum();
                    int n = 0;
                    // Retries up to three times, one second apart: n reaches 3 on the third pass
                    // and the loop breaks, so at most about 3 seconds are spent waiting.
                    while (sum == 0 || currentPage == 0)//第一次进来可能获取不到后台的总页数和当前页
                    {
                        n++;
                        Thread.Sleep(1000);
                        sum = pptControl.GetPageCount();
                        currentPage = pptControl.GetCurrentPageNum();
                        if (n > 2)
                        {
                            break;
                        }
                    }
                    // When both values are still 0 and the refreshed list shows any PPT, the
                    // operation is marked as 4.
                    if (sum == 0 && currentPage == 0)
                    {
                        pptControl.RefreshPPTList();
                        if (pptControl.PPTList_Show.Count > 0)
                        {
                            i = 4;
                        }
                    }
                    // Any operation other than 1 refreshes the list again, including one just set
                    // to 4, and becomes 4 if any PPT is shown.
                    if (i != 1) //不是播放操作  强制刷新文件路径，否则切换课件时候会导致pptList_Show 没有更新
                    {
                        pptControl.RefreshPPTList();
                        if (pptControl.PPTList_Show.Count > 0)
                        {
                            i = 4;//标识改版后PPT播放
                        }
                    }

                    // Example: sum 10 and currentPage 12 jumps to page 1 through
                    // PPTController.Instance, not the passed controller, and returns without
                    // sending any report.
                    if (currentPage > sum && currentPage != 0 && sum != 0)   //当前话语超过页数的 跳到第一页
                    {
                        try
                        {
                            PPTController.Instance.GoToPage(1);
                            currentPage = 1;
                        }
                        catch (Exception ex)
                        {
                            Log.Error("跳到指定页PPT错误信息：", ex);
                        }
                        return;
                    }

                    string pptcommanddata = JsonHelper.Serialize(new TeacherNotifyCommandData()
                    {
                        Command = TeacherNotifyOperType.NotifyPPTInfoNew,
                        CommandParams = new
                        {
                            Count = sum,
                            PageNum = currentPage,
                            OperType = i,
                        }
                    });
                    // The outgoing JSON is logged before it is sent.
                    Log.Info(pptcommanddata);
                    MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(pptcommanddata), true);

                }
                catch (Exception ex)
                {
                    Log.Error("PPT返回信息：", ex);
                }
            });
        }

        /// <summary>
        /// 蓝牙笔控制画板切换指令
        /// <returns>是否允许移动板书</returns>
        /// </summary>
        public bool BluePenSwitchBoardCmd()
        {
            // Asks which mutual-function module currently has its network started.
            var mutuModule = MutualFuncHelper.Instance.GetCurrentNetStartModule();
            // 课堂回执已经开启时，移动板书不能执行！
            if (mutuModule != null &&
                mutuModule.FuncModule == MutualFuncModule.StudentAnswer &&
                mutuModule.IsNetStart)
            {
                // When student answer collection is running, a modal auto-hiding message names the
                // module, and the caller gets false.
                var tipWindow = new MessageWindowAutoHide(

                    string.Format("请结束{0}后再进行书写！", MutualFuncHelper.Instance.GetModuleName(mutuModule.FuncModule)),

                    EMessageType.Informational);

                // ShowDialog blocks until the message closes, so the false result returns only
                // after that.
                tipWindow.ShowDialog();
                return false;
            }
            return true;
        }
    }
}
