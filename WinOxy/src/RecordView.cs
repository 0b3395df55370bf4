using System;
using System.Drawing;
using System.Windows.Forms;

namespace WinOxy
{
    /// <summary>
    /// Вкладка съёма данных: рисует принятые с прибора отсчёты и во время записи сохраняет их в
    /// документ.
    /// </summary>
    internal class RecordView : View
    {
        /// <summary>
        /// Слов данных в одном отсчёте: по одному на каждый из четырёх каналов.
        /// </summary>
        private const int wordsPerSample = Config.CHANNELS;
        private short[] sample = new short[Config.CHANNELS];

        internal RecordView(Document document, bool bOpenMode, bool showPI)
            : base(document, bOpenMode, showPI)
        {
        }

        /// <summary>
        /// Разбивает принятые слова на отсчёты по четыре канала. Служебные слова (старшая тетрада
        /// не 0) декодирует WndProc, здесь они пропускаются, как и неполный отсчёт в конце буфера.
        /// При записи каждый отсчёт пишется в документ пятым каналом со служебным значением,
        /// которое затем сбрасывается.
        /// Возвращает число слов на отсчёт.
        /// </summary>
        internal override int Draw(short[] data, ref short serviceChannel)
        {
            int sampleWords = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if ((data[i] & 0xF000) != 0)
                {
                    continue;
                }
                sample[sampleWords++] = data[i];
                if (sampleWords < wordsPerSample)
                {
                    continue;
                }
                sampleWords = 0;
                if (Config.Status == Config.RecordStatus.Record)
                {
                    short[] record = new short[document.Header.ChanNmb];
                    Array.Copy(sample, record, wordsPerSample);
                    if (record.Length > wordsPerSample)
                    {
                        record[wordsPerSample] = serviceChannel;
                    }
                    document.WriteSample(record);
                }
                serviceChannel = 0;
                // OxyPlot.Draw меняет буфер на месте, поэтому рисуется копия.
                plotOxy.Draw((short[])sample.Clone());
            }
            return wordsPerSample;
        }

        internal void ShowActionList(bool show)
        {
            if (show)
            {
                if (!Controls.Contains(patientActionList))
                {
                    Controls.Add(patientActionList);
                }
                patientActionList.Anchor = AnchorStyles.None;
                patientActionList.Location = new Point((Width - patientActionList.Width) / 2,
                    (Height - patientActionList.Height) / 2);
                patientActionList.BringToFront();
                patientActionList.Show();
            }
            else
            {
                patientActionList.Hide();
            }
        }
    }
}
