/*
 * Exercises the window-message path between D500._4.CMDSender and MessageReceiver. A receiver is
 * created under a class name, its WndProc event reads a COPYDATASTRUCT from lParam, and the send
 * methods are given that class name. The assertions right after each send expect the handler to
 * have run by the time the send returns. The last fact points LocalizationManager at the program's
 * resources and checks English and Traditional Chinese strings, restoring the culture afterwards.
 */
using CommLibrary;
using D500._4;
using System.Globalization;
using System.Runtime.InteropServices;
using WPFLocalization;
using Xunit;

namespace D500.Tests
{
    public class MessagesTest
    {
        [Fact]
        public void MessageReachesItsReceiverWithBothCodes()
        {
            MessageReceiver r = new MessageReceiver("MessagesTestClass", "test");
            int msg = 0, h = 0, l = 0;
            r.WndProc += (s, e) =>
            {
                COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                msg = e.Message;
                h = cds.preWph;
                l = cds.preWpl;
            };
            // The handler should see 1281 as the message number, with 17 in preWph and 4 in
            // preWpl.
            D500._4.CMDSender.sendMsgWithoutData("MessagesTestClass", 1281, 17, 4);
            Assert.Equal(new[] { 1281, 17, 4 }, new[] { msg, h, l });
            // No receiver of that class: nothing is delivered.
            D500._4.CMDSender.sendMsgWithoutData("NoSuchClass", 1281, 15);
        }

        /// <summary>
        /// How MainWindow hands a received frame to its UI thread: the bytes arrive whole.
        /// </summary>
        [Fact]
        public void FrameReachesItsReceiver()
        {
            MessageReceiver r = new MessageReceiver("MessagesTestFrames", "test");
            byte[] got = null;
            int cmd = 0;
            r.WndProc += (s, e) =>
            {
                COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                // The bytes are copied out of hData, dLength of them, while the handler runs.
                got = new byte[cds.dLength];
                Marshal.Copy(cds.hData, got, 0, cds.dLength);
                cmd = cds.preWph;
            };
            byte[] frame = Frames.Reply(11, 23, 1, 2, 3, 4);
            // The frame travels as the data, and 11, its command number, travels as preWph.
            D500._4.CMDSender.sendMsgWithData("MessagesTestFrames", 1280, frame, 11);
            Assert.Equal(frame, got);
            Assert.Equal(11, cmd);
        }

        [Fact]
        public void ResourcesFollowTheLanguage()
        {
            CultureInfo old = LocalizationManager.UICulture;
            try
            {
                // The stub's UICulture setter changes both the current thread's culture and the
                // process default, which is why finally restores it.
                LocalizationManager.ResourceManager = D500._4.Properties.Resources.ResourceManager;
                LocalizationManager.UICulture = new CultureInfo("en-US");
                Assert.Equal("Yes", LocalizationManager.ResourceManager.GetString("Yes"));
                Assert.Equal("Mute", LocalizationManager.ResourceManager.GetString("Mute"));
                // Under zh-TW the same names give the Chinese strings. A name with no Chinese
                // entry falls back through ResourceManager to the neutral English one.
                LocalizationManager.UICulture = new CultureInfo("zh-TW");
                Assert.Equal("是", LocalizationManager.ResourceManager.GetString("Yes"));
                Assert.Equal("靜音", LocalizationManager.ResourceManager.GetString("Mute"));
                // A name with no Chinese text falls back to English.
                Assert.Equal("Socket failure", LocalizationManager.ResourceManager.GetString("Socketfailure"));
            }
            finally
            {
                LocalizationManager.UICulture = old;
            }
        }
    }
}
