/*
 * Checks two classroom network jobs against the real machine, plus one recorder check. Starting
 * the network must pick one of this machine's unicast addresses, and the command multicast group's
 * address must carry that address's last octet. A lock-screen command from the UDP command sender
 * must reach a socket joined to that group on loopback. Both network tests save
 * GlobalNetworkParameter.HostIpInUse first and restore it in finally, because it is static state
 * that other tests also read. The recorder test asserts that the microphone lookup returns an
 * empty string.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Toolkit.Encrypt;
using MireRa.CommonUtils;
using MireRa.Net;
using MireRa.NetTask;
using Xunit;

namespace MireRa.Tests
{
    public class ClassroomJobsTests
    {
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
            // Saved so the shared host address goes back to its old value whether or not the
            // asserts pass.
            var hostIp = GlobalNetworkParameter.HostIpInUse;
            try
            {
                // Cleared so Startup has to choose an address itself instead of keeping one left
                // by another test.
                GlobalNetworkParameter.HostIpInUse = string.Empty;
                Assert.True(NetStartHelper.Startup());
                string ip = GlobalNetworkParameter.HostIpInUse;
                // The chosen address must be a unicast address of one of this machine's
                // interfaces.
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
            // Set before NetAddress.CommandGroupIp is read below, since the previous test shows
            // that address follows the host's last octet.
            GlobalNetworkParameter.HostIpInUse = IPAddress.Loopback.ToString();
            var student = new UdpClient();
            try
            {
                // ReuseAddress lets this socket bind the command port even if another socket on
                // the machine already holds it.
                student.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                student.Client.Bind(new IPEndPoint(IPAddress.Any, NetAddress.CommandGroupPort));
                // The membership is made on the loopback interface, where the sender's traffic
                // goes when the host address is loopback.
                student.JoinMulticastGroup(IPAddress.Parse(NetAddress.CommandGroupIp), IPAddress.Loopback);
                // With a five-second timeout, Receive throws instead of hanging when no command
                // arrives.
                student.Client.ReceiveTimeout = 5000;

                var sender = UdpCommandSender.Instance;
                sender.Start(NetAddress.CommandGroupIp, NetAddress.CommandGroupPort, 1000);
                sender.Send(new LockScreenCommand { SwitchStatus = InteractiveSwitch.On, CommandTargetType = CommandTargetType.All });

                TeacherCommandData got = null;
                // Loops until a decrypted datagram carries the lock-screen command switched on;
                // any other datagram is skipped, and each Receive waits up to the timeout.
                while (got?.LockScreenCommand?.SwitchStatus != InteractiveSwitch.On)
                {
                    IPEndPoint from = null;
                    var data = student.Receive(ref from);
                    if (data[0] == (byte)'{') continue; // the plain copy; students read the encrypted one
                    // Each encrypted datagram is XOR-decrypted, decoded as GB2312 text and parsed
                    // as JSON into TeacherCommandData.
                    got = JsonHelper.DeSerialize<TeacherCommandData>(Encoding.GetEncoding("GB2312").GetString(EnXOREncryptAndDecryptHelper.Decrypt(data)));
                }
                // Comparing the sequence number and the whole serialized form shows the student
                // got exactly the TeacherCommandData the sender built, not just any command with
                // the same switch.
                Assert.Equal(sender.TeacherCommandData.CommandSequentialNumber, got.CommandSequentialNumber);
                Assert.Equal(CommandTargetType.All, got.LockScreenCommand.CommandTargetType);
                Assert.Equal(JsonHelper.Serialize(sender.TeacherCommandData), JsonHelper.Serialize(got));
            }
            finally
            {
                // The singleton sender is disposed in finally so a later test starts a fresh one;
                // the student socket and host address are restored after it.
                UdpCommandSender.Dispose();
                student.Close();
                GlobalNetworkParameter.HostIpInUse = hostIp;
            }
        }
    }
}
