/*
 * Checks helpers of the communication toolkit in isolation. The three byte ciphers must
 * round-trip, and the bounded sorted list and the two-way dictionary must keep their eviction and
 * remapping rules. The single-thread timer must restart onto one worker, directory copying must
 * either create the target or fail loudly, and the named-pipe server must keep its framing and
 * accept a second client. Pipe names and temp folder names carry a GUID, so runs never meet each
 * other's pipes or folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BelraTro.MireRa.Communication.Toolkit.Encrypt;
using BelraTro.MireRa.Communication.Toolkit.IO;
using BelraTro.MireRa.Communication.Toolkit.Pipe;
using BelraTro.MireRa.Communication.Toolkit.Synchronization;
using BelraTro.MireRa.Communication.Toolkit.Timer;
using Xunit;

namespace MireRa.Tests
{
    public class ToolkitTests
    {
        private static readonly byte[] Plain = Encoding.UTF8.GetBytes("lock screen: class-1");

        [Fact]
        public void XorEnXorAndDes_RoundTrip()
        {
            byte[] xor = XOREncryptAndDecryptHelper.Encrypt(Plain);
            // Byte 0 comes out with every bit flipped, that is plain ^ 0xFF.
            Assert.Equal((byte)(Plain[0] ^ 0xFF), xor[0]);
            Assert.Equal(Plain, XOREncryptAndDecryptHelper.Decrypt(xor));

            // EnXOR adds 7 confusion bytes that Decrypt throws away again.
            byte[] enxor = EnXOREncryptAndDecryptHelper.Encrypt(Plain);
            Assert.Equal(Plain.Length + 7, enxor.Length);
            Assert.Equal(Plain, EnXOREncryptAndDecryptHelper.Decrypt(enxor));

            // DES takes an 8-byte key and an 8-byte IV, so both strings are exactly 8 ASCII
            // characters.
            byte[] key = Encoding.ASCII.GetBytes("k3y-8byt");
            byte[] iv = Encoding.ASCII.GetBytes("iv-8byte");
            byte[] des = DESEncryptAndDecryptHelper.Encrypt(Plain, key, iv);
            // The ciphertext must differ from the input before the round trip is checked.
            Assert.NotEqual(Plain, des);
            Assert.Equal(Plain, DESEncryptAndDecryptHelper.Decrypt(des, key, iv));
        }

        [Fact]
        public void MultiSortedList_AtCapacityEvictsSmallestKey()
        {
            // The senders' backup caches rely on this: the oldest (lowest) frame id goes first.
            var backup = new MultiSortedList<uint, string>(2);
            backup.Add(7, "a");
            backup.Add(5, "b");
            // With two keys held, adding 9 drops 5, the smallest, not 7, the first one added. Keys
            // stay in ascending order.
            backup.Add(9, "c");
            Assert.Equal(new uint[] { 7, 9 }, backup.KeyList.ToArray());
            // A missing key reads as null through the indexer instead of throwing.
            Assert.Null(backup[5]);
            Assert.Equal(new[] { "a", "c" }, backup.ValueList.ToArray());
        }

        [Fact]
        public void MultiSortedList_AtCapacityReplacingAKeyEvictsNothing()
        {
            var backup = new MultiSortedList<uint, string>(2);
            backup.Add(7, "a");
            backup.Add(5, "b");
            // Adding an existing key at capacity replaces its value in place: 5 stays, and 7 now
            // maps to c.
            backup.Add(7, "c");
            Assert.Equal(new uint[] { 5, 7 }, backup.KeyList.ToArray());
            Assert.Equal(new[] { "b", "c" }, backup.ValueList.ToArray());
        }

        [Fact]
        public void TwoOrientationDictionary_RemappingLeavesNoPathBackToTheOldPartner()
        {
            // ClassManager numbers each class's students from "1", so an interactive id passes
            // from one student to another.
            var ids = new TwoOrientationDictionary<string, string>();
            ids.Add("1", "stuA");
            // Binding key 1 to stuB drops stuA's reverse entry, so stuA finds no key.
            ids.Add("1", "stuB");
            string key, value;
            Assert.False(ids.TryGetKey("stuA", out key));
            Assert.True(ids.TryGetKey("stuB", out key));
            Assert.Equal("1", key);

            // Moving stuB to key 2 must also remove key 1, and Copy must carry that state over.
            ids.Add("2", "stuB");
            Assert.False(ids.TryGetValue("1", out value));
            Assert.False(ids.Copy().TryGetValue("1", out value));
        }

        [Fact]
        public void SingleThreadTimer_StopThenStartLeavesOneWorkerFiring()
        {
            var timer = new SingleThreadTimer { Interval = 200 };
            var firing = new List<int>();
            bool restarted = false;
            // Firings are recorded only once the flag is set, so only those from around the
            // restart onward count.
            timer.Elapsed += () => { if (restarted) lock (firing) firing.Add(Thread.CurrentThread.ManagedThreadId); };
            timer.Start();
            Thread.Sleep(50);
            restarted = true;
            timer.Stop();
            // Stop is followed at once by Start. Over 700 ms at a 200 ms interval several firings
            // land, and all must come from one thread, so the worker from the first Start must not
            // keep running.
            timer.Start();
            Thread.Sleep(700);
            timer.Stop();
            lock (firing) Assert.Single(firing.Distinct());
        }

        [Fact]
        public void DirectoryCopy_CreatesAMissingTarget()
        {
            string root = Path.Combine(Path.GetTempPath(), "dircopy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "src", "sub"));
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "a");
            File.WriteAllText(Path.Combine(root, "src", "sub", "b.txt"), "b");
            try
            {
                // The target dst does not exist yet, so the copy must create it along with the
                // nested sub folder.
                DirectoryHelper.DirectoryCopy(Path.Combine(root, "src"), Path.Combine(root, "dst"));
                Assert.Equal("a", File.ReadAllText(Path.Combine(root, "dst", "a.txt")));
                Assert.Equal("b", File.ReadAllText(Path.Combine(root, "dst", "sub", "b.txt")));
            }
            finally { Directory.Delete(root, true); }
        }

        [Fact]
        public void DirectoryCopy_AFailedCopyReachesTheCaller()
        {
            string root = Path.Combine(Path.GetTempPath(), "dircopy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "src", "sub"));
            // Here the target already exists, so the failure comes from the nested folder step and
            // must not be swallowed.
            Directory.CreateDirectory(Path.Combine(root, "dst"));
            // A file in the target with the subfolder's name makes the subfolder copy fail.
            File.WriteAllText(Path.Combine(root, "dst", "sub"), "x");
            try
            {
                Assert.ThrowsAny<Exception>(() => DirectoryHelper.DirectoryCopy(Path.Combine(root, "src"), Path.Combine(root, "dst")));
            }
            finally { Directory.Delete(root, true); }
        }

        [Fact]
        public void Pipe_OversizedBodyIsSkippedAndFramingStaysAligned()
        {
            string name = "toolkit_" + Guid.NewGuid().ToString("N");
            var received = new List<KeyValuePair<uint, byte[]>>();
            var got = new ManualResetEventSlim();
            using (var server = new ServerPipe(name, 1, 16))
            {
                // The handler collects each stamp and body under a lock because it runs off the
                // test thread.
                server.ClientPipeDataReceived += (stamp, data) => { lock (received) received.Add(new KeyValuePair<uint, byte[]>(stamp, data)); got.Set(); };
                server.StartPipeDataRecv();
                using (var client = new ClientPipe(name, 3))
                {
                    // The 40-byte body goes first and must be dropped without losing the frame
                    // boundary, so the 5-byte body after it arrives whole.
                    client.Send(new byte[40]);
                    client.Send(new byte[] { 1, 2, 3, 4, 5 });
                    Assert.True(got.Wait(5000));
                }
            }
            Assert.Single(received);
            // The stamp passed to ClientPipe (3) is what the handler receives with each body.
            Assert.Equal(3u, received[0].Key);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, received[0].Value);
        }

        [Fact]
        public void Pipe_ServesANewClientAfterTheFirstDisconnects()
        {
            string name = "toolkit_" + Guid.NewGuid().ToString("N");
            var received = new List<uint>();
            var got = new SemaphoreSlim(0);
            using (var server = new ServerPipe(name))
            {
                server.ClientPipeDataReceived += (stamp, data) => { lock (received) received.Add(stamp); got.Release(); };
                server.StartPipeDataRecv();
                using (var first = new ClientPipe(name, 1))
                {
                    first.Send(new byte[] { 1 });
                    // The first client's message is confirmed before that client disconnects at
                    // the end of its using block.
                    Assert.True(got.Wait(5000));
                }
                var connected = new ManualResetEventSlim();
                // The second client runs on a background thread and holds its connection for 2 s
                // after sending. connected is set once Send returns.
                var second = new Thread(() => { using (var client = new ClientPipe(name, 2)) { client.Send(new byte[] { 2 }); connected.Set(); Thread.Sleep(2000); } }) { IsBackground = true };
                second.Start();
                Assert.True(connected.Wait(5000), "the second client never connected");
                Assert.True(got.Wait(5000), "the second client's message never arrived");
            }
            // Stamps must arrive in order, one message from each client.
            Assert.Equal(new uint[] { 1, 2 }, received);
        }
    }
}
