// Stand-in for the DA-241T device on loopback (not the real device): a TCP server that keeps what
// it is sent and answers in the device's frame layout. Setting frames are stored and echoed; 18,
// 21, 11, 14, 15, 0x13 and 0xf4 are answered from that state (and from a DSP image file).
// Start: mono DeviceStandIn.exe PORT [DSP-IMAGE-FILE]
using CommLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    public class Device
    {
        public const int BodyLength = 297;
        public const int DspPackets = 322;
        public const int DspSegment = 256;
        private static readonly int[] echoed = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 12, 13, 16, 17, 20, 22, 0x17 };

        private readonly object state = new object();
        private readonly byte[] dspImage;
        private readonly byte[][] names = new byte[13][];
        private readonly byte[][] presetNames = new byte[16][];
        private readonly byte[][] presetBodies = new byte[16][];
        private byte[] body;
        private readonly int[] outGain = new int[4];
        private readonly int[] mute = new int[4];
        private int framesTaken;
        private TcpListener listener;

        public Device(byte[] dspImage)
        {
            this.dspImage = dspImage ?? new byte[0];
            factoryReset();
        }

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            byte[] image = args.Length > 1 ? File.ReadAllBytes(args[1]) : null;
            Device device = new Device(image);
            Console.WriteLine("DeviceStandIn listening on 127.0.0.1:" + device.Start(port));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on 127.0.0.1 (port 0 takes a free one) and returns the port.
        /// </summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient c = listener.AcceptTcpClient();
                        Thread t = new Thread(() => serve(c));
                        t.IsBackground = true;
                        t.Start();
                    }
                }
                catch (Exception) { }
            });
            accept.IsBackground = true;
            accept.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void serve(TcpClient c)
        {
            FrameCutter cutter = new FrameCutter();
            byte[] buf = new byte[4096];
            try
            {
                using (c)
                {
                    NetworkStream s = c.GetStream();
                    int n;
                    while ((n = s.Read(buf, 0, buf.Length)) > 0)
                    {
                        foreach (byte[] frame in cutter.feed(buf, n))
                        {
                            foreach (byte[] reply in answer(frame))
                                s.Write(reply, 0, reply.Length);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The frames the device sends back for one frame it takes.
        /// </summary>
        public List<byte[]> answer(byte[] f)
        {
            List<byte[]> replies = new List<byte[]>();
            int cmd = f[9] << 8 | f[10];
            lock (state)
            {
                framesTaken++;
                switch (cmd)
                {
                    case 2:
                        if (f[11] >= 10 && f[11] - 10 < 4) outGain[f[11] - 10] = f[12];
                        break;
                    case 3:
                        if (f[11] < 4) mute[f[11]] = f[12];
                        break;
                    case 16:
                        body = slice(f, 11, BodyLength);
                        break;
                    case 17:
                        if (f[11] < names.Length) names[f[11]] = slice(f, 12, 10);
                        break;
                    case 20:
                        if (f[11] < 16)
                        {
                            presetNames[f[11]] = slice(f, 12, 10);
                            presetBodies[f[11]] = (byte[])body.Clone();
                        }
                        else if (f[11] < 32)
                        {
                            presetNames[f[11] - 16] = name("Empty");
                            presetBodies[f[11] - 16] = null;
                        }
                        break;
                    case 18:
                        if (f[11] < names.Length) replies.Add(frame(18, 25, new[] { f[11] }, names[f[11]]));
                        break;
                    case 21:
                        List<byte> all = new List<byte>();
                        foreach (byte[] n in presetNames) all.AddRange(n);
                        replies.Add(frame(21, 11 + 160 + 2, all.ToArray()));
                        break;
                    case 11:
                        byte[] meters = new byte[4];
                        for (int i = 0; i < 4; i++) meters[i] = (byte)(mute[i] != 0 ? 0 : Math.Min(255, outGain[i] * 3));
                        replies.Add(frame(11, 23, meters));
                        break;
                    case 14:
                        replies.Add(frame(14, 23, new[] { (byte)(framesTaken / 100 % 256), (byte)(framesTaken % 100) }));
                        break;
                    case 15:
                        replies.Add(frame(15, 11 + BodyLength + 2, recall(f[11], f[12])));
                        break;
                    case 0x13:
                        replies.Add(frame(0x13, 38, new byte[] { 0, 2, 0x10, 0 }, new byte[] { 1, 2, 3, 4, 5 }, Encoding.ASCII.GetBytes("DA-241T StandIn ")));
                        break;
                    case 0xf4:
                        for (int i = 0; i < DspPackets; i++)
                        {
                            byte[] seg = new byte[DspSegment];
                            int from = i * DspSegment;
                            if (from < dspImage.Length) Array.Copy(dspImage, from, seg, 0, Math.Min(DspSegment, dspImage.Length - from));
                            replies.Add(frame(0xf4, 11 + 2 + DspSegment + 2, new[] { (byte)(i >> 8), (byte)i }, seg));
                        }
                        break;
                }
                if (Array.IndexOf(echoed, cmd) >= 0) replies.Insert(0, f);
            }
            return replies;
        }

        /// <summary>
        /// Type 3 takes a saved slot (or the current body when the slot is empty); 1 and 2 go back
        /// to the defaults, 2 also to the factory names.
        /// </summary>
        private byte[] recall(int type, int slot)
        {
            if (type == 3)
                return slot < 16 && presetBodies[slot] != null ? presetBodies[slot] : body;
            if (type == 2) factoryReset();
            body = defaultBody();
            return body;
        }

        private void factoryReset()
        {
            string[] init = { "DA-241T", "Input1", "Input2", "Input3", "Input4", "AUX/MP3", "Tel Input",
                "Output1", "Output2", "Output3", "Output4", "AUX", "Tel Output" };
            for (int i = 0; i < names.Length; i++) names[i] = name(init[i]);
            for (int i = 0; i < 16; i++)
            {
                presetNames[i] = name("Empty");
                presetBodies[i] = null;
            }
            body = defaultBody();
        }

        /// <summary>
        /// Flat EQ (PEQ at octave centres, Q index 35, 0 dB), crossovers off, limiter threshold
        /// 0x44, all else 0.
        /// </summary>
        public static byte[] defaultBody()
        {
            byte[] b = new byte[BodyLength];
            int[] freq = { 40, 64, 88, 112, 136, 160, 184, 208 };
            int index = 47;
            for (int ch = 0; ch < 4; ch++)
            {
                for (int band = 0; band < 8; band++)
                {
                    b[index++] = 1;
                    b[index++] = (byte)(freq[band] / 100);
                    b[index++] = (byte)(freq[band] % 100);
                    b[index++] = 35;
                    b[index++] = 36;
                    b[index++] = 0;
                }
            }
            index += 4 + 32;
            for (int ch = 0; ch < 4; ch++, index += 5) b[index] = 0x44;
            return b;
        }

        private static byte[] name(string text)
        {
            return UtilCover.stringToBytes(text, 10);
        }

        private static byte[] slice(byte[] f, int from, int len)
        {
            byte[] r = new byte[len];
            Array.Copy(f, from, r, 0, Math.Min(len, Math.Max(0, f.Length - 2 - from)));
            return r;
        }

        private static byte[] frame(int cmd, int len, params byte[][] parts)
        {
            List<byte> data = new List<byte>();
            foreach (byte[] p in parts) data.AddRange(p);
            return new LCommand(len, cmd).getPackage_withDataArray(data.ToArray());
        }
    }
}
