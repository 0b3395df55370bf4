// Managed half of the plain stand-in for the Windows API that WinOxy imports (see
// win32stub.c). Messages go to Mono's own window system (the internal XplatUI), so they reach
// the form's WndProc: PostMessage queues and returns; SendMessage from another thread waits,
// through Control.Invoke, until the window has handled the message, as on Windows. Global
// atoms are kept as files in a folder of the temp directory, so other processes see them.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Win32Stub
{
    public static class Api
    {
        private static readonly Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
        private static readonly Type msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
        private const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Type[] messageArgs = new Type[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) };
        private static readonly string atomsPath = Path.Combine(Path.GetTempPath(), "win32stub-atoms");
        private const int firstAtom = 0xC000;

        private static object[] message(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            return new object[] { hWnd, Enum.ToObject(msgType, msg), (IntPtr)wParam, (IntPtr)lParam };
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            MethodInfo send = xplatUI.GetMethod("SendMessage", statics, null, messageArgs, null);
            Func<int> deliver = delegate { return (int)(IntPtr)send.Invoke(null, message(hWnd, msg, wParam, lParam)); };
            Control control = Control.FromHandle(hWnd);
            if (control != null && control.InvokeRequired)
            {
                return (int)control.Invoke(deliver);
            }
            return deliver();
        }

        public static int PostMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            MethodInfo post = xplatUI.GetMethod("PostMessage", statics, null, messageArgs, null);
            return (bool)post.Invoke(null, message(hWnd, msg, wParam, lParam)) ? 1 : 0;
        }

        /// <summary>
        /// Screen rectangle of the window as left, top, right, bottom.
        /// </summary>
        public static int GetWindowRect(IntPtr hWnd, IntPtr rect)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
            {
                return 0;
            }
            Rectangle r = control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
            Marshal.WriteInt32(rect, 0, r.Left);
            Marshal.WriteInt32(rect, 4, r.Top);
            Marshal.WriteInt32(rect, 8, r.Right);
            Marshal.WriteInt32(rect, 12, r.Bottom);
            return 1;
        }

        public static int FindWindow(IntPtr windowName)
        {
            return 0;
        }

        public static int GlobalAddAtom(IntPtr name)
        {
            string text = Marshal.PtrToStringAnsi(name);
            Directory.CreateDirectory(atomsPath);
            for (int atom = firstAtom; ; atom++)
            {
                string file = Path.Combine(atomsPath, atom.ToString());
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, text);
                    return atom;
                }
                if (File.ReadAllText(file) == text)
                {
                    return atom;
                }
            }
        }

        /// <summary>
        /// Copies the name, cut to size - 1 bytes and ended by a zero, and returns its length.
        /// </summary>
        public static int GlobalGetAtomName(int atom, IntPtr buffer, int size)
        {
            string file = Path.Combine(atomsPath, atom.ToString());
            if (!File.Exists(file) || size <= 0)
            {
                return 0;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(File.ReadAllText(file));
            int length = Math.Min(bytes.Length, size - 1);
            Marshal.Copy(bytes, 0, buffer, length);
            Marshal.WriteByte(buffer, length, 0);
            return length;
        }

        public static int GlobalDeleteAtom(int atom)
        {
            File.Delete(Path.Combine(atomsPath, atom.ToString()));
            return 0;
        }
    }
}
