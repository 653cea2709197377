// Stand-in for the vendor's window-message helpers (FindWindow/SendMessage with a COPYDATASTRUCT):
// an in-process registry of receivers by class name. SendMessage hands the receiver a pointer to
// the marshalled struct and returns when the receiver has handled it, on the receiver's thread.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace CommLibrary
{
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public int preWph;
        public int preWpl;
        public int dLength;
        public IntPtr hData;
    }

    public class MessageEventArgs : EventArgs
    {
        public int Message;
        public IntPtr lParam;
    }

    public class MessageReceiver
    {
        public event EventHandler<MessageEventArgs> WndProc;
        internal readonly string ClassName;
        internal readonly string Title;
        private readonly SynchronizationContext context;
        private readonly int threadId;

        public MessageReceiver(string className, string title)
        {
            ClassName = className;
            Title = title;
            context = SynchronizationContext.Current;
            threadId = Thread.CurrentThread.ManagedThreadId;
            MessageHelper.register(this);
        }

        internal void deliver(MessageEventArgs e)
        {
            if (context == null || Thread.CurrentThread.ManagedThreadId == threadId)
                WndProc?.Invoke(this, e);
            else
                context.Send(_ => WndProc?.Invoke(this, e), null);
        }
    }

    public class MessageHelper
    {
        private static readonly List<MessageReceiver> receivers = new List<MessageReceiver>();

        internal static void register(MessageReceiver r)
        {
            lock (receivers) receivers.Add(r);
        }

        /// <summary>
        /// The handle of the first receiver of that class (and title, when one is given), or zero.
        /// </summary>
        public static IntPtr FindWindow(string className, string windowName)
        {
            lock (receivers)
            {
                int i = receivers.FindIndex(r => r.ClassName == className && (windowName == null || r.Title == windowName));
                return new IntPtr(i + 1);
            }
        }

        public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam)
        {
            MessageReceiver r;
            lock (receivers)
            {
                int i = hWnd.ToInt32() - 1;
                if (i < 0 || i >= receivers.Count) return 0;
                r = receivers[i];
            }
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            try
            {
                Marshal.StructureToPtr(lParam, ptr, false);
                r.deliver(new MessageEventArgs { Message = msg, lParam = ptr });
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return 1;
        }
    }
}
