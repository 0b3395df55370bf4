/*
 * Holds one document's sections in memory and maps them onto a single file through the shared
 * docFile stream. CreateDocument fills the header, investigation, montage and channel sections
 * from Config and the caller, works out each section's offset, creates the file and writes those
 * sections. OpenDocument instead reads them back through loadHeaders, together with the fragment
 * and trend lists. While recording, WriteSample appends sample frames to the end of the file and
 * ReadSamples reads them back by index from OxyDataOffset. CloseDocument can rewrite the headers
 * with the fragment and trend lists before it closes the stream, which is the step that stores the
 * in-memory sample count.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.IO;
using System.Collections;

namespace WinOxy
{
    //Класс хранение документов обработки данных.
    class Document
    {
        //Общая информация документа
        internal int DocID = -1;
        /// <summary>
        /// An empty path makes CreateDocument and OpenDocument return false before they touch the
        /// file.
        /// </summary>
        internal String DocPath = "";

        //публичные переменные внутреннего интерфейса
        internal bool IsRecordRunned;
        /// <summary>
        /// Together with IsRecordRunned, this decides what CloseDocument does: when both are false,
        /// the file is deleted after it is closed.
        /// </summary>
        internal bool IsOpenMode;

        /// <summary>
        /// Starts with the OxyHeader defaults: current format version, the maximum channel count
        /// and two bytes per channel value.
        /// </summary>
        internal OxyHeader Header = new OxyHeader("");
        internal OxyInvInfo Investigation = new OxyInvInfo("");
        internal OxyMontage Montage = new OxyMontage("");
        /// <summary>
        /// Sized by OXY_FORMAT.OXY_MAX_CHANNELS, so a ChanNmb read from a file may not exceed this
        /// length; loadHeaders checks that before its loops.
        /// </summary>
        internal OxyChannel[] Channels = new OxyChannel[OXY_FORMAT.OXY_MAX_CHANNELS];
        //упорядоченный список виртуальных файлов-фрагментов
        internal ArrayList Fragments = new ArrayList();
        //тренды
        internal ArrayList Trends = new ArrayList();

        //внутреннии переменные класса
        private FileStream docFile;

        /// <summary>
        /// Sets DocID to 0, replacing the -1 initializer, and leaves the path empty, so the
        /// document cannot be created or opened until DocPath is set.
        /// </summary>
        internal Document()
            : this(0, "")
        {
        }

        internal Document(int docID, String docPath)
        {
            this.DocID = docID;
            this.DocPath = docPath;
        }

        //режимы работы с файлом: создание, открытие
        internal bool CreateDocument(OxyInvInfo inv, bool isOpenMode)
        {
            // Returns before any section is changed, so a failed call leaves the earlier state in
            // place.
            if (DocPath == "")
            {
                return false;
            }
            this.IsOpenMode = isOpenMode;
            //Инициализация секций файла
            //Header
            this.Header.SamplingRate = Config.SamplingRate;
            // The channel loop below uses this count, so every slot up to the maximum gets a fresh
            // channel.
            this.Header.ChanNmb = OXY_FORMAT.OXY_MAX_CHANNELS;
            //Investigation
            this.Investigation = inv;
            //Montage
            this.Montage.ViewMode = Config.ViewMode;
            this.Montage.SpeedCode = Config.SpeedCode;
            this.Montage.GainCode = Config.GainCode;
            this.Montage.IsOverlayPlots = Config.OverlayPlots;
            this.Montage.IsClippingPlots = Config.ClippingPlots;
            this.Montage.PulseViewType = Config.PulseViewType;
            this.Montage.PulseColor = Config.PulseColor;
            this.Montage.SaturViewType = Config.SaturViewType;
            this.Montage.SaturColor = Config.SaturColor;
            //Channels
            int i;

            // Each slot gets a new channel with neutral calibration 1.0 and baseline 0 before its
            // name, code and colour are set.
            for (i = 0; i < this.Header.ChanNmb; i++)
            {
                Channels[i] = new OxyChannel("");
                Channels[i].Calibration = 1.0F;
                Channels[i].BaseLine = 0.0F;
            }
            string str ="";

            Channels[0].Code = 0;
            str = Properties.Resources.stringKConst;
            // CopyTo throws when the resource string is longer than ChannelName, and that
            // exception is not caught here.
            str.CopyTo(0, this.Channels[0].ChannelName, 0, str.Length);
            Channels[0].IsShowChannel = Config.ShowKConstCnannel;
            Channels[0].Color = Config.KConstCnannelColor;

            Channels[1].Code = 1;
            str = Properties.Resources.stringIKConst;
            str.CopyTo(0, this.Channels[1].ChannelName, 0, str.Length);
            Channels[1].IsShowChannel = Config.ShowIKConstCnannel;
            Channels[1].Color = Config.IKConstCnannelColor;
            
            Channels[2].Code = 2;
            str = Properties.Resources.stringKVar;
            str.CopyTo(0, this.Channels[2].ChannelName, 0, str.Length);
            Channels[2].IsShowChannel = Config.ShowKVarCnannel;
            Channels[2].Color = Config.KVarCnannelColor;

            Channels[3].Code = 3;
            str = Properties.Resources.stringIKVar;
            str.CopyTo(0, this.Channels[3].ChannelName, 0, str.Length);
            Channels[3].IsShowChannel = Config.ShowIKVarCnannel;
            Channels[3].Color = Config.IKVarCnannelColor;

            // The fifth, hidden channel exists only when the format allows five channels; it takes
            // code 7, after codes 0 to 3 above.
            if (OXY_FORMAT.OXY_MAX_CHANNELS == 5)
            {
                Channels[4].Code = 7;
                str = "Service";
                str.CopyTo(0, this.Channels[4].ChannelName, 0, str.Length);
                Channels[4].IsShowChannel = false;
                Channels[4].Color = 0;
            }
            //Рассчитываем смещение для доступа к геометрии документа
            this.Header.InvInfoOffset = this.Header.GetSize();
            this.Header.MontageInfoOffset = this.Header.InvInfoOffset + Investigation.GetSize(this.Header.Version);
            this.Header.ChanListOffset = this.Header.MontageInfoOffset + Montage.GetSize(this.Header.Version);
            // Samples start right after the last channel record; with five channels the fifth
            // record's size is added below.
            this.Header.OxyDataOffset = this.Header.ChanListOffset +
                Channels[0].GetSize(this.Header.Version) +
                Channels[1].GetSize(this.Header.Version) +
                Channels[2].GetSize(this.Header.Version) +
                Channels[3].GetSize(this.Header.Version);
            if (OXY_FORMAT.OXY_MAX_CHANNELS == 5)
            {
                Header.OxyDataOffset += Channels[4].GetSize(this.Header.Version);
            }
            // Zero marks a list that has not been placed yet; SaveHeaders then puts it at the
            // current end of the file.
            this.Header.FragListOffset = 0;
            this.Header.TrendsOffset = 0;
            //Создание потока
            try
            {
                // FileMode.Create truncates any existing file at DocPath, and FileShare.ReadWrite
                // lets other handles open the file while it is being written.
                docFile = new FileStream(DocPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                // Only the fixed sections are written here, so samples that WriteSample later
                // appends at the end land after the channel records.
                this.SaveHeaders(false);
            }
            catch (Exception e)
            {
                MessageBox.Show(this.ToString() + " Exception: " + e.Message);
                return false;
            }
            return true;
        }

        internal bool OpenDocument()
        {
            if (DocPath == "")
            {
                return false;
            }
            try
            {
                // A missing file returns false without opening anything, and IsOpenMode stays
                // unchanged.
                FileInfo fI = new FileInfo(DocPath);
                if (fI.Exists)
                {
                    // Opened read/write so that CloseDocument(true) can rewrite the headers and
                    // lists in place.
                    docFile = fI.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                    loadHeaders();
                    // Open mode keeps CloseDocument from deleting the file.
                    IsOpenMode = true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this.ToString() + " Exception: " + e.Message);
            }
            return true;
        }

        //информация о текущем документе
        internal String GetPatientName()
        {
            // A zero first character means no name was stored, so the resource fallback text is
            // returned.
            if (Investigation.PatName[0] != 0)
            {
                return Win32.CharArrayToString(Investigation.PatName, false);
            }
            else
            {
                return Properties.Resources.stringUnknown;
            }
        }

        //работа с фрагментами записи
        internal void AddFragment(string fragName, int startTime, int offsetTime, int size)
        {
            OxyFragment fragment = new OxyFragment("");
			
            // fragName must fit in FragName, or CopyTo throws out of this method.
            fragName.CopyTo(0,fragment.FragName,0,fragName.Length);
            fragment.StartTime = startTime;
            fragment.OffsetTime = offsetTime;
            fragment.Size = size;
            // The list order is the file order: SaveHeaders writes the fragments into consecutive
            // slots in this order.
            Fragments.Add(fragment);
        }

        /// <summary>
        /// Trends are kept only in memory until CloseDocument saves them through SaveHeaders(true).
        /// </summary>
        internal void AddTrend(short pulse, short satur, short PI)
        {
            OxyTrend trend = new OxyTrend("");

            trend.PulseValue = pulse;
            trend.SaturValue = satur;
            trend.PIValue = PI;
            Trends.Add(trend);
        }

        internal bool CloseDocument(bool isNeedSave)
        {
            // A document whose file was never made, or is closed already, has nothing to close.
            if (docFile == null || !docFile.CanRead || docFile.SafeFileHandle.IsClosed)
            {
                return false;
            }
            else
            {
                // Saving here is what stores SampleNmb, which WriteSample only counts in memory,
                // together with the fragment and trend lists.
                if (isNeedSave)
                {
                    SaveHeaders(true);
                }
                // Flushing before Close pushes any buffered bytes to disk before the handle goes
                // away.
                docFile.Flush();
                docFile.Close();
                // A document that neither recorded nor was opened is deleted once its stream is
                // closed.
                if (!IsRecordRunned && !IsOpenMode)
                {
                    //удаляем файл в праде его созданим для тестирования
                    FileInfo fI = new FileInfo(DocPath);
                    if (fI.Exists)
                    {
                        fI.Delete();
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// The lists are written before the header so that any new FragListOffset or TrendsOffset
        /// set here goes into the header written afterwards.
        /// </summary>
        internal bool SaveHeaders(bool isSaveFragmentsAndTrends)
        {
            if (docFile == null)
            {
                return false;
            }
            try
            {
                //если необходимо сохранить список фрагментов
                if (isSaveFragmentsAndTrends)
                {
                    if (this.Fragments.Count > 0)
                    {
                        // A list that has grown since it was placed moves to the end of the file,
                        // so that it overwrites nothing after it.
                        if (this.Header.FragListOffset == 0 || this.Fragments.Count > this.Header.FragNmb)
                        {
                            //первый раз записываем список фрагментов
                            this.Header.FragListOffset = (int)docFile.Length;
                            this.Header.FragNmb = (short)this.Fragments.Count;
                        }
                        //дополняем список фрагментов
                        int i = 0;

                        foreach (OxyFragment frag in Fragments)
                        {
                            docFile.Seek(this.Header.FragListOffset + (frag.GetSize(this.Header.Version) * i), SeekOrigin.Begin);
                            frag.Serialize(docFile, this.Header.Version);
                            i++;
                        }
                    }
                    //если необходимо сохранить список трендов
                    if (this.Trends.Count > 0)
                    {
                        // Uses the same placement rule as the fragments above, with TrendsOffset
                        // and TrendNmb.
                        if (this.Header.TrendsOffset == 0 || this.Trends.Count > this.Header.TrendNmb)
                        {
                            //первый раз записываем список трендов
                            this.Header.TrendsOffset = (int)docFile.Length;
                            this.Header.TrendNmb = (short)this.Trends.Count;
                        }
                        //дополняем список трендов
                        int i = 0;

                        foreach (OxyTrend trend in Trends)
                        {
                            docFile.Seek(this.Header.TrendsOffset + (trend.GetSize() * i), SeekOrigin.Begin);
                            trend.Serialize(docFile);
                            i++;
                        }
                    }
                }
                //заполняем оставшиеся секции
                docFile.Seek(0, SeekOrigin.Begin);
                this.Header.Serialize(docFile);
                //Investigation
                docFile.Seek(Header.InvInfoOffset, SeekOrigin.Begin);
                this.Investigation.Serialize(docFile, this.Header.Version);
                //Montage
                docFile.Seek(Header.MontageInfoOffset, SeekOrigin.Begin);
                this.Montage.Serialize(docFile, this.Header.Version);
                //Channels
                int j;
                // Channel j is written at ChanListOffset plus j times the record size, so every
                // channel record has the size of one record for this Version.
                for (j = 0; j < this.Header.ChanNmb; j++)
                {
                    docFile.Seek(this.Header.ChanListOffset + (Channels[j].GetSize(this.Header.Version) * j), SeekOrigin.Begin);
                    Channels[j].Serialize(docFile, this.Header.Version);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this.ToString() + " Exception: " + e.Message);
            }
            return true;
        }

        //заполнение геометрии класса из существующего потока
        private bool loadHeaders()
        {
            if (docFile == null)
            {
                return false;
            }
            try
            {
                //Header
                docFile.Seek(0, SeekOrigin.Begin);
                this.Header.Deserialize(docFile);
                // The exception is caught below and shown, and the rest of the sections are then
                // skipped.
                if ((this.Header.ChanNmb < 0) || (this.Header.ChanNmb > this.Channels.Length))
                {
                    throw new InvalidDataException("Invalid channel count: " + this.Header.ChanNmb.ToString());
                }
                // A version-1 header with a zero trend interval gets 1, the same default the
                // OxyHeader constructor sets.
                if ((this.Header.Version == 1) && (this.Header.TrendsInterval == 0))
                {
                    this.Header.TrendsInterval = 1;
                }
                //Investigation
                docFile.Seek(Header.InvInfoOffset, SeekOrigin.Begin);
                this.Investigation.Deserialize(docFile, this.Header.Version);
                //Montage
                docFile.Seek(Header.MontageInfoOffset, SeekOrigin.Begin);
                this.Montage.Deserialize(docFile, this.Header.Version);
                //Channels
                for (int i = 0; i < this.Header.ChanNmb; i++)
                {
                    docFile.Seek(Header.ChanListOffset + (this.Channels[i].GetSize(this.Header.Version) * i), SeekOrigin.Begin);
                    Channels[i].Deserialize(docFile, this.Header.Version);
                }
                //Frags
                if (this.Header.FragNmb > 0)
                {
                    // Each fragment is added to whatever Fragments already holds.
                    for (int i = 0; i < this.Header.FragNmb; i++)
                    {
                        OxyFragment frag = new OxyFragment("");

                        docFile.Seek(Header.FragListOffset + (frag.GetSize(this.Header.Version) * i), SeekOrigin.Begin);
                        frag.Deserialize(docFile, this.Header.Version);
                        Fragments.Add(frag);
                    }
                }
                //Trends
                if (this.Header.TrendNmb > 0)
                {
                    for (int i = 0; i < this.Header.TrendNmb; i++)
                    {
                        OxyTrend trend = new OxyTrend("");

                        docFile.Seek(Header.TrendsOffset + (trend.GetSize() * i), SeekOrigin.Begin);
                        trend.Deserialize(docFile);
                        Trends.Add(trend);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this.ToString() + " Exception: " + e.Message);
            }
            return true;
        }

        //чтение/запись сэмплов
        internal bool WriteSample(short[] buffer)
        {
            if (docFile == null)
            {
                return false;
            }
            try
            {
                //конвертируем из short в byte
                int len = buffer.Length * sizeof(short);
                byte[] buf = new byte[len];
                Buffer.BlockCopy(buffer, 0, buf, 0, len);
                //записываем в конец
                BinaryWriter bw = new BinaryWriter(docFile);
                // Seeking to the end puts the sample after everything written so far, wherever
                // SaveHeaders left the position.
                bw.Seek(0, SeekOrigin.End);
                bw.Write(buf, 0, len);
                bw.Flush();
                //инкрементируем количество сэмплов
                this.Header.SampleNmb++;
            }
            catch (Exception e)
            {
                MessageBox.Show(this.ToString() + " Exception: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Метод возвращает часть сэмплов из файла
        /// </summary>
        /// <param name="start">Номер первого сэмпла который нужно вернуть</param>
        /// <param name="length">Количество сэмплов для возвращения</param>
        /// <param name="data">Выходной массив данных</param>
        /// <returns>True - при успешном завершении, иначе False</returns>
        internal bool ReadSamples(int start, ref int length, ref short[,] data)
        {
            if (docFile == null)
            {
                return false;
            }
            //Проверяем доступность файла для доступа
            if (start >= Header.SampleNmb)
            {
                return true;
            }
            if ((Header.ChanNmb <= 0) || (Header.ChanNmb > Channels.Length) || (Header.SampleBytes <= 0))
            {
                return false;
            }
            //Рассчитаем смещение для чтения
            long offsetForRead = Header.OxyDataOffset + ((long)start * Header.ChanNmb * Header.SampleBytes);
            if ((offsetForRead < 0) || (offsetForRead > docFile.Length))
            {
                return false;
            }
            docFile.Seek(offsetForRead, SeekOrigin.Begin);
            //проверяем количество возвращаемых сэмплов
            if (start + length > Header.SampleNmb)
            {
                length = Header.SampleNmb - start;
            }
            //buffer
            BinaryReader br = new BinaryReader(docFile);
            long wanted = (long)length * Header.ChanNmb * Header.SampleBytes;
            // The read is limited by the byte capacity of data and by the bytes left in the file.
            // Example: wanted 100, data holds 100 bytes, and 60 remain in the file, so 60 bytes
            // are read.
            long available = Math.Min((long)Buffer.ByteLength(data), docFile.Length - offsetForRead);
            int len = (int)Math.Max(0L, Math.Min(wanted, available));
            byte[] buf = new byte[len];

            buf = br.ReadBytes(len);
            // ReadBytes can return fewer bytes at the end of the stream, so the copy uses the real
            // count.
            len = buf.Length;
            // BlockCopy fills data in row-major order from [0,0], so data[i,c] is sample i,
            // channel c when the second dimension equals ChanNmb; elements past len keep their old
            // values.
            Buffer.BlockCopy(buf, 0, data, 0, len);
            return true;
        }
    }
}
