using System;
using System.IO;
using System.Windows.Forms;

namespace WinOxy
{
    static class Program
    {
        /// <summary>
        /// Папка файлов обследований; NewInvestigation создаёт в ней новые исследования.
        /// </summary>
        internal static string OxyFilesPath = Path.Combine(Application.StartupPath, "OxyFiles") + Path.DirectorySeparatorChar;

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

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new OxyMainFrm(runStatus, fileName));
        }
    }
}
