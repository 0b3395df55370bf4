// Managed half of the plain stand-in for the Windows API that WinOxy imports (see
// win32stub.c). Messages go to Mono's own window system (the internal XplatUI), so they reach
// the form's WndProc: PostMessage queues and returns; SendMessage from another thread waits,
// through Control.Invoke, until the window has handled the message, as on Windows. Global
// atoms are kept as files in a folder of the temp directory, so other processes see them.
// WM_PRINT into a DC with a bitmap selected paints the control (and its children) into that
// bitmap, which under Mono is a GDI+ image.
// Windows of other processes are reached through the X server: EnumWindows lists the named
// top-level windows, also inside a window manager's frames (by the handle Mono gives a form, the
// client window inside), GetWindowText reads their names, and PostMessage to such a window
// sends the client message that Mono's own PostMessage uses, so it reaches that form's WndProc.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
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
        private static readonly MethodInfo send = xplatUI.GetMethod("SendMessage", statics, null, messageArgs, null);
        private static readonly MethodInfo post = xplatUI.GetMethod("PostMessage", statics, null, messageArgs, null);
        private static readonly string atomsPath = Path.Combine(Path.GetTempPath(), "win32stub-atoms");
        private const int firstAtom = 0xC000;
        private const int WM_PRINT = 0x0317, PRF_CHILDREN = 0x10;
        // Bitmaps selected into DCs, by the DC's low 32 bits, as WM_PRINT's wParam carries it.
        private static readonly Dictionary<int, IntPtr> selected = new Dictionary<int, IntPtr>();
        // The steps of Mono's own painting of a control (as in its DrawToBitmap).
        private static readonly MethodInfo[] paintSteps = new string[] {
            "OnPaintBackground", "OnPaintBackgroundInternal", "OnPaintInternal", "OnPaint" }.Select(name =>
            typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(PaintEventArgs) }, null)).ToArray();

        private static object[] message(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            return new object[] { hWnd, Enum.ToObject(msgType, msg), (IntPtr)wParam, (IntPtr)lParam };
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            Func<int> deliver = delegate { return (int)(IntPtr)send.Invoke(null, message(hWnd, msg, wParam, lParam)); };
            Control control = Control.FromHandle(hWnd);
            IntPtr bitmap;
            if (msg == WM_PRINT && control != null && selected.TryGetValue(wParam, out bitmap))
            {
                // Mono's controls do not answer WM_PRINT: the control is painted here into the
                // bitmap selected into the DC.
                deliver = delegate { print(control, bitmap, (lParam & PRF_CHILDREN) != 0); return 0; };
            }
            if (control != null && control.InvokeRequired)
            {
                return (int)control.Invoke(deliver);
            }
            return deliver();
        }

        private static void print(Control control, IntPtr bitmap, bool children)
        {
            IntPtr graphics;
            GdipGetImageGraphicsContext(bitmap, out graphics);
            using (Graphics g = Graphics.FromHdc(graphics))
            {
                paint(control, g, Point.Empty, children);
            }
            GdipDeleteGraphics(graphics);
        }

        /// <summary>
        /// Paints the control as its WM_PAINT does, into a picture of its own (Mono's text drawing
        /// leaves a graphics' offset aside), then its visible children at their places inside it,
        /// the bottom one first.
        /// </summary>
        private static void paint(Control control, Graphics target, Point at, bool children)
        {
            using (Bitmap picture = new Bitmap(Math.Max(control.Width, 1), Math.Max(control.Height, 1)))
            {
                using (Graphics g = Graphics.FromImage(picture))
                using (PaintEventArgs e = new PaintEventArgs(g, control.ClientRectangle))
                {
                    foreach (MethodInfo step in paintSteps)
                    {
                        step.Invoke(control, new object[] { e });
                    }
                }
                target.DrawImageUnscaled(picture, at);
            }
            Region clip = target.Clip;
            target.IntersectClip(new Rectangle(at, control.Size));
            for (int i = control.Controls.Count - 1; children && i >= 0; i--)
            {
                Control child = control.Controls[i];
                if (child.Visible)
                {
                    paint(child, target, new Point(at.X + child.Left, at.Y + child.Top), true);
                }
            }
            target.Clip = clip;
        }

        /// <summary>
        /// Remembers the bitmap selected into the DC, for WM_PRINT.
        /// </summary>
        public static int SelectObject(IntPtr dc, IntPtr bitmap)
        {
            selected[(int)(long)dc] = bitmap;
            return 1;
        }

        /// <summary>
        /// Frees a bitmap (under Mono the handle that GetHbitmap gives is a GDI+ image).
        /// </summary>
        public static int DeleteObject(IntPtr bitmap)
        {
            foreach (int dc in selected.Where(p => p.Value == bitmap).Select(p => p.Key).ToArray())
            {
                selected.Remove(dc);
            }
            return GdipDisposeImage(bitmap) == 0 ? 1 : 0;
        }

        [DllImport("gdiplus")]
        private static extern int GdipGetImageGraphicsContext(IntPtr image, out IntPtr graphics);
        [DllImport("gdiplus")]
        private static extern int GdipDeleteGraphics(IntPtr graphics);
        [DllImport("gdiplus")]
        private static extern int GdipDisposeImage(IntPtr image);

        public static int PostMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            if (Control.FromHandle(hWnd) == null)
            {
                return postToOtherProcess(hWnd, msg, wParam, lParam);
            }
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

        private delegate int EnumWindowsProc(IntPtr hWnd, int lParam);

        public static int EnumWindows(IntPtr callback, int lParam)
        {
            // Mono gives back the caller's own delegate when the pointer came from one.
            Delegate proc = Marshal.GetDelegateForFunctionPointer(callback, typeof(EnumWindowsProc));
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
            {
                return 0;
            }
            try
            {
                foreach (IntPtr top in children(display, XDefaultRootWindow(display)))
                {
                    // A form's window is named. A window manager puts it into a frame of its own,
                    // beside the frame's decorations.
                    foreach (IntPtr form in hasName(display, top) ? new IntPtr[] { top } : children(display, top))
                    {
                        IntPtr[] inner = hasName(display, form) ? children(display, form) : new IntPtr[0];
                        if (inner.Length > 0 && !Convert.ToBoolean(proc.DynamicInvoke(inner[0], lParam)))
                        {
                            return 1;
                        }
                    }
                }
            }
            finally
            {
                XCloseDisplay(display);
            }
            return 1;
        }

        /// <summary>
        /// The name of the top-level window that holds this client window.
        /// </summary>
        public static int GetWindowText(IntPtr hWnd, IntPtr buffer, int size)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero || size <= 0)
            {
                return 0;
            }
            string text = "";
            IntPtr root, parent, list, name;
            int count;
            if (XQueryTree(display, hWnd, out root, out parent, out list, out count) != 0)
            {
                XFree(list);
                if (XFetchName(display, parent, out name) != 0 && name != IntPtr.Zero)
                {
                    text = Marshal.PtrToStringAnsi(name);
                    XFree(name);
                }
            }
            XCloseDisplay(display);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            int length = Math.Min(bytes.Length, size - 1);
            Marshal.Copy(bytes, 0, buffer, length);
            Marshal.WriteByte(buffer, length, 0);
            return length;
        }

        private static bool hasName(IntPtr display, IntPtr window)
        {
            IntPtr name;
            if (XFetchName(display, window, out name) == 0 || name == IntPtr.Zero)
            {
                return false;
            }
            XFree(name);
            return true;
        }

        private static IntPtr[] children(IntPtr display, IntPtr window)
        {
            IntPtr root, parent, list;
            int count;
            if (XQueryTree(display, window, out root, out parent, out list, out count) == 0)
            {
                return new IntPtr[0];
            }
            IntPtr[] result = new IntPtr[count];
            if (count > 0)
            {
                Marshal.Copy(list, result, 0, count);
                XFree(list);
            }
            return result;
        }

        private static int postToOtherProcess(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
            {
                return 0;
            }
            XClientMessageEvent ev = new XClientMessageEvent();
            ev.type = 33;   // ClientMessage
            ev.display = display;
            ev.window = hWnd;
            ev.message_type = XInternAtom(display, "_SWF_PostMessageAtom", false);
            ev.format = 32;
            ev.ptr1 = hWnd;
            ev.ptr2 = (IntPtr)msg;
            ev.ptr3 = (IntPtr)wParam;
            ev.ptr4 = (IntPtr)lParam;
            int sent = XSendEvent(display, hWnd, false, IntPtr.Zero, ref ev);
            XFlush(display);
            XCloseDisplay(display);
            return sent != 0 ? 1 : 0;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct XClientMessageEvent
        {
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display;
            public IntPtr window;
            public IntPtr message_type;
            public int format;
            public IntPtr ptr1, ptr2, ptr3, ptr4, ptr5;
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")]
        private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport("libX11.so.6")]
        private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
        [DllImport("libX11.so.6")]
        private static extern int XFree(IntPtr data);
        [DllImport("libX11.so.6")]
        private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")]
        private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent ev);
        [DllImport("libX11.so.6")]
        private static extern int XFlush(IntPtr display);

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
