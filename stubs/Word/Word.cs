// Plain stand-in for Microsoft Word's interop assembly, which no package serves and whose
// program is not on this machine. It holds only the types and members that WinOxy calls and
// works on the .doc file as plain UTF-8 text: Documents.Open reads it, every insert through
// Content is written to the file at once, Documents.Add and SaveAs create a new file.
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }

    public enum WdNewDocumentType { wdNewBlankDocument = 0 }

    public enum WdSaveFormat { wdFormatDocument = 0 }

    public interface Application
    {
        Documents Documents { get; }
        bool Visible { get; set; }
    }

    public class ApplicationClass : Application
    {
        private Documents documents = new Documents();

        public Documents Documents
        {
            get { return documents; }
        }

        public bool Visible { get; set; }
    }

    public class Documents
    {
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
            ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate,
            ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate,
            ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = (string)FileName;
            return new Document(path, File.ReadAllText(path, System.Text.Encoding.UTF8));
        }

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            return new Document(null, "");
        }
    }

    public class Document
    {
        internal string Path;
        internal StringBuilder Text;

        internal Document(string path, string text)
        {
            Path = path;
            Text = new StringBuilder(text);
        }

        /// <summary>
        /// A range over the whole document, made anew on each call.
        /// </summary>
        public Range Content
        {
            get { return new Range(this); }
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments,
            ref object Password, ref object AddToRecentFiles, ref object WritePassword,
            ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
            ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding,
            ref object AddBiDiMarks)
        {
            Path = (string)FileName;
            Save();
        }

        public void Activate()
        {
        }

        internal void Save()
        {
            if (Path != null)
            {
                File.WriteAllText(Path, Text.ToString(), System.Text.Encoding.UTF8);
            }
        }
    }

    public class Range
    {
        private Document document;

        internal Range(Document document)
        {
            this.document = document;
        }

        public void Collapse(ref object Direction)
        {
        }

        public void InsertAfter(string Text)
        {
            document.Text.Append(Text);
            document.Save();
        }

        public void InsertParagraphAfter()
        {
            document.Text.Append("\r\n");
            document.Save();
        }
    }
}
