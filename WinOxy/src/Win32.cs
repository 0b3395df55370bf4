using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using System.Windows.Forms;

namespace WinOxy
{
    /// <summary>
    /// Вспомогательный класс с функциями win32
    /// </summary>
    public class Win32
    {
        #region Импортируемые процедуры
        /// <summary>
        /// SendMessage blocks until the target window's procedure returns, and gives back its
        /// result. PostMessage only queues the message and returns at once. Passing WParam and
        /// LParam as int limits them to 32 bits.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd, uint Message, int WParam, int LParam);
        [DllImport("User32.dll")]
        public static extern int PostMessage(IntPtr hWnd, uint Message, int WParam, int LParam);

        /// <summary>
        /// GlobalAddAtom returns 0 on failure. Each successful call for the same string raises that
        /// atom's reference count, so every add needs a matching GlobalDeleteAtom.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GlobalAddAtom([MarshalAs(UnmanagedType.LPTStr)] string lpString);
        [DllImport("Kernel32.dll")]
        public static extern int GlobalDeleteAtom(int atom);

        /// <summary>
        /// Calls lpEnumFunc for each top-level window until it returns false.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);
        [DllImport("User32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, int lParam);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(IntPtr hWnd, [MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder lpString, int nMaxCount);
        /// <summary>
        /// nSize counts characters, so it must not exceed the StringBuilder's capacity. The return
        /// value is the number of characters copied, or 0 on failure.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GlobalGetAtomName(int nAtom, [MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder lpBuffer, int nSize);
        
        /// <summary>
        /// DC - дескриптор окна (Device Context, Контекст устройства)
        /// </summary>
        /// <param name="hWnd">хэндл на окно, где будет рисоваться контекст</param>
        /// <returns>Получить DC</returns>
        [DllImport("User32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);
        /// <summary>
        /// Every DC obtained from GetDC must be handed back here with the same hWnd.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("Gdi32.dll")]
        public static extern int BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth,
            int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);
        [DllImport("Gdi32.dll")]
        public static extern int StretchBlt(IntPtr hdcDest, int nXOriginDest, int nYOriginDest,
            int nWidthDest, int nHeightDest, IntPtr hdcSrc, int nXOriginSrc, int nYOriginSrc,
            int nWidthSrc, int nHeightSrc, int dwRop);
        /// <summary>
        /// R2_NOT inverts the destination pixels. Drawing the same line twice in this mode restores
        /// the original image.
        /// </summary>
        [DllImport("Gdi32.dll")]
        public static extern int SetROP2(IntPtr hDC, int fnDrawMode);
        /// <summary>
        /// Private because callers go through MoveTo, which does not need the previous position.
        /// </summary>
        [DllImport("Gdi32.dll")]
        private static extern int MoveToEx(IntPtr hDC, int x, int y, IntPtr lpPoint);
        [DllImport("Gdi32.dll")]
        public static extern int LineTo(IntPtr hDC, int nXEnd, int nYEnd);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hwnd, ref RECT lpRect);

        /// <summary>
        /// Returns a COLORREF. GetPixelColor converts it into a Color.
        /// </summary>
        [DllImport("Gdi32.dll")]
        private static extern Int32 GetPixel(IntPtr hdc, Int32 nXPos, Int32 nYPos);

        /// <summary>
        /// Returns the object previously selected into the DC.
        /// </summary>
        [DllImport("Gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hGdiObj);
        [DllImport("Gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
        [DllImport("Gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int nWidth, int nHeight);
        [DllImport("Gdi32.dll")]
        public static extern int DeleteObject(IntPtr hObject);
        #endregion
        //-----------------------------------------------------
        #region Константы
        public static readonly uint WM_SYSCOMMAND = 0x0112;
        public static readonly uint WM_CLOSE = 0x10;
        public static readonly uint WM_PRINT = 0x0317;
        public static readonly uint WM_POWERBROADCAST = 0x0218;
        public static readonly uint SC_SCREENSAVE = 0xF140;
        public static readonly uint SC_MONITORPOWER = 0xF170;
        public static readonly uint PBT_APMQUERYSUSPEND = 0x0000;
        public static readonly uint SRCCOPY = 0x00CC0020;
        /// <summary>
        /// Returned from a WM_POWERBROADCAST handler to refuse a PBT_APMQUERYSUSPEND request.
        /// </summary>
        public static readonly IntPtr BROADCAST_QUERY_DENY = (IntPtr)1112363332;
        /// <summary>
        /// 0x8020 is WM_APP (0x8000) plus 0x20. It therefore lies above the
        /// WM_USER_* codes 0x8000–0x8005 below and does not collide with them.
        /// </summary>
        public static readonly uint WM_USER_ATOM = 0x8020;
        /// <summary>
        /// 0x8000 is the WM_APP base, kept for an application's own messages (the window system
        /// sends its own in the WM_USER range from 0x0400). The private codes that follow count
        /// up from it by one.
        /// </summary>
        public static readonly uint WM_USER_RECEIVED = 0x8000;
        public static readonly uint WM_USER_TIMEOUT = 0x8001;
        public static readonly uint WM_USER_NOSENSOR = 0x8002;
        public static readonly uint WM_USER_NOPATIENT = 0x8003;
        public static readonly uint WM_USER_BATTERY10 = 0x8004;
        public static readonly uint WM_USER_BATTERY2 = 0x8005;
        /// <summary>
        /// Draw modes for SetROP2.
        /// </summary>
        public const int R2_NOT = 6;
        public const int R2_NOP = 11;

        #region Захват изображения окна
        //----------------------------------
        [Flags()]
        public enum PRF
        {
            // Draw the nonclient area of the window.
            NONCLIENT = 0x02,

            // Draw the client area of the window.
            CLIENT = 0x04,

            // Draw all visible child windows.
            CHILDREN = 0x10,
        }
        /// <summary>
        /// Field order must stay left, top, right, bottom, because GetWindowRect fills this struct
        /// by position.
        /// </summary>
        public struct RECT { public int left, top, right, bottom; }

        //----------------------------------
        #endregion
        #endregion
        //-----------------------------------------------------
        #region Методы
        public static int MoveTo(IntPtr hDC, int x, int y)
        {
            // A null lpPoint tells GDI not to report the previous current position.
            return MoveToEx(hDC, x, y, IntPtr.Zero);
        }
        public static Rectangle GetWindowRectangle(IntPtr hWnd)
        {
            RECT Win32;
            Win32 = new RECT();
            // GetWindowRect gives screen coordinates of the whole window, including its frame. On
            // failure an empty Rectangle is returned instead.
            if (GetWindowRect(hWnd, ref Win32) == false)
            {
                return Rectangle.Empty;
            }
            return Rectangle.FromLTRB(Win32.left, Win32.top, Win32.right, Win32.bottom);
        }
        public static Color GetPixelColor(IntPtr hDC, int x, int y)
        {
            // A COLORREF is laid out as 0x00BBGGRR, so red sits in the low byte. For example,
            // 0x00FF8040 gives R=0x40, G=0x80, B=0xFF. The result is always opaque. A point
            // outside the clip region yields CLR_INVALID (0xFFFFFFFF), which comes out as white.
            Int32 colorref = GetPixel(hDC, x, y);
            return Color.FromArgb((Byte)colorref, (Byte)(colorref >> 8), (Byte)(colorref >> 16));
        }
        /// <summary>
        /// Преобразовать массив символов в строку
        /// </summary>
        /// <param name="array">Массив символов</param>
        /// <param name="IsWithNull">Считывать ли, что строка заканчивается на строку (например, путь) или отображать символ 0?</param>
        /// <returns>Полученная строка</returns>
        public static string CharArrayToString(char[] array, bool IsWithNull)
        {
            string s = "";
            for (int i = 0; i < array.Length; i++)
            {
                // Zero characters are skipped, not treated as the end of the string. With
                // IsWithNull false, {'a','\0','b'} gives "ab". With IsWithNull true the zero is
                // kept, giving a string of length 3.
                if (array[i] != 0 || IsWithNull)
                    s += array[i];
            }
            return s;
        }
        /// <summary>
        /// Очистить массив символов от мусора
        /// </summary>
        /// <param name="array">Массив символов</param>
        public static void ClearString(char[] array)
        {
            // Overwrites every element, so the array's length is unchanged.
            for (int i = 0; i < array.Length; i++)
                array[i] = '\0';
        }
        public static Image GetImageFromHwnd(IntPtr hwnd, bool includeChildren)
        {
            // If the handle is not a valid window, this is Rectangle.Empty. A 0×0 Bitmap then
            // makes the constructor below throw ArgumentException.
            Rectangle rect = GetWindowRectangle(hwnd);
            Bitmap image = null;
            //create bitmap with 24-bit colour depth
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(rect.Width, rect.Height, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(bitmap);
            IntPtr hDC = g.GetHdc();
            // GetHbitmap creates a separate GDI bitmap. The window is printed into it, not into
            // the managed bitmap.
            IntPtr srcHDC = bitmap.GetHbitmap();
            IntPtr oldObject = SelectObject(hDC, srcHDC);

            try
            {
                PRF flags = Win32.PRF.NONCLIENT | Win32.PRF.CLIENT;
                if (includeChildren)
                    flags |= Win32.PRF.CHILDREN;

                // WM_PRINT asks the window to paint itself into hDC, with flags choosing which
                // areas to include. It works only for windows that handle the message.
                Win32.SendMessage(hwnd, WM_PRINT, (int)hDC, (int)flags);
                // save the result in an image
                image = System.Drawing.Image.FromHbitmap(srcHDC);
            }
            catch
            {
            }

            // The order matters here. The GDI bitmap is taken out of the DC and deleted before the
            // HDC is returned to Graphics, and Graphics is disposed before the Bitmap it wraps.
            SelectObject(hDC, oldObject);
            Win32.DeleteObject(srcHDC);
            // free unmanaged DC
            g.ReleaseHdc(hDC);
            g.Dispose();
            bitmap.Dispose();

            // Null if printing or copying threw, because the exception is swallowed above.
            return image;
        }
        #endregion
    }
}
