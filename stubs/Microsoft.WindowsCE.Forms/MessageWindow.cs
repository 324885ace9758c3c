// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms.MessageWindow: a hidden
// window whose handle (Hwnd) receives messages, each handed to the virtual WndProc. Here it is a
// hidden System.Windows.Forms control with a handle of its own (Mono's WinForms under X), so a
// message sent or posted to Hwnd reaches WndProc; the base WndProc does the default handling.
// (A bare NativeWindow would do, but Mono cannot destroy its handle again.)
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public class MessageWindow : IDisposable
    {
        private readonly Receiver receiver;

        public MessageWindow()
        {
            receiver = new Receiver(this);
            receiver.Visible = false;
            receiver.CreateHandleNow();
        }

        public IntPtr Hwnd
        {
            get { return receiver.Handle; }
        }

        protected virtual void WndProc(ref Message m)
        {
            System.Windows.Forms.Message native = System.Windows.Forms.Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
            receiver.Default(ref native);
            m.Result = native.Result;
        }

        public void Dispose()
        {
            receiver.Dispose();
        }

        private sealed class Receiver : Control
        {
            private readonly MessageWindow owner;

            public Receiver(MessageWindow owner)
            {
                this.owner = owner;
            }

            public void CreateHandleNow()
            {
                CreateHandle();
            }

            public void Default(ref System.Windows.Forms.Message m)
            {
                base.WndProc(ref m);
            }

            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                Message msg = new Message { HWnd = m.HWnd, Msg = m.Msg, WParam = m.WParam, LParam = m.LParam };
                owner.WndProc(ref msg);
                m.Result = msg.Result;
            }
        }
    }
}
