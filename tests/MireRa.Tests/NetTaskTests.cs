/*
 * Exercises the reliable unicast sender and receiver over loopback UDP. One test puts a relay
 * socket between them that forwards datagrams both ways and swallows the first copy of subpackage
 * 1. It then checks that the block still arrives intact and that the subpackage was sent a second
 * time. The other test checks that one block reaches each DataReceived handler. Results come from
 * receiver callbacks through events waited on for up to ten seconds, and the using blocks close
 * all sockets before the final assertions read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MireRa.NetTask.Udp;
using Xunit;

namespace MireRa.Tests
{
    public class NetTaskTests
    {
        /// <summary>
        /// The classroom multicast senders are paced by the winmm multimedia timer, which does not
        /// exist here, so the block transfer is tried through the reliable unicast pair on 127.0.0.1.
        /// A relay between them drops the first copy of subpackage 1; the sender must send it again.
        /// </summary>
        [Fact]
        public void ReliableUnicast_LostSubpackageIsResentAndBlockArrivesWhole()
        {
            // Byte values 0..249 make any misplaced byte visible in the final comparison, and at a
            // SubpackageSize of 100 the block needs several subpackages, so an index 1 exists to
            // be dropped.
            byte[] block = Enumerable.Range(0, 250).Select(i => (byte)i).ToArray();
            byte[] delivered = null;
            var done = new ManualResetEventSlim();
            // Written by the relay thread through Interlocked and read by the test thread
            // afterwards; the first increment marks the dropped copy, so a final count of 2 or
            // more proves a resend.
            int copiesOfSub1 = 0;

            using (var receiver = new ReliableUnicastReceiver())
            using (var sender = new ReliableUnicastSender())
            using (var relay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                receiver.DataReceived += (data, ep) => { delivered = data; done.Set(); };
                // Rebuilt as loopback with the receiver's port so the relay can address it and
                // recognise its datagrams by port alone, since every socket here is on 127.0.0.1.
                var receiverEp = new IPEndPoint(IPAddress.Loopback, receiver.LocalEndPoint.Port);
                // Learned from the first datagram not coming from the receiver, which is the
                // sender's first subpackage; the receiver's datagrams are forwarded back to it.
                IPEndPoint senderEp = null;
                var relayThread = new Thread(() =>
                {
                    try
                    {
                        // Ends only when disposing the relay at the end of the using block makes
                        // Receive throw, which the empty catch absorbs.
                        while (true)
                        {
                            IPEndPoint from = null;
                            byte[] d = relay.Receive(ref from);
                            if (from.Port == receiverEp.Port) { relay.Send(d, d.Length, senderEp); continue; }
                            senderEp = from;
                            // Subpackage header: block id (8), count (4), index (4).
                            if (BitConverter.ToUInt32(d, 12) == 1 && Interlocked.Increment(ref copiesOfSub1) == 1) continue;
                            relay.Send(d, d.Length, receiverEp);
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true };
                relayThread.Start();

                // Must be set before Send so that the 250-byte block is cut into 100-byte
                // subpackages.
                sender.SubpackageSize = 100;
                // Addressed to the relay rather than the receiver, so every subpackage passes
                // through the dropping logic.
                sender.Send(block, (IPEndPoint)relay.Client.LocalEndPoint);

                Assert.True(done.Wait(10000), "block not delivered");
            }
            Assert.Equal(block, delivered);
            Assert.True(copiesOfSub1 >= 2, "lost subpackage was not resent");
        }

        [Fact]
        public void ReliableUnicast_BlockReachesEveryHandler()
        {
            byte[] block = Enumerable.Range(0, 50).Select(i => (byte)i).ToArray();
            var first = new ManualResetEventSlim();
            var second = new ManualResetEventSlim();

            using (var receiver = new ReliableUnicastReceiver())
            using (var sender = new ReliableUnicastSender())
            {
                // Each handler checks the content itself, so a handler fires only for this block.
                receiver.DataReceived += (data, ep) => { if (data.SequenceEqual(block)) first.Set(); };
                receiver.DataReceived += (data, ep) => { if (data.SequenceEqual(block)) second.Set(); };

                sender.Send(block, new IPEndPoint(IPAddress.Loopback, receiver.LocalEndPoint.Port));

                Assert.True(first.Wait(10000), "first handler got nothing");
                Assert.True(second.Wait(10000), "second handler got nothing");
            }
        }
    }
}
