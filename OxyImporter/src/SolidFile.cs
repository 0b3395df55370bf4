/*
 * Defines the binary layout of an oxymeter file: a fixed header and a patient and examination
 * record, each with matching Serialize and Deserialize methods over a FileStream. Both work at the
 * stream's current position. The header carries the record's offset and the version number that
 * the record's methods need to choose their layout. Field order in each Serialize must match its
 * Deserialize exactly, because nothing in the stream marks where one field ends and the next
 * begins. GetSize gives the byte lengths of these layouts.
 */
namespace OxyImporter
{
    using System;
    using System.IO;

    /// <summary>
    /// Values the OxyHeader constructor copies into a new header; Deserialize does not compare the
    /// values it reads against them.
    /// </summary>
    internal struct OXY_FORMAT
    {
        internal static short OXY_SIGNATURE = 0xD01;
        internal static short OXY_FILE_VERSION = 2;
        internal static short OXY_MAX_CHANNELS = 5;
        internal static short OXY_MAX_FRAGMENTS = 256;
    }


    /// <summary>
    /// File header whose serialized form is 63 bytes (see GetSize).
    /// </summary>
    internal struct OxyHeader
    {
        internal short Type;
        internal short Version;
        internal int SamplingRate;
        internal short ChanNmb;
        internal short FragNmb;
        internal short SampleBytes;
        internal int SampleNmb;
        internal int TrendNmb;

        internal bool IsOnlyTrends;

        /// <summary>
        /// Positions of the file's sections measured from the start of the stream; Program seeks to
        /// InvInfoOffset before reading the record.
        /// </summary>
        internal int InvInfoOffset;
        internal int MontageInfoOffset;
        internal int ChanListOffset;
        internal int OxyDataOffset;
        internal int FragListOffset;
        internal int TrendsOffset;

        internal int TrendsInterval;

        internal int Reserved1;
        internal int Reserved2;
        internal int Reserved3;

        /// <summary>
        /// The string argument is unused. It exists because a C# struct of this kind could not
        /// declare its own parameterless constructor, and new OxyHeader() would leave every field
        /// zero instead of these defaults.
        /// </summary>
        internal OxyHeader(string param)
        {
            //File Header
            Type = OXY_FORMAT.OXY_SIGNATURE;      //признак файла типа ОКСИМЕТР (0x0D01)
            Version = OXY_FORMAT.OXY_FILE_VERSION;   // версия файла (2)
            SamplingRate = 100;
            ChanNmb = OXY_FORMAT.OXY_MAX_CHANNELS;        // 5 каналов
            FragNmb = 0;           // пока нет фрагментов
            SampleBytes = 2;         // 2 байта на замер (short)
            SampleNmb = 0;         // пока нет данных  
            TrendNmb = 0;           // пока нет трендов 
            IsOnlyTrends = false;  // по умолчанию это файл осциллограмм 
            InvInfoOffset =
            MontageInfoOffset =
            ChanListOffset =
            OxyDataOffset =
            FragListOffset =
            TrendsOffset = 0;

            TrendsInterval = 1;   // минута 

            Reserved1 = Reserved2 = Reserved3 = 0;
        }


        /// <summary>
        /// Writes the fields in declaration order with BinaryWriter's little-endian encoding; the
        /// bool takes a single byte. Returns false without writing when the stream is not writable.
        /// The writer is flushed but not disposed, so the stream stays open for the caller to write
        /// the following sections.
        /// </summary>
        internal bool Serialize(FileStream stream)
        {
            if (!stream.CanWrite)
                return false;

            BinaryWriter bw = new BinaryWriter(stream);

            bw.Write(Type);      //признак файла типа ОКСИМЕТР (0x0D01)
            bw.Write(Version);   // версия файла 
            bw.Write(SamplingRate);

            bw.Write(ChanNmb);
            bw.Write(FragNmb);
            bw.Write(SampleBytes);
            bw.Write(SampleNmb);

            bw.Write(TrendNmb);

            bw.Write(IsOnlyTrends);

            bw.Write(InvInfoOffset);
            bw.Write(MontageInfoOffset);
            bw.Write(ChanListOffset);
            bw.Write(OxyDataOffset);
            bw.Write(FragListOffset);
            bw.Write(TrendsOffset);


            bw.Write(TrendsInterval);


            bw.Write(Reserved1);
            bw.Write(Reserved2);
            bw.Write(Reserved3);

            bw.Flush();

            return true;
        }


        /// <summary>
        /// Reads the fields in the same order Serialize writes them. Type and Version are not
        /// checked, so any 63 bytes are accepted. If the stream ends early, BinaryReader throws
        /// EndOfStreamException.
        /// </summary>
        internal bool Deserialize(FileStream stream)
        {
            if (!stream.CanRead)
                return false;

            BinaryReader br = new BinaryReader(stream);
            // у этих структур нет конструктора по умолчанию!!!
            Type = br.ReadInt16();
            Version = br.ReadInt16();
            SamplingRate = br.ReadInt32();

            ChanNmb = br.ReadInt16();
            FragNmb = br.ReadInt16();
            SampleBytes = br.ReadInt16();
            SampleNmb = br.ReadInt32();

            TrendNmb = br.ReadInt32();

            IsOnlyTrends = br.ReadBoolean();

            InvInfoOffset = br.ReadInt32();
            MontageInfoOffset = br.ReadInt32();
            ChanListOffset = br.ReadInt32();
            OxyDataOffset = br.ReadInt32();
            FragListOffset = br.ReadInt32();
            TrendsOffset = br.ReadInt32();


            TrendsInterval = br.ReadInt32();


            Reserved1 = br.ReadInt32();
            Reserved2 = br.ReadInt32();
            Reserved3 = br.ReadInt32();

            return true;
        }


        /// <summary>
        /// Five Int16 fields (10 bytes), thirteen Int32 fields (52 bytes) and one bool (1 byte) add
        /// up to 63, written here as 65 - 2.
        /// </summary>
        internal int GetSize()
        {
            return (65 - 2);

        }
    }



    /// <summary>
    /// Patient and examination record. Each text field is a fixed-length char array padded with
    /// NULs, which Program strips when turning the fields into text.
    /// </summary>
    internal struct OxyInvInfo
    {
        internal char[] PatName;           // ФИО пациента (до 64 символов)
        internal DateTime PatBorn;           // день рождения (8 байт - long в стиле времени Windows) - те же 8 байт!!!    
        internal char[] PatGender;         // пол (8 байт)
        internal char[] PatSertif;         // номер страхового полиса или медкарты (16 байт)
        internal char[] PatAddress;        // адрес (до 64 символов)
        internal char[] PatPhone;          // телефон  
        internal char[] PatArea;			// округ - к какому округу принадлежит адрес пациента 
        internal char[] PatPassport;       // № и серия паспорта, выдавшая организация, дата выдачи (до 64 символов)
        internal char[] PatJob;            // профессия: призвание и должность (вместе до 32 символов)						   
        // это второстепенные поля
        internal char[] PatProfession;     // специализация
        internal char[] InvAssignment;     // кем направлен
        internal char[] InvShifr;		       // шифр обследования
        internal char[] InvName;           // вид обследования ("Пульсоксиметрия")  
        internal DateTime InvDateTime;      // день и время (8 байт - long в стиле времени Windows) проведения исследования
        internal char[] InvPatAge;         // возраст 
        internal char[] Doctor;            // лечащий врач 
        internal char[] DiseaseDoc;        // Диагноз (со слов)
        internal char[] Disease;           // диагноз 
        internal char[] Comments;          // комментарии

        /// <summary>
        /// Allocates each array at its fixed length, so Serialize has the full count of chars to
        /// encode, and sets both dates to tick 0. Only InvName gets text: s.CopyTo fills its first
        /// 15 chars and the sixteenth stays NUL.
        /// </summary>
        internal OxyInvInfo(string param)
        {
            PatName = new char[64];
            PatBorn = new DateTime(0);
            PatGender = new char[8];
            PatSertif = new char[16];
            PatAddress = new char[64];
            PatPhone = new char[32];
            PatArea = new char[32];
            PatPassport = new char[64];
            PatJob = new char[32];
            PatProfession = new char[32];
            InvAssignment = new char[64];
            InvShifr = new char[16];
            InvName = new char[16];
            InvDateTime = new DateTime(0);
            InvPatAge = new char[4];
            Doctor = new char[64];
            DiseaseDoc = new char[64];
            Disease = new char[64];
            Comments = new char[64];


            string s = "Пульсоксиметрия";
            s.CopyTo(0, InvName, 0, s.Length);
        }
        internal bool Serialize(FileStream stream, short version)
        {
            if (!stream.CanWrite)
                return false;

            BinaryWriter bw = new BinaryWriter(stream);

            // From version 2 on, each char array is encoded with Encoding.Default and exactly the
            // field's byte count is written, for example 64 for PatName. The encoded array must be
            // at least that long, or Write throws ArgumentException.
            if (version > 1)
            {
                byte[] buf = System.Text.Encoding.Default.GetBytes(PatName); // ФИО пациента (до 64 байт)
                bw.Write(buf, 0, 64);
                // Dates are stored as the 8-byte DateTime.ToBinary value, which packs the ticks
                // together with the DateTimeKind.
                bw.Write(PatBorn.ToBinary());        // день рождения (8 байт - long в стиле времени Windows) - 
                buf = System.Text.Encoding.Default.GetBytes(PatGender);
                bw.Write(buf, 0, 8); // пол (8 байт)
                buf = System.Text.Encoding.Default.GetBytes(PatSertif);
                bw.Write(buf, 0, 16); // номер страхового полиса или медкарты (16 байт)
                buf = System.Text.Encoding.Default.GetBytes(PatAddress);
                bw.Write(buf, 0, 64);
                buf = System.Text.Encoding.Default.GetBytes(PatPhone);
                bw.Write(buf, 0, 32);
                buf = System.Text.Encoding.Default.GetBytes(PatArea);
                bw.Write(buf, 0, 32);
                buf = System.Text.Encoding.Default.GetBytes(PatPassport);
                bw.Write(buf, 0, 64);
                buf = System.Text.Encoding.Default.GetBytes(PatJob);
                bw.Write(buf, 0, 32);
                buf = System.Text.Encoding.Default.GetBytes(PatProfession);
                bw.Write(buf, 0, 32);
                buf = System.Text.Encoding.Default.GetBytes(InvAssignment);
                bw.Write(buf, 0, 64);
                buf = System.Text.Encoding.Default.GetBytes(InvShifr);
                bw.Write(buf, 0, 16);
                buf = System.Text.Encoding.Default.GetBytes(InvName);
                bw.Write(buf, 0, 16);
                bw.Write(InvDateTime.ToBinary());      // день и время (8 байт - long в стиле времени Windows) проведения исследования
                buf = System.Text.Encoding.Default.GetBytes(InvPatAge);
                bw.Write(buf, 0, 4);
                buf = System.Text.Encoding.Default.GetBytes(Doctor);
                bw.Write(buf, 0, 64);
                buf = System.Text.Encoding.Default.GetBytes(DiseaseDoc);
                bw.Write(buf, 0, 64);
                buf = System.Text.Encoding.Default.GetBytes(Disease);
                bw.Write(buf, 0, 64);
                buf = System.Text.Encoding.Default.GetBytes(Comments);
                bw.Write(buf, 0, 64);
            }
            else
            {
                // Up to version 1, the char arrays go through the BinaryWriter's own encoding,
                // which is UTF-8 by default. The bytes used per field therefore depend on the
                // text; for ASCII text they equal the char count.
                bw.Write(PatName, 0, 64); // ФИО пациента (до 64 байт)
                // Convert.ToInt64 on a long returns it unchanged, so this writes the same 8 bytes
                // as the other branch.
                bw.Write(Convert.ToInt64(PatBorn.ToBinary()));        // день рождения (8 байт - long в стиле времени Windows) - 
                bw.Write(PatGender, 0, 8); // пол (8 байт)
                bw.Write(PatSertif, 0, 16); // номер страхового полиса или медкарты (16 байт)
                bw.Write(PatAddress, 0, 64);
                bw.Write(PatPhone, 0, 32);
                bw.Write(PatArea, 0, 32);
                bw.Write(PatPassport, 0, 64);
                bw.Write(PatJob, 0, 32);
                bw.Write(PatProfession, 0, 32);
                bw.Write(InvAssignment, 0, 64);
                bw.Write(InvShifr, 0, 16);
                bw.Write(InvName, 0, 16);
                bw.Write(Convert.ToInt64(InvDateTime.ToBinary()));      // день и время (8 байт - long в стиле времени Windows) проведения исследования
                bw.Write(InvPatAge, 0, 4);
                bw.Write(Doctor, 0, 64);
                bw.Write(DiseaseDoc, 0, 64);
                bw.Write(Disease, 0, 64);
                bw.Write(Comments, 0, 64);
            }

            bw.Flush();

            return true;
        }

        /// <summary>
        /// The stream must be positioned at the start of the record, and version must be the
        /// header's Version, since nothing in the bytes shows which layout was used. Each array
        /// read here replaces the one the constructor allocated.
        /// </summary>
        internal bool Deserialize(FileStream stream, short version)
        {
            if (!stream.CanRead)
                return false;

            BinaryReader br = new BinaryReader(stream);
            if (version > 1)
            {
                // At the end of the stream, ReadBytes returns fewer bytes instead of throwing, so
                // a truncated file yields shorter arrays here, while ReadInt64 throws
                // EndOfStreamException.
                byte[] buf = br.ReadBytes(64);
                PatName = System.Text.Encoding.Default.GetChars(buf); // ФИО пациента (до 64 байт)
                PatBorn = DateTime.FromBinary(br.ReadInt64());        // день рождения (8 байт - long в стиле времени Windows) - 
                buf = br.ReadBytes(8);
                PatGender = System.Text.Encoding.Default.GetChars(buf); // пол (8 байт)
                buf = br.ReadBytes(16);
                PatSertif = System.Text.Encoding.Default.GetChars(buf); // номер страхового полиса или медкарты (16 байт)
                buf = br.ReadBytes(64);
                PatAddress = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(32);
                PatPhone = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(32);
                PatArea = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(64);
                PatPassport = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(32);
                PatJob = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(32);
                PatProfession = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(64);
                InvAssignment = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(16);
                InvShifr = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(16);
                InvName = System.Text.Encoding.Default.GetChars(buf);
                InvDateTime = DateTime.FromBinary(br.ReadInt64());      // день и время (8 байт - long в стиле времени Windows) проведения исследования
                buf = br.ReadBytes(4);
                InvPatAge = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(64);
                Doctor = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(64);
                DiseaseDoc = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(64);
                Disease = System.Text.Encoding.Default.GetChars(buf);
                buf = br.ReadBytes(64);
                Comments = System.Text.Encoding.Default.GetChars(buf);
            }
            else
            {
                // ReadChars decodes exactly the requested number of chars with the reader's UTF-8
                // encoding. It therefore consumes the same bytes that the version-1 Serialize
                // wrote for the same text.
                PatName = br.ReadChars(64); // ФИО пациента (до 64 байт)
                PatBorn = DateTime.FromBinary(br.ReadInt64());        // день рождения (8 байт - long в стиле времени Windows) - 
                PatGender = br.ReadChars(8); // пол (8 байт)
                PatSertif = br.ReadChars(16); // номер страхового полиса или медкарты (16 байт)
                PatAddress = br.ReadChars(64);
                PatPhone = br.ReadChars(32);
                PatArea = br.ReadChars(32);
                PatPassport = br.ReadChars(64);
                PatJob = br.ReadChars(32);
                PatProfession = br.ReadChars(32);
                InvAssignment = br.ReadChars(64);
                InvShifr = br.ReadChars(16);
                InvName = br.ReadChars(16);
                InvDateTime = DateTime.FromBinary(br.ReadInt64());      // день и время (8 байт - long в стиле времени Windows) проведения исследования
                InvPatAge = br.ReadChars(4);
                Doctor = br.ReadChars(64);
                DiseaseDoc = br.ReadChars(64);
                Disease = br.ReadChars(64);
                Comments = br.ReadChars(64);
            }
            return true;
        }

        /// <summary>
        /// 716 is the sum of the version-2 byte counts: seventeen char fields totalling 700 bytes
        /// plus two 8-byte dates. 1416 equals 700 × 2 + 16, that is, the same 700 chars counted at
        /// two bytes each plus the two dates.
        /// </summary>
        internal int GetSize(short version)
        {
            if (version > 1)
                return (716);
            else
                return (1416);

        }
    }
}
