/*
 * Test plumbing shared by the D500 tests. FrameSink starts a loopback listener, connects the
 * shared NetCilent.netCilent to it and queues each frame that arrives. Frames builds device
 * replies and checks the checksum, end marker and length field of any frame. NetCilent.netCilent
 * and other statics are used by many tests, so test parallelization is turned off for the whole
 * assembly.
 */
using CommLibrary;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace D500.Tests
{
    /// <summary>
    /// A loopback peer that NetCilent connects to and that keeps every whole frame it takes.
    /// </summary>
    public sealed class FrameSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back from LocalEndpoint after
        /// Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// The reader thread fills this queue, and Next and Nothing drain it from the test's
        /// thread.
        /// </summary>
        private readonly BlockingCollection<byte[]> frames = new BlockingCollection<byte[]>();

        public FrameSink()
        {
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread t = new Thread(() =>
            {
                // Each read's bytes go through FrameCutter, and only the frames it returns are
                // queued.
                FrameCutter cutter = new FrameCutter();
                byte[] buf = new byte[4096];
                // Errors from the accept or the reads end the thread silently, for instance once
                // Dispose stops the listener.
                try
                {
                    using (TcpClient c = listener.AcceptTcpClient())
                    {
                        int n;
                        while ((n = c.GetStream().Read(buf, 0, buf.Length)) > 0)
                            foreach (byte[] f in cutter.feed(buf, n)) frames.Add(f);
                    }
                }
                catch (Exception) { }
            });
            // As a background thread, it does not keep the test process alive if the accept or a
            // read never returns.
            t.IsBackground = true;
            t.Start();
            // Only one connection is accepted, so each FrameSink serves just the connection made
            // here.
            Assert.True(NetCilent.netCilent.connect("127.0.0.1", port));
        }

        public byte[] Next()
        {
            // Waits up to 3 seconds and fails the test if no frame came.
            Assert.True(frames.TryTake(out byte[] f, 3000), "no frame arrived");
            return f;
        }

        public bool Nothing()
        {
            // Returns true when no frame comes within 300 ms; a frame that does come is taken off
            // the queue.
            return !frames.TryTake(out byte[] f, 300);
        }

        public void Dispose()
        {
            NetCilent.netCilent.disconnect();
            listener.Stop();
        }
    }

    public static class Frames
    {
        /// <summary>
        /// A reply frame of the device: command, length and data from byte 11.
        /// </summary>
        public static byte[] Reply(int cmd, int len, params byte[] data)
        {
            return new LCommand(len, cmd).getPackage_withDataArray(data);
        }

        public static void AssertChecksum(byte[] f)
        {
            byte x = 0;
            // XOR of every byte except the second-to-last, which holds the checksum itself.
            for (int i = 0; i < f.Length; i++) if (i != f.Length - 2) x ^= f[i];
            Assert.Equal(x, f[f.Length - 2]);
            Assert.Equal(0x40, f[f.Length - 1]);
            // Bytes 3 and 4 hold the total frame length high byte first, so a 21-byte frame has 0
            // and 21 there.
            Assert.Equal(f.Length, f[3] << 8 | f[4]);
        }
    }
}
