/*
 * Sends exam data through a FileSender created once by Start. Send queues every item and starts a
 * timer that polls the sender's per-file progress every IntervalOfUpdate milliseconds. Each tick
 * copies that table under the lock and reports it. When every entry has reached 1, the timer is
 * dropped and both finish events are raised outside the lock. Start also opens a UDP socket whose
 * port is published as FeedbackPort. Stop disposes the timer, the sender and the socket, after
 * which Start can run again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MireRa.NetTask
{
    /// <summary>
    /// 要发送的考试数据（内存中的数据包）
    /// </summary>
    public class ExamData
    {
        public ExamData()
        {
            // Each instance gets a fresh id written as 32 hex digits without hyphens (the "N"
            // format).
            Id = Guid.NewGuid().ToString("N");
        }

        public string Id { get; set; }

        public string DataTitle { get; set; }

        public byte[] DataContent { get; set; }
    }

    /// <summary>
    /// 要发送的试卷包文件
    /// </summary>
    public class ExamFileSendDataInfo
    {
        public ExamFileSendDataInfo(string filePath)
        {
            FilePath = filePath;
            Title = Path.GetFileNameWithoutExtension(filePath);
        }

        public string FilePath { get; private set; }

        public string Title { get; set; }

        /// <summary>
        /// 试卷的标识（由调用者设置）
        /// </summary>
        public string MD5InHex { get; set; }
    }

    /// <summary>
    /// 考试数据发送器：用组播文件发送器（普轮+补报）把数据包发给终端，每 IntervalOfUpdate 毫秒报告各文件进度（0~1），
    /// 全部发出后先报 AllDataSendFinished 再报 FileSendFinished。终端的接收回执发到 FeedbackPort。
    /// </summary>
    public class ExamSender
    {
        private readonly object syncRoot = new object();
        private FileSender fileSender;
        private UdpClient feedbackClient;
        private Timer monitorTimer;
        private string sendingTitle;

        public event Action<Dictionary<byte, double>> FileSendProgressUpdated;

        public event Action<string> FileSendFinished;

        public event EventHandler AllDataSendFinished;

        /// <summary>
        /// 进度报告间隔（毫秒）
        /// </summary>
        public int IntervalOfUpdate { get; set; } = 300;

        public IEnumerable<ushort> FixRecvPorts
        {
            get { return fileSender == null ? new ushort[0] : fileSender.FixRecvPorts; }
        }

        public ushort FeedbackPort { get; private set; }

        public void Start(string playIp, ushort playPort, string fixIp, ushort fixPort, int intervalOfSend, int intervalOfFix)
        {
            lock (syncRoot)
            {
                // A second Start while running is ignored, even with different addresses, so call
                // Stop first to change them.
                if (fileSender != null)
                    return;
                fileSender = new FileSender();
                fileSender.Start(playIp, playPort, fixIp, fixPort, intervalOfSend, intervalOfFix);
                IPAddress hostAddress;
                if (!IPAddress.TryParse(GlobalNetworkParameter.HostIpInUse, out hostAddress))
                    hostAddress = IPAddress.Any;
                feedbackClient = new UdpClient(new IPEndPoint(hostAddress, 0));
                // Port 0 lets the system choose the port, which is read back after binding.
                FeedbackPort = (ushort)((IPEndPoint)feedbackClient.Client.LocalEndPoint).Port;
            }
        }

        public void Send(List<ExamData> dataList)
        {
            lock (syncRoot)
            {
                if (fileSender == null || dataList == null || dataList.Count == 0)
                    return;
                foreach (var data in dataList)
                    fileSender.PostData(data.DataContent);
                // The title reported at the end comes from the first item only. For example,
                // sending papers A and B reports A.
                StartMonitor(dataList[0].DataTitle);
            }
        }

        public void Send(List<ExamFileSendDataInfo> fileList)
        {
            lock (syncRoot)
            {
                if (fileSender == null || fileList == null || fileList.Count == 0)
                    return;
                foreach (var file in fileList)
                    fileSender.PostData(file.FilePath);
                StartMonitor(fileList[0].Title);
            }
        }

        private void StartMonitor(string title)
        {
            sendingTitle = title;
            // Calling Send again restarts the polling and replaces the title that will be
            // reported.
            if (monitorTimer != null)
                monitorTimer.Dispose();
            monitorTimer = new Timer(Monitor, null, IntervalOfUpdate, IntervalOfUpdate);
        }

        private void Monitor(object state)
        {
            Dictionary<byte, double> progress = new Dictionary<byte, double>();
            bool allSent;
            lock (syncRoot)
            {
                if (fileSender == null || monitorTimer == null)
                    return;
                fileSender.DicFileProcess.Foreach((key, value) =>
                {
                    progress[key] = value;
                    return true;
                });
                // allSent stays false when the table is empty, so nothing counts as finished
                // before any file appears. For example, {1: 1.0, 2: 0.6} is not finished, but {1:
                // 1.0, 2: 1.0} is.
                allSent = progress.Count > 0;
                foreach (var value in progress.Values)
                    allSent &= value >= 1;
                if (allSent)
                {
                    // The timer is cleared under the lock, so a tick that is already queued
                    // returns at the null check and the finish events fire only once per batch.
                    monitorTimer.Dispose();
                    monitorTimer = null;
                }
            }
            // Events are raised outside the lock, so handlers can call Send or Stop without
            // deadlocking. They run on a thread-pool timer thread.
            FileSendProgressUpdated?.Invoke(progress);
            if (allSent)
            {
                AllDataSendFinished?.Invoke(this, EventArgs.Empty);
                FileSendFinished?.Invoke(sendingTitle);
            }
        }

        public void Stop()
        {
            lock (syncRoot)
            {
                if (monitorTimer != null)
                {
                    monitorTimer.Dispose();
                    monitorTimer = null;
                }
                if (fileSender != null)
                {
                    fileSender.Stop();
                    fileSender = null;
                }
                if (feedbackClient != null)
                {
                    feedbackClient.Close();
                    feedbackClient = null;
                }
            }
        }
    }
}
