/*
 * Defines five fixed-layout binary records: exam and patient details, display settings, channel
 * settings, one trend sample, and a named fragment. Each struct has a Serialize and Deserialize
 * pair that write and read the same fields in the same order and widths. They work through a
 * BinaryWriter or BinaryReader wrapped around a FileStream the caller supplies and positions.
 * GetSize reports the record's byte count. For version above 1, text is encoded with
 * Encoding.Default at fixed byte widths; otherwise char arrays go through the writer's own
 * encoding. Both methods return false when the stream lacks the needed capability, and true once
 * every field has been handled.
 */
using System;
using System.IO;

namespace WinOxy
{
    #region OxyInvInfo
    /// <summary>
    /// Text fields are fixed-width char arrays whose widths must agree across the constructor,
    /// Serialize, Deserialize and GetSize. Copying the struct copies only array references, so two
    /// copies share the same PatName until Deserialize replaces it.
    /// </summary>
    internal struct OxyInvInfo
    {
        internal char[] PatName;
        internal DateTime PatBorn;
        internal char[] PatGender;
        internal char[] PatSertif;

        internal char[] PatAddress;
        internal char[] PatPhone;
        internal char[] PatArea;
        internal char[] PatPassport;
        internal char[] PatJob;
        internal char[] PatProfession;

        internal char[] InvAssignment;
        internal char[] InvShifr;
        internal char[] InvName;
        internal DateTime InvDateTime;
        internal char[] InvPatAge;
        internal char[] Doctor;
        internal char[] DiseaseDoc;
        internal char[] Disease;
        internal char[] Comments;
        /// <summary>
        /// A default-initialized struct leaves every array null, and Serialize would then throw.
        /// This constructor allocates the arrays at the widths Serialize expects and sets both
        /// dates to tick 0.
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
            // The fixed name is 15 characters, so it fits the 16-slot InvName with one trailing
            // '\0'. CopyTo throws if a longer string is placed here.
            string tempStr = "";
            tempStr = "Пульсоксиметрия";
            tempStr.CopyTo(0, InvName, 0, tempStr.Length);
        }
        /// <summary>
        /// Writes the record at the stream's current position. The caller must pass the same
        /// version to Deserialize later. The writer is not disposed, because disposing a
        /// BinaryWriter closes the FileStream that later records still need.
        /// </summary>
        internal bool Serialize(FileStream stream, short version)
        {
            bool res = false;
            if (!stream.CanWrite) { return res; }
            BinaryWriter bw = new BinaryWriter(stream);
            // The version decides how text becomes bytes. The dates are 8-byte ToBinary values in
            // both branches.
            if (version > 1)
            {
                // GetBytes encodes the whole array, and only its first 64 bytes are written. The
                // encoded array must be at least 64 bytes long, or Write throws ArgumentException.
                // With a single-byte code page, 64 chars give exactly 64 bytes. Under UTF-8, 64
                // Cyrillic chars give 128 bytes, and only the first half is stored.
                byte[] byteArray0 = System.Text.Encoding.Default.GetBytes(PatName);
                bw.Write(byteArray0, 0, 64);
                // ToBinary packs ticks and DateTimeKind into one Int64 that DateTime.FromBinary
                // restores on read.
                bw.Write(PatBorn.ToBinary());
                byte[] byteArray1 = System.Text.Encoding.Default.GetBytes(PatGender);
                bw.Write(byteArray1, 0, 8);
                byte[] byteArray2 = System.Text.Encoding.Default.GetBytes(PatSertif);
                bw.Write(byteArray2, 0, 16);
                byte[] byteArray3 = System.Text.Encoding.Default.GetBytes(PatAddress);
                bw.Write(byteArray3, 0, 64);
                byte[] byteArray4 = System.Text.Encoding.Default.GetBytes(PatPhone);
                bw.Write(byteArray4, 0, 32);
                byte[] byteArray5 = System.Text.Encoding.Default.GetBytes(PatArea);
                bw.Write(byteArray5, 0, 32);
                byte[] byteArray6 = System.Text.Encoding.Default.GetBytes(PatPassport);
                bw.Write(byteArray6, 0, 64);
                byte[] byteArray7 = System.Text.Encoding.Default.GetBytes(PatJob);
                bw.Write(byteArray7, 0, 32);
                byte[] byteArray8 = System.Text.Encoding.Default.GetBytes(PatProfession);
                bw.Write(byteArray8, 0, 32);

                byte[] byteArray9 = System.Text.Encoding.Default.GetBytes(InvAssignment);
                bw.Write(byteArray9, 0, 64);
                byte[] byteArray10 = System.Text.Encoding.Default.GetBytes(InvShifr);
                bw.Write(byteArray10, 0, 16);
                byte[] byteArray11 = System.Text.Encoding.Default.GetBytes(InvName);
                bw.Write(byteArray11, 0, 16);
                bw.Write(InvDateTime.ToBinary());
                byte[] byteArray12 = System.Text.Encoding.Default.GetBytes(InvPatAge);
                bw.Write(byteArray12, 0, 4);
                byte[] byteArray13 = System.Text.Encoding.Default.GetBytes(Doctor);
                bw.Write(byteArray13, 0, 64);
                byte[] byteArray14 = System.Text.Encoding.Default.GetBytes(DiseaseDoc);
                bw.Write(byteArray14, 0, 64);
                byte[] byteArray15 = System.Text.Encoding.Default.GetBytes(Disease);
                bw.Write(byteArray15, 0, 64);
                byte[] byteArray16 = System.Text.Encoding.Default.GetBytes(Comments);
                bw.Write(byteArray16, 0, 64);

            }
            else
            {
                // Write(char[], int, int) encodes through the writer's encoding, UTF-8 by default,
                // so the field's byte length varies. For example, 64 '\0' chars take 64 bytes,
                // while a Cyrillic letter takes 2 bytes.
                bw.Write(PatName, 0, 64);
                // Convert.ToInt64 on a long returns it unchanged, so this writes the same 8 bytes
                // as the newer branch.
                bw.Write(Convert.ToInt64(PatBorn.ToBinary()));
                bw.Write(PatGender, 0, 8);
                bw.Write(PatSertif, 0, 16);

                bw.Write(PatAddress, 0, 64);
                bw.Write(PatPhone, 0, 32);
                bw.Write(PatArea, 0, 32);
                bw.Write(PatPassport, 0, 64);
                bw.Write(PatJob, 0, 32);
                bw.Write(PatProfession, 0, 32);

                bw.Write(InvAssignment, 0, 64);
                bw.Write(InvShifr, 0, 16);
                bw.Write(InvName, 0, 16);

                bw.Write(Convert.ToInt64(InvDateTime.ToBinary()));
                bw.Write(InvPatAge, 0, 4);
                bw.Write(Doctor, 0, 64);
                bw.Write(DiseaseDoc, 0, 64);
                bw.Write(Disease, 0, 64);
                bw.Write(Comments, 0, 64);
            }
            // Flushes the writer and the FileStream beneath it, so the bytes reach the file before
            // true is returned.
            bw.Flush();
            res = true;
            return res;
        }

        /// <summary>
        /// The stream must sit at the start of a record written with the same version. Fields are
        /// read in exactly the order Serialize wrote them, and any mismatch shifts every later
        /// field.
        /// </summary>
        internal bool Deserialize(FileStream stream, short version)
        {
            bool res = false;
            if (!stream.CanRead) { return res; }
            BinaryReader br = new BinaryReader(stream);
            if (version > 1)
            {
                // ReadBytes returns fewer than 64 bytes at end of stream instead of throwing. The
                // length of the decoded array depends on Encoding.Default. A single-byte code page
                // yields 64 chars, while UTF-8 can yield fewer, so the array need not match the
                // constructor's width.
                byte[] byteArray0 = br.ReadBytes(64);
                PatName = System.Text.Encoding.Default.GetChars(byteArray0);
                // ReadInt64 throws EndOfStreamException if fewer than 8 bytes remain. A truncated
                // record can therefore fail partway, after earlier fields were already replaced.
                PatBorn = DateTime.FromBinary(br.ReadInt64());
                byte[] byteArray1 = br.ReadBytes(8);
                PatGender = System.Text.Encoding.Default.GetChars(byteArray1);
                byte[] byteArray2 = br.ReadBytes(16);
                PatSertif = System.Text.Encoding.Default.GetChars(byteArray2);

                byte[] byteArray3 = br.ReadBytes(64);
                PatAddress = System.Text.Encoding.Default.GetChars(byteArray3);
                byte[] byteArray4 = br.ReadBytes(32);
                PatPhone = System.Text.Encoding.Default.GetChars(byteArray4);
                byte[] byteArray5 = br.ReadBytes(32);
                PatArea = System.Text.Encoding.Default.GetChars(byteArray5);
                byte[] byteArray6 = br.ReadBytes(64);
                PatPassport = System.Text.Encoding.Default.GetChars(byteArray6);
                byte[] byteArray7 = br.ReadBytes(32);
                PatJob = System.Text.Encoding.Default.GetChars(byteArray7);
                byte[] byteArray8 = br.ReadBytes(32);
                PatProfession = System.Text.Encoding.Default.GetChars(byteArray8);
                byte[] byteArray9 = br.ReadBytes(64);
                InvAssignment = System.Text.Encoding.Default.GetChars(byteArray9);
                byte[] byteArray10 = br.ReadBytes(16);
                InvShifr = System.Text.Encoding.Default.GetChars(byteArray10);
                byte[] byteArray11 = br.ReadBytes(16);
                InvName = System.Text.Encoding.Default.GetChars(byteArray11);

                InvDateTime = DateTime.FromBinary(br.ReadInt64());
                byte[] byteArray12 = br.ReadBytes(4);
                InvPatAge = System.Text.Encoding.Default.GetChars(byteArray12);
                byte[] byteArray13 = br.ReadBytes(64);
                Doctor = System.Text.Encoding.Default.GetChars(byteArray13);
                byte[] byteArray14 = br.ReadBytes(64);
                DiseaseDoc = System.Text.Encoding.Default.GetChars(byteArray14);
                byte[] byteArray15 = br.ReadBytes(64);
                Disease = System.Text.Encoding.Default.GetChars(byteArray15);
                byte[] byteArray16 = br.ReadBytes(64);
                Comments = System.Text.Encoding.Default.GetChars(byteArray16);
            }
            else
            {
                // ReadChars(64) decodes with the reader's encoding and consumes as many bytes as
                // those 64 chars need. This mirrors the variable-length legacy writes.
                PatName = br.ReadChars(64);
                PatBorn = DateTime.FromBinary(br.ReadInt64());
                PatGender = br.ReadChars(8);
                PatSertif = br.ReadChars(16);

                PatAddress = br.ReadChars(64);
                PatPhone = br.ReadChars(32);
                PatArea = br.ReadChars(32);
                PatPassport = br.ReadChars(64);
                PatJob = br.ReadChars(32);
                PatProfession = br.ReadChars(32);

                InvAssignment = br.ReadChars(64);
                InvShifr = br.ReadChars(16);
                InvName = br.ReadChars(16);

                InvDateTime = DateTime.FromBinary(br.ReadInt64());
                InvPatAge = br.ReadChars(4);
                Doctor = br.ReadChars(64);
                DiseaseDoc = br.ReadChars(64);
                Disease = br.ReadChars(64);
                Comments = br.ReadChars(64);
            }
            // The result only says the reads completed; field contents are not checked.
            res = true;
            return res;
        }
        /// <summary>
        /// The sizes are fixed constants and are not measured from the stream. For version above 1:
        /// 700 text bytes + 2 × 8 for the dates = 716. The legacy 1416 counts the text at 2 bytes
        /// per char.
        /// </summary>
        internal int GetSize(short version)
        {
            if (version > 1) { return 716; }
            else { return 1416; }
        }
    }
    #endregion

    #region OxyMontage
    /// <summary>
    /// Display settings: a 32-char name followed by numeric and boolean fields. Only the name's
    /// encoding depends on the version, and the numeric tail is identical in both layouts.
    /// </summary>
    internal struct OxyMontage
    {
        internal char[] MontageName;      // имя монтажки 

        internal int ViewMode;           // Режим отображения сигналов

        internal int SpeedCode;           // Скорость развертки

        internal int GainCode;       // Усиление 

        internal bool IsOverlayPlots;
        internal bool IsClippingPlots;

        internal short LowCut;
        internal short HighCut;
        internal short Notch;

        internal int PulseColor;
        internal int PulseViewType;

        internal int SaturColor;
        internal int SaturViewType;

        internal int BackPlotColor;

        internal int Reserved1;
        internal int Reserved2;
        internal int Reserved3;
        internal int Reserved4;


        internal OxyMontage(string param)
        {
            // The name must have at least 32 chars, or Serialize throws.
            MontageName = new char[32];
            // In this chained assignment the short fields receive 0 and widen implicitly into the
            // int fields to their left.
            ViewMode = SpeedCode = GainCode = LowCut = HighCut = Notch = 0;

            PulseColor = SaturColor = BackPlotColor = 0;

            Reserved1 = Reserved2 = Reserved3 = Reserved4 = 0;

            IsOverlayPlots = IsClippingPlots = false;
            PulseViewType = SaturViewType = 0;
        }
        internal bool Serialize(FileStream stream, short version)
        {
            bool res = false;
            if (!stream.CanWrite) { return res; }
            BinaryWriter bw = new BinaryWriter(stream);
            if (version > 1)
            {
                byte[] byteArray = System.Text.Encoding.Default.GetBytes(MontageName);
                bw.Write(byteArray, 0, 32);
            }
            else
            {
                bw.Write(MontageName, 0, 32);
            }
            // BinaryWriter stores ints as 4 little-endian bytes, shorts as 2 and bools as 1.
            // Reordering these lines changes the file layout.
            bw.Write(ViewMode);
            bw.Write(SpeedCode);
            bw.Write(GainCode);
            bw.Write(IsOverlayPlots);
            bw.Write(IsClippingPlots);
            bw.Write(LowCut);
            bw.Write(HighCut);
            bw.Write(Notch);
            bw.Write(PulseColor);
            bw.Write(PulseViewType);
            bw.Write(SaturColor);
            bw.Write(SaturViewType);
            bw.Write(BackPlotColor);
            bw.Write(Reserved1);
            bw.Write(Reserved2);
            bw.Write(Reserved3);
            bw.Write(Reserved4);
            bw.Flush();
            res = true;
            return res;
        }

        /// <summary>
        /// Reads the name first and then the numeric tail in the same order Serialize wrote it. The
        /// version must match the writer's.
        /// </summary>
        internal bool Deserialize(FileStream stream, short version)
        {
            bool res = false;
            if (!stream.CanRead) { return res; }
            BinaryReader br = new BinaryReader(stream);
            if (version > 1)
            {
                byte[] byteArray = br.ReadBytes(32);
                MontageName = System.Text.Encoding.Default.GetChars(byteArray);
            }
            else
            {
                MontageName = br.ReadChars(32);
            }
            // ReadInt32, ReadInt16 and ReadBoolean throw EndOfStreamException on a truncated
            // record, leaving earlier fields already overwritten.
            ViewMode = br.ReadInt32();
            SpeedCode = br.ReadInt32();
            GainCode = br.ReadInt32();
            IsOverlayPlots = br.ReadBoolean();
            IsClippingPlots = br.ReadBoolean();
            LowCut = br.ReadInt16();
            HighCut = br.ReadInt16();
            Notch = br.ReadInt16();
            PulseColor = br.ReadInt32();
            PulseViewType = br.ReadInt32();
            SaturColor = br.ReadInt32();
            SaturViewType = br.ReadInt32();
            BackPlotColor = br.ReadInt32();
            Reserved1 = br.ReadInt32();
            Reserved2 = br.ReadInt32();
            Reserved3 = br.ReadInt32();
            Reserved4 = br.ReadInt32();
            res = true;
            return res;
        }
        /// <summary>
        /// 88 = 32 name bytes + 12 for three ints + 2 for two bools + 6 for three shorts + 20 for
        /// five ints + 16 for four reserved ints. 120 counts the name as 64 bytes.
        /// </summary>
        internal int GetSize(short version)
        {
            if (version > 1) { return 88; }
            else { return 120; }
        }
    }
    #endregion

    #region OxyChannel
    /// <summary>
    /// Per-channel settings. Unlike the montage, the numeric Code comes before the name on disk.
    /// </summary>
    internal struct OxyChannel
    {
        internal int Code;

        internal char[] ChannelName;

        internal bool IsShowChannel;  // показывать канал или нет

        internal float Calibration;

        internal float BaseLine;

        internal int Color;

        internal int Reserved1;
        internal int Reserved2;
        internal int Reserved3;
        internal int Reserved4;

        internal OxyChannel(string param)
        {
            // Allocates the 64-char name that both Serialize branches write in full.
            ChannelName = new char[64];
            Code = Color = 0;
            Calibration = BaseLine = 0;

            IsShowChannel = false;

            Reserved1 = Reserved2 = Reserved3 = Reserved4 = 0;
        }
        internal bool Serialize(FileStream stream, short version)
        {
            bool res = false;
            if (!stream.CanWrite) { return res; }
            BinaryWriter bw = new BinaryWriter(stream);
            // Code is written before the name, and Deserialize reads it first to keep the layout
            // aligned.
            bw.Write(Code);
            if (version > 1)
            {
                byte[] byteArray = System.Text.Encoding.Default.GetBytes(ChannelName);
                bw.Write(byteArray, 0, 64);
            }
            else
            {
                bw.Write(ChannelName, 0, 64);
            }
            bw.Write(IsShowChannel);
            bw.Write(Calibration);
            bw.Write(BaseLine);
            bw.Write(Color);
            bw.Write(Reserved1);
            bw.Write(Reserved2);
            bw.Write(Reserved3);
            bw.Write(Reserved4);
            bw.Flush();
            res = true;
            return res;
        }

        /// <summary>
        /// Reads back in the Serialize order: Code, name, visibility flag, two floats and then five
        /// ints.
        /// </summary>
        internal bool Deserialize(FileStream stream, short version)
        {
            bool res = false;
            if (!stream.CanRead) { return res; }
            BinaryReader br = new BinaryReader(stream);
            Code = br.ReadInt32();
            if (version > 1)
            {
                byte[] byteArray = br.ReadBytes(64);
                ChannelName = System.Text.Encoding.Default.GetChars(byteArray);
            }
            else
            {
                ChannelName = br.ReadChars(64);
            }
            IsShowChannel = br.ReadBoolean();
            // ReadSingle consumes 4 bytes for each float, matching Write(float).
            Calibration = br.ReadSingle();
            BaseLine = br.ReadSingle();
            Color = br.ReadInt32();
            Reserved1 = br.ReadInt32();
            Reserved2 = br.ReadInt32();
            Reserved3 = br.ReadInt32();
            Reserved4 = br.ReadInt32();
            res = true;
            return res;
        }
        /// <summary>
        /// 97 = 4 for Code + 64 name bytes + 1 bool + 8 for two floats + 4 for Color + 16 reserved.
        /// 161 counts the name as 128 bytes.
        /// </summary>
        internal int GetSize(short version)
        {
            if (version > 1) { return 97; }
            else { return 161; }
        }
    }
    #endregion

    #region OxyTrend
    /// <summary>
    /// One trend sample of four shorts, 8 bytes with no version dependence. Consecutive samples can
    /// therefore be written back to back at a fixed stride.
    /// </summary>
    internal struct OxyTrend
    {
        internal short PulseValue;
        internal short SaturValue;
        internal short PIValue;
        internal short Reserved;

        internal OxyTrend(string param)
        {
            PulseValue = SaturValue = PIValue = Reserved = 0;
        }
        /// <summary>
        /// Writes the four shorts as 2 little-endian bytes each, in field order.
        /// </summary>
        internal bool Serialize(FileStream stream)
        {
            bool res = false;
            if (!stream.CanWrite) { return res; }
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(PulseValue);
            bw.Write(SaturValue);
            bw.Write(PIValue);
            bw.Write(Reserved);
            bw.Flush();
            res = true;
            return res;
        }

        /// <summary>
        /// Reads the four shorts in the same order; a stream ending mid-sample throws
        /// EndOfStreamException.
        /// </summary>
        internal bool Deserialize(FileStream stream)
        {
            bool res = false;
            if (!stream.CanRead) { return res; }
            BinaryReader br = new BinaryReader(stream);
            PulseValue = br.ReadInt16();
            SaturValue = br.ReadInt16();
            PIValue = br.ReadInt16();
            Reserved = br.ReadInt16();
            res = true;
            return res;
        }
        /// <summary>
        /// 8 = 4 fields × 2 bytes, for every version.
        /// </summary>
        internal int GetSize()
        {
            return 8;
        }
    }
    #endregion

    #region OxyFragment

    /// <summary>
    /// A named span of the recording. The three ints StartTime, OffsetTime and Size come first,
    /// then two 64-char text fields and four reserved ints.
    /// </summary>
    internal struct OxyFragment
    {
        internal int StartTime;
        internal int OffsetTime;
        internal int Size;
        internal char[] FragName;
        internal char[] Comment;
        internal int Reserved1;
        internal int Reserved2;
        internal int Reserved3;
        internal int Reserved4;


        /// <summary>
        /// Allocates both text arrays at 64 chars so that either Serialize branch can write 64
        /// units from each.
        /// </summary>
        internal OxyFragment(string param)
        {
            FragName = new char[64];
            Comment = new char[64];
            StartTime = OffsetTime = Size = 0;
            Reserved1 = Reserved2 = Reserved3 = Reserved4 = 0;
        }
        internal bool Serialize(FileStream stream, short version)
        {
            bool res = false;
            if (!stream.CanWrite) { return res; }
            BinaryWriter bw = new BinaryWriter(stream);
            // The integer header precedes the text, and Deserialize reads it back in the same
            // order.
            bw.Write(StartTime);
            bw.Write(OffsetTime);
            bw.Write(Size);
            if (version > 1)
            {
                // As in the other records, each field must encode to at least 64 bytes, and bytes
                // past 64 are dropped.
                byte[] byteArray0 = System.Text.Encoding.Default.GetBytes(FragName);
                bw.Write(byteArray0, 0, 64);
                byte[] byteArray1 = System.Text.Encoding.Default.GetBytes(Comment);
                bw.Write(byteArray1, 0, 64);
            }
            else
            {
                bw.Write(FragName, 0, 64);
                bw.Write(Comment, 0, 64);
            }
            bw.Write(Reserved1);
            bw.Write(Reserved2);
            bw.Write(Reserved3);
            bw.Write(Reserved4);
            bw.Flush();
            res = true;
            return res;
        }

        /// <summary>
        /// The version must match the one used by Serialize, or the text fields are decoded at the
        /// wrong width.
        /// </summary>
        internal bool Deserialize(FileStream stream, short version)
        {
            bool res = false;
            if (!stream.CanRead) { return res; }
            BinaryReader br = new BinaryReader(stream);
            StartTime = br.ReadInt32();
            OffsetTime = br.ReadInt32();
            Size = br.ReadInt32();
            if (version > 1)
            {
                byte[] byteArray0 = br.ReadBytes(64);
                FragName = System.Text.Encoding.Default.GetChars(byteArray0);
                byte[] byteArray1 = br.ReadBytes(64);
                Comment = System.Text.Encoding.Default.GetChars(byteArray1);
            }
            else
            {
                FragName = br.ReadChars(64);
                Comment = br.ReadChars(64);
            }
            Reserved1 = br.ReadInt32();
            Reserved2 = br.ReadInt32();
            Reserved3 = br.ReadInt32();
            Reserved4 = br.ReadInt32();
            res = true;
            return res;
        }
        /// <summary>
        /// 156 = 12 for three ints + 128 for two 64-byte texts + 16 reserved. 284 counts the texts
        /// as 256 bytes.
        /// </summary>
        internal int GetSize(short version)
        {
            if (version > 1) { return 156; }
            else { return 284; }
        }
    }
    #endregion
}
