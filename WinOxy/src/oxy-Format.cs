/*
 * Defines the format constants and the header record at the start of every document file.
 * OxyHeader writes and reads its fields in one fixed order with BinaryWriter and BinaryReader, and
 * its GetSize gives the byte count that Document uses as the offset of the first section after it.
 */
using System;

namespace WinOxy
{
    //общая информация о данном формате
    struct OXY_FORMAT
    {
        internal static short OXY_SIGNATURE = 0x0D01;
        internal static short OXY_FILE_VERSION = 0x02;
        /// <summary>
        /// Document sizes its channel array with this value, and it adds the fifth channel only
        /// when the value is 5.
        /// </summary>
        internal static short OXY_MAX_CHANNELS = 5;
        internal static short OXY_MAX_FRAGMENTS = 256;
    }

    //Заголовок
    struct OxyHeader
    {
        internal short Type;
        internal short Version;

        internal int SamplingRate;
        internal short ChanNmb;
        internal short FragNmb;

        /// <summary>
        /// Bytes per channel value, used as the stride factor in ReadSamples.
        /// </summary>
        internal short SampleBytes;
        /// <summary>
        /// Counts sample frames, one per WriteSample call.
        /// </summary>
        internal int SampleNmb;

        internal int TrendNmb;
        internal bool IsOnlyTrends;

        internal int InvInfoOffset;
        internal int MontageInfoOffset;
        internal int ChanListOffset;
        internal int OxyDataOffset;
        /// <summary>
        /// Zero here and in TrendsOffset means the list has not been placed in the file.
        /// </summary>
        internal int FragListOffset;
        internal int TrendsOffset;

        internal int TrendsInterval;

        internal int Reserved1, Reserved2, Reserved3;

        internal OxyHeader(String param)
        {
            this.Type = OXY_FORMAT.OXY_SIGNATURE;
            this.Version = OXY_FORMAT.OXY_FILE_VERSION;

            this.SamplingRate = Config.SamplingRate;
            this.ChanNmb = OXY_FORMAT.OXY_MAX_CHANNELS;
            this.FragNmb = 0;

            this.SampleBytes = 2;
            this.SampleNmb = 0;

            TrendNmb = 0;
            IsOnlyTrends = false;

            this.InvInfoOffset = this.MontageInfoOffset = this.ChanListOffset = this.OxyDataOffset =
                this.FragListOffset = this.TrendsOffset = 0;

            TrendsInterval = 1;

            this.Reserved1 = this.Reserved2 = this.Reserved3 = 0;
        }

        //сериализация
        internal bool Serialize(System.IO.FileStream stream)
        {
            if (!stream.CanWrite)
            {
                return false;
            }
            // The writer is not disposed, because disposing it would close the document stream.
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(stream);
            bw.Write(this.Type);
            bw.Write(this.Version);

            bw.Write(this.SamplingRate);
            bw.Write(this.ChanNmb);
            bw.Write(this.FragNmb);

            bw.Write(this.SampleBytes);
            bw.Write(this.SampleNmb);

            bw.Write(this.TrendNmb);
            // BinaryWriter writes a bool as one byte, which GetSize counts with sizeof(bool).
            bw.Write(this.IsOnlyTrends);

            bw.Write(this.InvInfoOffset);
            bw.Write(this.MontageInfoOffset);
            bw.Write(this.ChanListOffset);
            bw.Write(this.OxyDataOffset);
            bw.Write(this.FragListOffset);
            bw.Write(this.TrendsOffset);

            bw.Write(this.TrendsInterval);

            bw.Write(this.Reserved1);
            bw.Write(this.Reserved2);
            bw.Write(this.Reserved3);

            bw.Flush();

            return true;
        }
        internal bool Deserialize(System.IO.FileStream stream)
        {
            if (!stream.CanRead)
            {
                return false;
            }
            System.IO.BinaryReader br = new System.IO.BinaryReader(stream);
            // The fields are read in exactly the order Serialize writes them, so any new field
            // must be added to Serialize, Deserialize and GetSize alike.
            this.Type = br.ReadInt16();
            this.Version = br.ReadInt16();

            this.SamplingRate = br.ReadInt32();
            this.ChanNmb = br.ReadInt16();
            this.FragNmb = br.ReadInt16();

            this.SampleBytes = br.ReadInt16();
            this.SampleNmb = br.ReadInt32();

            this.TrendNmb = br.ReadInt32();
            this.IsOnlyTrends = br.ReadBoolean();

            this.InvInfoOffset = br.ReadInt32();
            this.MontageInfoOffset = br.ReadInt32();
            this.ChanListOffset = br.ReadInt32();
            this.OxyDataOffset = br.ReadInt32();
            this.FragListOffset = br.ReadInt32();
            this.TrendsOffset = br.ReadInt32();

            this.TrendsInterval = br.ReadInt32();

            this.Reserved1 = br.ReadInt32();
            this.Reserved2 = br.ReadInt32();
            this.Reserved3 = br.ReadInt32();

            return true;
        }

        /// <summary>
        /// Example: 5 shorts = 10, 3 ints = 12, the bool = 1, 6 offsets = 24, and TrendsInterval
        /// plus 3 reserved ints = 16, which makes 63 bytes, the count Serialize writes.
        /// </summary>
        internal int GetSize()
        {
            return 
                sizeof(short) * 5 +
                sizeof(int) * 3 + 
                sizeof(bool) +
                sizeof(int) * 6+
                sizeof(int) * 4;
        }
    };
}
