using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace WinOxy
{
    static class Program
    {
        /// <summary>
        /// Папка файлов обследований в документах пользователя; NewInvestigation создаёт в ней
        /// новые исследования. Имя в нижнем регистре: путь к обследованию, переданный второму
        /// запуску или OxyImporter, приводится к нижнему регистру.
        /// </summary>
        internal static string OxyFilesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "oxyfiles") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Главное окно уже запущенной программы, если оно есть.
        /// </summary>
        private static IntPtr runningWindow = IntPtr.Zero;

        /// <summary>
        /// Главная точка входа для приложения.
        /// Без аргумента - стартовая страница; "-new" - новое обследование из PatData.dat;
        /// путь к файлу - просмотр; "-mdbs" с путём - просмотр из базы данных.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            int runStatus = -10;
            string fileName = "";
            if (args.Length > 0)
            {
                if (args[0].ToLower() == "-new")
                {
                    runStatus = 1;
                }
                else if (args[0].ToLower() == "-mdbs")
                {
                    if (args.Length > 1)
                    {
                        runStatus = 4;
                        fileName = args[1];
                    }
                }
                else
                {
                    runStatus = 2;
                    fileName = args[0];
                }
            }

            // Если программа уже запущена, аргумент передаётся её окну глобальным атомом (0 - без
            // аргумента), а окно выводится на передний план обработчиком WM_USER_ATOM.
            Win32.EnumWindows(new Win32.EnumWindowsProc(findRunningWindow), 0);
            if (runningWindow != IntPtr.Zero)
            {
                int atom = 0;
                if (args.Length > 0)
                {
                    atom = Win32.GlobalAddAtom(args[args.Length - 1]);
                }
                Win32.PostMessage(runningWindow, Win32.WM_USER_ATOM, atom, 0);
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new OxyMainFrm(runStatus, fileName));
        }

        /// <summary>
        /// Заголовок главного окна: "WinOxy" или "WinOxy - [путь к обследованию]".
        /// </summary>
        private static bool findRunningWindow(IntPtr hWnd, int lParam)
        {
            StringBuilder title = new StringBuilder(255);
            Win32.GetWindowText(hWnd, title, title.Capacity);
            string text = title.ToString();
            if (text == Properties.Resources.stringWinOxy || text.StartsWith(Properties.Resources.stringWinOxy + " - ["))
            {
                runningWindow = hWnd;
                return false;
            }
            return true;
        }
    }
}
