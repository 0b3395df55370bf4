namespace WinOxy
{
    /// <summary>
    /// Вкладка просмотра обследования: графики строятся из файла документа.
    /// </summary>
    internal class OpenView : View
    {
        internal OpenView(Document document, bool bOpenMode, bool showPI)
            : base(document, bOpenMode, showPI)
        {
        }

        internal override int Draw()
        {
            return plotOxy.Draw();
        }
    }
}
