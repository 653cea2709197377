// Stand-in for the vendor's CommLibrary links (serial port and TCP socket): only the members this
// program calls. A link delivers each whole device frame, cut by the length at bytes 3-4.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;

namespace CommLibrary
{
    public enum Device_AccesType
    {
        Device_Com,
        Device_Net
    }

    public delegate void FrameReceivedHandler(Cilent sender, byte[] frame);

    /// <summary>
    /// A link to the device. Bytes read from the link are cut into whole frames, which are raised
    /// through onFrameReceived on the reading thread.
    /// </summary>
    public abstract class Cilent
    {
        public event FrameReceivedHandler onFrameReceived;
        private readonly FrameCutter cutter = new FrameCutter();

        public abstract bool isConnected();
        public abstract void sendByte(byte[] data);

        protected void received(byte[] buffer, int count)
        {
            foreach (byte[] frame in cutter.feed(buffer, count))
            {
                onFrameReceived?.Invoke(this, frame);
            }
        }

        protected void resetFrames()
        {
            cutter.clear();
        }
    }

    /// <summary>
    /// Joins the bytes of a stream and cuts them into frames: 01 20 03, then the frame length
    /// (high, low). Bytes before a header are dropped.
    /// </summary>
    public class FrameCutter
    {
        public const int MinFrame = 13;
        private readonly List<byte> pending = new List<byte>();

        public List<byte[]> feed(byte[] buffer, int count)
        {
            List<byte[]> frames = new List<byte[]>();
            lock (pending)
            {
                for (int i = 0; i < count; i++) pending.Add(buffer[i]);
                while (pending.Count >= 5)
                {
                    int len = pending[3] << 8 | pending[4];
                    if (pending[0] != 0x01 || pending[1] != 0x20 || pending[2] != 0x03 || len < MinFrame)
                    {
                        pending.RemoveAt(0);
                        continue;
                    }
                    if (pending.Count < len) break;
                    frames.Add(pending.GetRange(0, len).ToArray());
                    pending.RemoveRange(0, len);
                }
            }
            return frames;
        }

        public void clear()
        {
            lock (pending) pending.Clear();
        }
    }

    /// <summary>
    /// The serial link (System.IO.Ports.SerialPort).
    /// </summary>
    public class ComCilent : Cilent
    {
        public static ComCilent comCilent = new ComCilent();
        private SerialPort port;

        public bool open(string portName, int baudRate = 115200)
        {
            close();
            try
            {
                port = new SerialPort(portName, baudRate);
                port.DataReceived += (s, e) =>
                {
                    byte[] buf = new byte[port.BytesToRead];
                    int n = port.Read(buf, 0, buf.Length);
                    received(buf, n);
                };
                port.Open();
                return true;
            }
            catch (Exception)
            {
                port = null;
                return false;
            }
        }

        public void close()
        {
            if (port != null && port.IsOpen) port.Close();
            port = null;
            resetFrames();
        }

        public override bool isConnected()
        {
            return port != null && port.IsOpen;
        }

        public override void sendByte(byte[] data)
        {
            if (isConnected()) port.Write(data, 0, data.Length);
        }
    }

    /// <summary>
    /// The network link; the socket itself is IoSocketProces.ioProc.
    /// </summary>
    public class NetCilent : Cilent
    {
        public static NetCilent netCilent = new NetCilent();

        private NetCilent()
        {
            IoSocketProces.ioProc.onBytes += received;
        }

        public bool connect(string ip, int port)
        {
            resetFrames();
            return IoSocketProces.ioProc.connect(ip, port);
        }

        public void disconnect()
        {
            IoSocketProces.ioProc.disconnect();
        }

        public override bool isConnected()
        {
            return IoSocketProces.ioProc.isReady();
        }

        public override void sendByte(byte[] data)
        {
            IoSocketProces.ioProc.sendByte(data);
        }
    }

    /// <summary>
    /// A TCP socket with a background reading thread.
    /// </summary>
    public class IoSocketProces
    {
        public static IoSocketProces ioProc = new IoSocketProces();
        internal event Action<byte[], int> onBytes;
        private TcpClient client;
        private NetworkStream stream;

        public bool connect(string ip, int port)
        {
            disconnect();
            try
            {
                TcpClient c = new TcpClient();
                c.NoDelay = true;
                c.Connect(ip, port);
                client = c;
                stream = c.GetStream();
                NetworkStream s = stream;
                Thread reader = new Thread(() => readLoop(c, s));
                reader.IsBackground = true;
                reader.Start();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void readLoop(TcpClient c, NetworkStream s)
        {
            byte[] buf = new byte[4096];
            try
            {
                int n;
                while ((n = s.Read(buf, 0, buf.Length)) > 0)
                {
                    onBytes?.Invoke(buf, n);
                }
            }
            catch (Exception) { }
            if (client == c) disconnect();
        }

        public void disconnect()
        {
            TcpClient c = client;
            client = null;
            stream = null;
            if (c != null) c.Close();
        }

        public bool isReady()
        {
            TcpClient c = client;
            return c != null && c.Connected;
        }

        public void sendByte(byte[] data)
        {
            NetworkStream s = stream;
            if (s == null) return;
            try
            {
                lock (s) s.Write(data, 0, data.Length);
            }
            catch (Exception)
            {
                disconnect();
            }
        }
    }
}
