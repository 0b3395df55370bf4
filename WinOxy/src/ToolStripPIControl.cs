using System.Windows.Forms;

namespace WinOxy
{
    /// <summary>
    /// Размещает тренд перфузионного индекса на панели инструментов вида.
    /// </summary>
    internal class ToolStripPIControl : ToolStripControlHost
    {
        internal ToolStripPIControl(Document document, bool isOpenMode, Config.TrendType type)
            : base(new TrendPlot(document, isOpenMode, type))
        {
        }

        internal TrendPlot TrendPlot
        {
            get { return (TrendPlot)Control; }
        }
    }
}
