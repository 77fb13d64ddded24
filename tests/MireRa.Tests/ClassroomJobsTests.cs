using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Toolkit.Encrypt;
using MireRa.CommonUtils;
using MireRa.Ipc;
using MireRa.Net;
using MireRa.NetTask;
using Xunit;

namespace MireRa.Tests
{
    public class ClassroomJobsTests
    {
        private class Observer : IIpcObserver
        {
            public readonly BlockingCollection<(IpcCommandType, string)> Got = new BlockingCollection<(IpcCommandType, string)>();
            public IpcModuleType IpcModuleType => IpcModuleType.录课;
            public void IpcNotify(IpcCommandType commandType, byte[] messageByte)
                => Got.Add((commandType, messageByte == null ? null : Encoding.UTF8.GetString(messageByte)));
        }

        // RecordTool itself holds a WPF MediaPlayer field and can't be loaded under Mono, so its steps are taken here:
        // it registers on IpcChannelServer for 录课 and PipeSendCmd("Stop") sends 录课_停止录制; the recorder
        // (004 RecorderTool) registers an IpcChannelClient and answers 录课_保存成功, which RecordTool.IpcNotify awaits.
        // The IPC singletons can't restart once stopped (IpcTests stops them), so this runs in an AppDomain of its own.
        [Fact]
        public void RecorderReceivesStopAndAnswersSaved()
        {
            var domain = AppDomain.CreateDomain("recorder", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(StopAndSave);
                Assert.Equal("录课_停止录制 a;b / 录课_保存成功", domain.GetData("result"));
            }
            finally { AppDomain.Unload(domain); }
        }

        private static void StopAndSave()
        {
            var tool = new Observer();
            var recorder = new Observer();
            IpcChannelServer.Register(tool);
            try
            {
                if (!TcpServer.Instance.BindTask.Wait(15000)) return;
                IpcChannelClient.Register(recorder);
                IpcChannelServer.SendMessage(IpcCommandType.录课_停止录制, "a;b");
                if (!recorder.Got.TryTake(out var stop, 5000)) return;
                IpcChannelClient.SendMessage(IpcCommandType.录课_保存成功);
                if (!tool.Got.TryTake(out var saved, 5000)) return;
                AppDomain.CurrentDomain.SetData("result", $"{stop.Item1} {stop.Item2} / {saved.Item1}");
            }
            finally
            {
                MireRa.Ipc.TcpClient.Instance.DisConnect();
                TcpServer.Instance.Stop();
            }
        }

        // The board's opening runs NetStartHelper first: the classroom takes an address of this machine, and the
        // multicast groups the students join carry its last octet.
        [Fact]
        public void RecorderFindsNoMicrophoneWithoutFFmpeg()
        {
            // RecordTool.CheckAudioDevice asks before it launches the recorder; ffmpeg.exe does not ship here.
            Assert.Equal("", FFmpegTool.GetInVoiceName());
        }

        [Fact]
        public void ClassroomStartTakesAnAddressOfThisMachineForItsGroups()
        {
            var hostIp = GlobalNetworkParameter.HostIpInUse;
            try
            {
                GlobalNetworkParameter.HostIpInUse = string.Empty;
                Assert.True(NetStartHelper.Startup());
                string ip = GlobalNetworkParameter.HostIpInUse;
                Assert.Contains(ip, System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address.ToString()));
                Assert.Equal(ip.Split('.')[3], NetAddress.CommandGroupIp.Split('.')[2]);
            }
            finally
            {
                GlobalNetworkParameter.HostIpInUse = hostIp;
            }
        }

        // With no network the program runs on loopback (NetStartHelper), so the command group is joined there.
        [Fact]
        public void LockScreenCommandReachesStudent()
        {
            var hostIp = GlobalNetworkParameter.HostIpInUse;
            GlobalNetworkParameter.HostIpInUse = IPAddress.Loopback.ToString();
            var student = new UdpClient();
            try
            {
                student.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                student.Client.Bind(new IPEndPoint(IPAddress.Any, NetAddress.CommandGroupPort));
                student.JoinMulticastGroup(IPAddress.Parse(NetAddress.CommandGroupIp), IPAddress.Loopback);
                student.Client.ReceiveTimeout = 5000;

                var sender = UdpCommandSender.Instance;
                sender.Start(NetAddress.CommandGroupIp, NetAddress.CommandGroupPort, 1000);
                sender.Send(new LockScreenCommand { SwitchStatus = InteractiveSwitch.On, CommandTargetType = CommandTargetType.All });

                TeacherCommandData got = null;
                while (got?.LockScreenCommand?.SwitchStatus != InteractiveSwitch.On)
                {
                    IPEndPoint from = null;
                    var data = student.Receive(ref from);
                    if (data[0] == (byte)'{') continue; // the plain copy; students read the encrypted one
                    got = JsonHelper.DeSerialize<TeacherCommandData>(Encoding.GetEncoding("GB2312").GetString(EnXOREncryptAndDecryptHelper.Decrypt(data)));
                }
                Assert.Equal(sender.TeacherCommandData.CommandSequentialNumber, got.CommandSequentialNumber);
                Assert.Equal(CommandTargetType.All, got.LockScreenCommand.CommandTargetType);
                Assert.Equal(JsonHelper.Serialize(sender.TeacherCommandData), JsonHelper.Serialize(got));
            }
            finally
            {
                UdpCommandSender.Dispose();
                student.Close();
                GlobalNetworkParameter.HostIpInUse = hostIp;
            }
        }
    }
}
