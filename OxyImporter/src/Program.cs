/*
 * Reads the patient and examination record from the oxymeter file named by the first command-line
 * argument and writes its fields as text lines to OxyData.imp in the program's folder. The header
 * is read first, from offset 0, because it holds both the record's offset and the version that
 * selects the record's byte layout. The output file is deleted before anything else, so when no
 * argument is given or the named file does not exist, no output file is left behind.
 */
namespace OxyImporter
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using OxyImporter.Properties;

    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Cursor.Current = Cursors.WaitCursor;

            string patInfoFileName = Application.StartupPath + "\\OxyData.imp";
            FileInfo fi = new FileInfo(patInfoFileName);
            // FileInfo.Delete does nothing when the file is absent, so a first run does not fail
            // here.
            fi.Delete();

            if (args.Length > 0)
            {
                string invOxyFilename = args[0].ToLower();

                if (File.Exists(invOxyFilename))
                {
                    FileStream stream = new FileStream(invOxyFilename, FileMode.Open, FileAccess.Read, FileShare.Read);

                    OxyHeader oxyHeader = new OxyHeader("");

                    stream.Seek(0, SeekOrigin.Begin);

                    oxyHeader.Deserialize(stream);

                    OxyInvInfo oxyInvInfo = new OxyInvInfo("");

                    // The record lies at whatever position the header gives, not necessarily right
                    // after it. The header's Version must be passed on, because Deserialize picks
                    // one of two layouts by it.
                    stream.Seek(oxyHeader.InvInfoOffset, SeekOrigin.Begin);

                    oxyInvInfo.Deserialize(stream, oxyHeader.Version);



                    // Nineteen lines are written in a fixed order that differs from the field
                    // order in the file: profession and area come after the stated diagnosis.
                    // Whatever reads OxyData.imp depends on this exact sequence. Dates use the
                    // current culture's short date and long time formats.
                    StreamWriter sw = new StreamWriter(patInfoFileName, false, System.Text.Encoding.Default);

                    sw.WriteLine(CharArrayToString(oxyInvInfo.PatName, false));
                    sw.WriteLine(oxyInvInfo.PatBorn.ToShortDateString());
                    sw.WriteLine(CharArrayToString(oxyInvInfo.PatGender, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.PatSertif, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.PatAddress, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.PatPhone, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.PatJob, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.PatPassport, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.InvAssignment, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.DiseaseDoc, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.PatProfession, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.PatArea, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.InvName, false));
                    sw.WriteLine(oxyInvInfo.InvDateTime.ToShortDateString());
                    sw.WriteLine(oxyInvInfo.InvDateTime.ToLongTimeString());
                    sw.WriteLine(CharArrayToString(oxyInvInfo.InvPatAge, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.Disease, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.Comments, false));
                    sw.WriteLine(CharArrayToString(oxyInvInfo.Doctor, false));

                    sw.Close();

                    stream.Close();
                }
            }

            Cursor.Current = Cursors.Default;
            Application.Exit();
        }

        /// <summary>
        /// Concatenates the chars and skips every NUL unless IsWithNull is true. NULs are dropped
        /// anywhere in the array, not only at the end, so {'A','\0','B'} gives "AB". An empty array
        /// gives an empty string.
        /// </summary>
        private static string CharArrayToString(char[] array, bool IsWithNull)
        {
            string res = "";
            for (int i = 0; i < array.Length; i++)
            {
                if ((array[i] != 0) | IsWithNull)
                {
                    res = res + array[i];
                }
            }

            return res;
        }
    }
}
