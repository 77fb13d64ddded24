/*
 * Drives the file receiver of the phone remote channel over loopback TCP. Each test starts a
 * TcpReceiveServer on a free port. Its Connected handler builds a FileReceiver for the new socket,
 * and its OnReceived handler passes each (tag, data) frame to that receiver. The test then plays
 * the phone with a plain TcpClient, writing frames as a 4-byte tag, a 4-byte length and the
 * payload. The cases are a DES-encrypted file list followed by its data frame, a phone that
 * disconnects before sending data, and a URL push whose HTTP server closes after half the
 * announced body.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BelraTro.MireRa.Communication.Toolkit.Encrypt;
using MireRa.RemoteControl;
using MireRa.RemoteControl.RemoteFile;
using Newtonsoft.Json;
using SocketProxy.ColaSocket.Client;
using Xunit;

namespace MireRa.Tests
{
    /// <summary>
    /// The phone remote's file channel: a framed (tag, length, data) TCP connection on 127.0.0.1 whose
    /// command frame is DES-encrypted JSON, received by the main program's FileReceiver as the controller
    /// wires it to its TcpReceiveServer.
    /// </summary>
    public class RemoteControlTests
    {
        /// <summary>
        /// The same key and IV bytes go to the FileReceiver and to the helper that encrypts
        /// commands; if they differ, the receiver cannot decrypt the command frame.
        /// </summary>
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("YOUR_KEY");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("YOUR_IV_");

        /// <summary>
        /// Port 0 lets the OS choose, and tests read the real port from LocalEndPoint; OnReceived
        /// uses the receiver created by the last Connected call, so frames are only handled after
        /// the connection has been announced.
        /// </summary>
        private static TcpReceiveServer StartServer(Action<StandFileProgressInfoList> completed)
        {
            var server = new TcpReceiveServer();
            FileReceiver receiver = null;
            server.Connected += s =>
            {
                receiver = new FileReceiver(s, MireRa.RemoteControl.EncryptMode.DESEncrypt, Key, IV);
                receiver.DownloadListCompleted += completed;
            };
            server.OnReceived += (s, tag, data) => receiver.Receive(tag, data);
            server.StartReceive(0);
            return server;
        }

        /// <summary>
        /// BitConverter writes the tag and length as 4 bytes each in the machine's byte order, so
        /// the frame header is always 8 bytes before the payload.
        /// </summary>
        private static void Send(Socket socket, int tag, byte[] data)
        {
            socket.Send(BitConverter.GetBytes(tag));
            socket.Send(BitConverter.GetBytes(data.Length));
            socket.Send(data);
        }

        /// <summary>
        /// Announces a single file with fid 7, its length and its MD5, serialised as UTF-8 JSON,
        /// DES-encrypted and sent as a CommandTag frame.
        /// </summary>
        private static void SendFileList(Socket socket, byte[] content)
        {
            string md5;
            using (var hash = MD5.Create())
            {
                // The hex form with dashes removed and lowered, e.g. hash bytes AB 01 become
                // "AB-01" and then "ab01", 32 characters for an MD5.
                md5 = BitConverter.ToString(hash.ComputeHash(content)).Replace("-", "").ToLower();
            }
            var command = new MobilePlatformRemoteControlCommand
            {
                Command = MobilePlatformRemoteOperType.SendStandFileList,
                CommandParams = new[] { new { fid = 7, fileName = "answer.txt", fileExt = ".txt", fileSize = content.Length, md5 } }
            };
            byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(command));
            Send(socket, FileReceiver.CommandTag, DESEncryptAndDecryptHelper.Encrypt(json, Key, IV));
        }

        [Fact]
        public void DesCommandThenDataFrameStoresTheFile()
        {
            StandFileProgressInfoList result = null;
            var done = new ManualResetEvent(false);
            var server = StartServer(r => { result = r; done.Set(); });
            try
            {
                byte[] content = Encoding.UTF8.GetBytes("phone upload " + Guid.NewGuid());
                using (var phone = new TcpClient())
                {
                    phone.Connect("127.0.0.1", server.LocalEndPoint.Port);
                    SendFileList(phone.Client, content);
                    // Data frame: fid 7 matching the announced entry, then the integer 0, then the
                    // file bytes, so the payload is content length plus 8.
                    var frame = new byte[content.Length + 8];
                    BitConverter.GetBytes(7).CopyTo(frame, 0);
                    BitConverter.GetBytes(0).CopyTo(frame, 4);
                    content.CopyTo(frame, 8);
                    Send(phone.Client, FileReceiver.DataTag, frame);

                    Assert.True(done.WaitOne(10000));
                }
                Assert.False(result.IsError);
                Assert.Equal(100d, result.Progress);
                // The stored file must hold exactly the uploaded bytes, compared through the path
                // the result reports.
                Assert.Equal(content, File.ReadAllBytes(result.Files[0].FullName));
            }
            finally
            {
                server.StopReceive();
            }
        }

        [Fact]
        public void PhoneDroppingMidUploadEndsTheListAsError()
        {
            StandFileProgressInfoList result = null;
            var done = new ManualResetEvent(false);
            var server = StartServer(r => { result = r; done.Set(); });
            try
            {
                using (var phone = new TcpClient())
                {
                    phone.Connect("127.0.0.1", server.LocalEndPoint.Port);
                    // Announces a file whose data frame never follows; the pause lets the command
                    // be handled before leaving the using block closes the socket mid-list.
                    SendFileList(phone.Client, Encoding.UTF8.GetBytes("never sent " + Guid.NewGuid()));
                    Thread.Sleep(500);
                }

                Assert.True(done.WaitOne(10000));
                Assert.True(result.IsError);
                // A dropped connection counts as an error and not as a user cancellation.
                Assert.False(result.IsCancelled);
            }
            finally
            {
                server.StopReceive();
            }
        }

        // A file pushed by URL whose server closes early (1000 of 2000 announced bytes) is not reported complete.
        [Fact]
        public void UrlDownloadCutShortIsNotReportedComplete()
        {
            // A minimal HTTP server on a free loopback port, serving a single request.
            var web = new TcpListener(System.Net.IPAddress.Loopback, 0);
            web.Start();
            var served = System.Threading.Tasks.Task.Run(() =>
            {
                using (var client = web.AcceptTcpClient())
                {
                    var request = new byte[4096];
                    // Reads the request once, up to 4096 bytes, without parsing it.
                    client.Client.Receive(request);
                    // Announces 2000 bytes but sends only 1000 and then closes when the using
                    // block ends, so the download is cut short.
                    client.Client.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2000\r\nConnection: close\r\n\r\n"));
                    client.Client.Send(new byte[1000]);
                }
            });
            StandFileMetadata result = null;
            var done = new ManualResetEvent(false);
            // Built inline because this test waits on DownloadCompleted for a single file rather
            // than on the list event.
            var server = new TcpReceiveServer();
            FileReceiver receiver = null;
            server.Connected += s =>
            {
                receiver = new FileReceiver(s, MireRa.RemoteControl.EncryptMode.DESEncrypt, Key, IV);
                receiver.DownloadCompleted += r => { result = r; done.Set(); };
            };
            server.OnReceived += (s, tag, data) => receiver.Receive(tag, data);
            server.StartReceive(0);
            try
            {
                using (var phone = new TcpClient())
                {
                    phone.Connect("127.0.0.1", server.LocalEndPoint.Port);
                    var command = new MobilePlatformRemoteControlCommand
                    {
                        Command = MobilePlatformRemoteOperType.SendStandFileUrl,
                        CommandParams = new { fileName = "clip.mp4", fileExt = ".mp4", url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)web.LocalEndpoint).Port + "/" + Guid.NewGuid() + ".mp4" }
                    };
                    byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(command));
                    Send(phone.Client, FileReceiver.CommandTag, DESEncryptAndDecryptHelper.Encrypt(json, Key, IV));

                    Assert.True(done.WaitOne(10000));
                }
                Assert.True(result.IsCancelled || result.IsError);
                Assert.NotEqual(100d, result.Progress);
                // Lets the serving task finish before the finally block stops the listener.
                served.Wait(5000);
            }
            finally
            {
                server.StopReceive();
                web.Stop();
            }
        }
    }
}
