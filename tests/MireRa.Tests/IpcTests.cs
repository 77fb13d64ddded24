/*
 * Tests the IPC layer. It covers the byte layout of the Proto read/write streams, a command
 * exchange between IpcChannelServer and IpcChannelClient over the TcpServer singleton, the relay
 * server echoing frames, and an integration command reaching a board action. Tests that start
 * IpcServer run in their own AppDomain, because it shares the TcpServer singleton, and they pass
 * results back through domain data. Frames read by hand are a 4-byte big-endian length followed by
 * UTF-8 bytes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using MireRa.Core;
using MireRa.Ipc;
using Newtonsoft.Json;
using Xunit;

namespace MireRa.Tests
{
    public class IpcTests
    {
        /// <summary>
        /// Collects each notification as a command type plus UTF-8 text (null when no bytes came)
        /// in a blocking collection, so tests can wait for it with a timeout.
        /// </summary>
        private class Observer : IIpcObserver
        {
            public readonly BlockingCollection<(IpcCommandType, string)> Got = new BlockingCollection<(IpcCommandType, string)>();

            public IpcModuleType IpcModuleType => IpcModuleType.录课;

            public void IpcNotify(IpcCommandType commandType, byte[] messageByte)
                => Got.Add((commandType, messageByte == null ? null : Encoding.UTF8.GetString(messageByte)));
        }

        [Fact]
        public void ProtoStreamsRoundTripEveryFieldType()
        {
            var bytes = ProtoWriteStream.CombineDataAsync((short)-2, 70000, 1L << 40, true, "课堂").Result;

            // short 2 + int 4 + long 8 + bool 1 + string (4-byte length + 6 UTF-8 bytes)
            Assert.Equal(25, bytes.Length);
            // The stream carries no field tags (the 25 bytes are just the values), so reads must
            // follow the write order exactly.
            var reader = new ProtoReadStream(bytes);
            Assert.Equal((short)-2, reader.ReadInt16());
            Assert.Equal(70000, reader.ReadInt32());
            Assert.Equal(1L << 40, reader.ReadLong());
            Assert.True(reader.ReadBoolean());
            Assert.Equal("课堂", reader.ReadString());
        }

        [Fact]
        public void ProtoReadStreamStaysAlignedAfterEmptyBytesAndBoolList()
        {
            // An empty byte array is its 4-byte zero length alone.
            var reader = new ProtoReadStream(ProtoWriteStream.CombineDataAsync(new byte[0], 7).Result);
            // The zero length reads back as null, not as an empty array, and the following int is
            // still read from the right offset.
            Assert.Null(reader.ReadBytes());
            Assert.Equal(7, reader.ReadInt32());

            // A list is its byte length, then the items; here three one-byte bools, then an int.
            reader = new ProtoReadStream(new byte[] { 0, 0, 0, 3, 1, 0, 1, 0, 0, 0, 9 });
            // Traced: length 0,0,0,3 gives three bytes, read as true, false and true; the trailing
            // 0,0,0,9 is the int 9.
            Assert.Equal(new List<bool> { true, false, true }, reader.ReadList(typeof(bool), () => reader.ReadBoolean()));
            Assert.Equal(9, reader.ReadInt32());
        }

        [Fact]
        public void ChannelClientAndServerExchangeCommands()
        {
            var server = new Observer();
            var client = new Observer();
            IpcChannelServer.Register(server);
            // Waits up to 15 seconds for the server to bind before the client connects.
            Assert.True(TcpServer.Instance.BindTask.Wait(15000));
            try
            {
                IpcChannelClient.Register(client);
                Assert.True(IpcChannelClient.IsConnected);

                IpcChannelClient.SendMessage(IpcCommandType.录课_开始录制通知);
                Assert.True(server.Got.TryTake(out var started, 5000));
                // A message sent without a payload arrives with null text.
                Assert.Equal((IpcCommandType.录课_开始录制通知, (string)null), started);

                IpcChannelServer.SendMessage(IpcCommandType.录课_停止录制, "a.mp4;b.mp4");
                Assert.True(client.Got.TryTake(out var stop, 5000));
                // The reverse direction, server to client; the payload arrives as the same string.
                Assert.Equal((IpcCommandType.录课_停止录制, "a.mp4;b.mp4"), stop);
            }
            finally
            {
                // Disconnects and stops both singletons so another test can use the port again.
                MireRa.Ipc.TcpClient.Instance.DisConnect();
                TcpServer.Instance.Stop();
            }
            // Keeps both observers reachable through the whole exchange.
            GC.KeepAlive(server);
            GC.KeepAlive(client);
        }

        [Fact]
        public void RelayServerEchoesToEveryClient()
        {
            // The relay shares the TcpServer singleton with IpcChannelServer, so it runs in a domain of its own.
            var domain = AppDomain.CreateDomain("relay", null, AppDomain.CurrentDomain.SetupInformation);
            // The lambda runs inside the new domain; a timeout there becomes an exception that
            // surfaces from DoCallBack.
            domain.DoCallBack(() => { if (!IpcServer.Start().Wait(15000)) throw new TimeoutException(); });
            try
            {
                using (var a = Connect())
                using (var b = Connect())
                {
                    // Only b sends, yet the same frame is read from both a and b, so the relay
                    // echoes to the sender too.
                    new ClientInfo { Socket = b }.Send(Encoding.UTF8.GetBytes("hello"));

                    Assert.Equal("hello", ReadFrame(a));
                    Assert.Equal("hello", ReadFrame(b));
                }
            }
            finally
            {
                // Stops the relay inside the domain that started it, where that domain's singleton
                // lives.
                domain.DoCallBack(() => IpcServer.Stop());
            }
        }

        // IpcIntegration.Execute sends nothing without its key server's authorization, so the SDK's message is fired
        // here as Execute sends it; the board's dispatch runs the action the board registered for the value.
        [Fact]
        public void IntegrationCommandReachesTheBoardAction()
        {
            var domain = AppDomain.CreateDomain("integration", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(ExecuteUndo);
                // ExecuteUndo stores the action name only on success; otherwise GetData returns
                // null and this assert fails.
                Assert.Equal("撤销", domain.GetData("result"));
            }
            finally { AppDomain.Unload(domain); }
        }

        /// <summary>
        /// Runs inside the integration domain, so its singletons and domain data are separate from
        /// the test's.
        /// </summary>
        private static void ExecuteUndo()
        {
            var ran = new BlockingCollection<string>();
            if (!IpcServer.Start().Wait(15000)) return;
            try
            {
                // Registers 撤销 to record its own name; the second argument simply invokes each
                // action on the calling thread.
                BoardFunctions.Listen(new Dictionary<IpcFuncType, Action> { { IpcFuncType.撤销, () => ran.Add("撤销") } }, action => action());
                IpcIntegration.Execute(IpcFuncType.撤销);
                // The payload is an IpcFuncData serialized to JSON and then encoded as UTF-8
                // bytes.
                IpcChannel.FireEventAsync(IpcCommand.外部集成_客户端, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new IpcFuncData(IpcFuncType.撤销, ""))));
                // Success needs exactly one run: one within five seconds and no second one within
                // another second, so the Execute call and the fired message together must not run
                // the action twice.
                if (ran.TryTake(out var action, 5000) && !ran.TryTake(out _, 1000)) AppDomain.CurrentDomain.SetData("result", action);
            }
            finally
            {
                MireRa.Ipc.TcpClient.Instance.DisConnect();
                IpcServer.Stop();
            }
        }

        /// <summary>
        /// A raw TCP client to the relay port on loopback, with a five-second receive timeout so a
        /// missing frame throws.
        /// </summary>
        private static Socket Connect()
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 5000 };
            socket.Connect(new IPEndPoint(IPAddress.Loopback, TcpServer.Port));
            return socket;
        }

        private static string ReadFrame(Socket socket)
        {
            // Reads the length prefix first, then exactly that many payload bytes.
            var length = BigBitConverter.ToInt32(Read(socket, 4), 0);
            return Encoding.UTF8.GetString(Read(socket, length));
        }

        private static byte[] Read(Socket socket, int count)
        {
            var buffer = new byte[count];
            // Receive can return fewer bytes than asked for, so it loops until count bytes have
            // arrived.
            for (int read = 0; read < count;)
            {
                read += socket.Receive(buffer, read, count - read, SocketFlags.None);
            }
            return buffer;
        }
    }
}
