/*
 * Drives a USB device through the FTDI D2XX library. Run or RunWithoutThread finds the device with
 * getDeviceNumber, opens and configures it in openDevice, purges its queues and creates the two
 * byte stacks; Run also starts a background thread running Work. Received bytes collect in
 * pocketData, where checkPocket validates a framed packet and moves its payload into Data under
 * criticalSection before notifying the window hWnd, and ReadSample then pops that payload.
 * SendCommand wraps outgoing bytes in the same frame layout. Stop clears the thread flag, purges,
 * closes and empties both stacks.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
namespace WinOxy
{
    partial class IODeviceUSB : IODevice
    {
        /// <summary>
        /// Native D2XX handle; zero means closed, and IsOpen, Purge and Close all test that.
        /// </summary>
        private IntPtr ftDevice;
        private Thread ioThread = null;
        /// <summary>
        /// Set true just before the I/O thread starts and cleared by Stop, which does not wait for
        /// the thread to end.
        /// </summary>
        private bool threadWork = false;

        private int tickCount = 0;
        /// <summary>
        /// Window that receives WM_USER_RECEIVED from checkPocket; only Run sets it, so after
        /// RunWithoutThread it keeps whatever value it had.
        /// </summary>
        private IntPtr hWnd = IntPtr.Zero;
        private bool isPause = false;
        private int iTimeout = 0;
        /// <summary>
        /// Payload bytes ready for ReadSample, ordered by checkPocket so Pop returns a frame's
        /// payload in the order it was pushed into pocketData; created by Run or RunWithoutThread,
        /// so reading before either throws.
        /// </summary>
        private Stack<byte> Data;
        /// <summary>
        /// Raw received bytes awaiting framing; checkPocket reads the last six pushed as the frame
        /// trailer.
        /// </summary>
        private Stack<byte> pocketData;
        /// <summary>
        /// Guards Data between checkPocket moving payload in and ReadSample popping it out;
        /// SendCommand uses a separate lock on this.
        /// </summary>
        private object criticalSection = new object();

        /// <summary>
        /// Byte just before the 0x04 0xc6 trailer of the latest frame whose trailer matched, kept
        /// even if its checksum then fails.
        /// </summary>
        private byte btOLD;
        /// <summary>
        /// Counts frames whose trailer matched, including ones later rejected by checksum.
        /// </summary>
        private long btNums;

        internal IODeviceUSB() : base()
        {
            ftDevice = new IntPtr(0);
        }
        /// <summary>
        /// Opens the device and starts the I/O thread; returns false if no device matches, a setup
        /// step fails or anything throws, and in that last case shows no message.
        /// </summary>
        internal override bool Run(IntPtr hWnd)
        {
            this.hWnd = hWnd;
            try {
                // The stacks are replaced, so a second Run discards anything still unread.
                Data = new Stack<byte>(4096);
                pocketData = new Stack<byte>(4096);
                int iDevice = getDeviceNumber();
                if (iDevice < 0)
                    return false;
                if (!openDevice(iDevice))
                    return false;
                Purge();
                iTimeout = 0;
                // Two seconds back, so the first pass of Work sends a status request at once,
                // whatever the tick counter reads.
                tickCount = Environment.TickCount - 2000;
                ThreadStart ts = new ThreadStart(Work);
                ioThread = new Thread(ts);
                ioThread.Name = "OxyIOThread";
                ioThread.Priority = ThreadPriority.Normal;
                ioThread.IsBackground = true;
                // Set before Start so the flag is already true when Work begins.
                threadWork = true;
                ioThread.Start();
            } catch (Exception) 
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same device setup as Run but without the thread, window handle or timer seeding, so
        /// nothing fills pocketData here; unlike Run it reports exceptions in a message box.
        /// </summary>
        internal override bool RunWithoutThread()
        {
            try
            {
                Data = new Stack<byte>(4096);
                pocketData = new Stack<byte>(4096);
                int iDevice = getDeviceNumber();
                if (iDevice < 0)
                    return false;
                if (!openDevice(iDevice))
                    return false;
                Purge();
            }
            catch (Exception er)
            {
                MessageBox.Show(this.ToString() + " Exception: " + er.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens device index iDevice and configures the line; the first non-OK status stops the
        /// sequence with a message box naming the failing call.
        /// </summary>
        private bool openDevice(int iDevice)
        {
            uint ftStatus = 0;
            IntPtr tmpDevice = new IntPtr();
            
            //device open
            unsafe
            {
                ftStatus = D2XXLib.FT_Open(iDevice, &tmpDevice);
            }

            if (ftStatus != D2XXLib.FT_OK)
            {
                MessageBox.Show("FT_Open failed (error code " + ftStatus + ").", Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            // The handle is stored before configuration, so if a later step fails the device stays
            // open and IsOpen returns true.
            ftDevice = tmpDevice;

            //set baud-rate
            unsafe
            {
                void* p = ftDevice.ToPointer();
                UInt32 ftBaud = 57600;
                ftStatus = D2XXLib.FT_SetBaudRate(p, ftBaud);
            }

            if (ftStatus != D2XXLib.FT_OK)
            {
                MessageBox.Show("FT_SetBaudRate failed (error code " + ftStatus + ").", Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            
            //set data characteristics
            unsafe
            {
                void* p = ftDevice.ToPointer();
                // In D2XX terms: 8 data bits, one stop bit, no parity.
                ftStatus = D2XXLib.FT_SetDataCharacteristics(p, 8, 0, 0);
            }

            if (ftStatus != D2XXLib.FT_OK)
            {
                MessageBox.Show("FT_SetDataCharacteristics failed (error code " + ftStatus + ").", Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            
            //set flow control
            unsafe
            {
                void* p = ftDevice.ToPointer();
                // Flow control off; the XON and XOFF characters only matter in XON/XOFF mode.
                ftStatus = D2XXLib.FT_SetFlowControl(p, 0, 0x00, 0x00);
            }

            if (ftStatus != D2XXLib.FT_OK)
            {
                MessageBox.Show("FT_SetFlowControl failed (error code " + ftStatus + ").", Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            
            //set DTR
            unsafe
            {
                void* p = ftDevice.ToPointer();
                // DTR and then RTS are both asserted after the line settings.
                ftStatus = D2XXLib.FT_SetDtr(p);
            }

            if (ftStatus != D2XXLib.FT_OK)
            {
                MessageBox.Show("FT_SetDtr failed (error code " + ftStatus + ").", Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            //set RTS
            unsafe
            {
                void* p = ftDevice.ToPointer();
                ftStatus = D2XXLib.FT_SetRts(p);
            }

            if (ftStatus != D2XXLib.FT_OK)
            {
                MessageBox.Show("FT_SetRts failed (error code " + ftStatus + ").", Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            //set timeouts
            unsafe
            {
                void* p = ftDevice.ToPointer();
                UInt32 timeout = 1000; //ms
                UInt32 writeTimeout = 1000; //ms
                // Reads and writes each give up after one second.
                ftStatus = D2XXLib.FT_SetTimeouts(p, timeout, writeTimeout);
            }

            if (ftStatus != D2XXLib.FT_OK)
            {
                MessageBox.Show("FT_SetTimeouts failed (error code " + ftStatus + ").", Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            return true;
        }
        
        internal override void Pause(bool pause)
        {
            isPause = pause;
        }

        /// <summary>
        /// Returns true at once if the handle is zero; otherwise signals the thread, purges, closes
        /// and empties both stacks, returning false only if one of these throws.
        /// </summary>
        internal override bool Stop()
        {
            if (!IsOpen())
                return true;
            try
            {
                // Only the flag is cleared; the thread is not joined.
                if (ioThread != null && ioThread.IsAlive)
                    threadWork = false;
                Purge();
                Close();
                Data.Clear();
                pocketData.Clear();
                isPause = false;
            }
            catch (Exception er)
            {
                MessageBox.Show(this.ToString() + " Exception: " + er.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The device is closed even when its reset fails. The handle is zeroed only if the close
        /// succeeds; otherwise it is kept and IsOpen stays true.
        /// </summary>
        private void Close()
        {
            if (ftDevice == IntPtr.Zero)
                return;
            uint ftStatus = 0;
            unsafe
            {
                void* p = ftDevice.ToPointer();
                ftStatus = D2XXLib.FT_ResetDevice(p);
                ftStatus = D2XXLib.FT_Close(p);
                if (ftStatus != D2XXLib.FT_OK)
                    return;
            }
            ftDevice = new IntPtr(0);
        }

        internal override void Abort()
        {
            
        }

        /// <summary>
        /// Restart, SoundOnOff and PowerOff each send a fixed two-byte command through SendCommand,
        /// which adds the frame and drops it if the device is closed.
        /// </summary>
        internal override void Restart()
        {
            byte[] tmpCmd = new byte[2]{0xcf, 0xff};
            SendCommand(tmpCmd);
        }

        internal override void SoundOnOff()
        {
            byte[] tmpCmd = new byte[2]{0xec, 0x01};
            SendCommand(tmpCmd);
        }

        internal override void PowerOff()
        {
            byte[] tmpCmd = new byte[2] { 0xec, 0x80 };
            SendCommand(tmpCmd);
        }

        internal override bool IsOpen()
        {
            if (ftDevice == IntPtr.Zero)
                return false;
            return true;
        }

        /// <summary>
        /// Frames command and writes it in one FT_Write call under lock(this); nothing is sent when
        /// the handle is zero, and a non-OK status returns silently.
        /// </summary>
        internal override void SendCommand(byte[] command)
        {
            if (!IsOpen())
                return;
            lock(this)
            {
                try
                {
                    //build command-buffer
                    byte[] tmpBuf = new byte[command.Length + 6];
                    int i = 0;
                    for (; i < command.Length; i++)
                        tmpBuf[i] = command[i];
                    // Frame layout after the n command bytes: header checksum, payload checksum,
                    // n, 0x00, 0x04, 0xc6. For command cf ff the payload checksum is -(cf+ff) =
                    // 0x32, giving cf ff 02 32 02 00 04 c6.
                    i = command.Length - 1;
                    tmpBuf[i + 2] = controlSum(tmpBuf, 0, command.Length);
                    tmpBuf[i + 3] = (byte)command.Length;
                    tmpBuf[i + 4] = 0x00;
                    tmpBuf[i + 5] = 0x04;
                    tmpBuf[i + 6] = 0xc6;
                    // Written last because it covers the five bytes after it, including the
                    // payload checksum set above.
                    tmpBuf[i + 1] = controlSum(tmpBuf, (command.Length + 1), 5);
                    //writing...
                    UInt32 ftStatus = 0;
                    unsafe
                    {
                        void* p = ftDevice.ToPointer();
                        UInt32 NbrBytesToWrite = (UInt32)tmpBuf.Length;
                        UInt32 NbrBytesWritten = 0;
                        ftStatus = D2XXLib.FT_Write(p, tmpBuf, NbrBytesToWrite, &NbrBytesWritten);
                    }
                    if (ftStatus != D2XXLib.FT_OK)
                        return;
                }
                catch (TimeoutException e)
                {
                    // A timeout clears both driver queues before reporting.
                    Purge();
                    MessageBox.Show(this.ToString() + " TimeoutException: " + e.Message);
                }
                catch (StackOverflowException e)
                {
                    MessageBox.Show(this.ToString() + " StackOverflowException: " + e.Message);
                }
                catch (InvalidOperationException e)
                {
                    MessageBox.Show(this.ToString() + " InvalidOperationException: " + e.Message);
                }
                catch (Exception e)
                {
                    MessageBox.Show(this.ToString() + " Exception: " + e.Message);
                }
            }
        }
        
        /// <summary>
        /// Counts bytes, not samples: a 16-bit ReadSample consumes two.
        /// </summary>
        internal override int GetBufferSampleSize()
        {
            return Data.Count;
        }

        /// <summary>
        /// Returns false without waiting when Data is empty. Past that check the result is true,
        /// with btSample 0 if the pop throws.
        /// </summary>
        internal override bool ReadSample(out byte btSample)
        {
            if (Data.Count < 1)
            {
                btSample = 0x00;
                return false;
            }
            lock (criticalSection)
            {
                try
                {
                    btSample = Data.Pop();
                }
                catch (Exception er)
                {
                    btSample = 0x00;
                    MessageBox.Show(this.ToString() + " Exception: " + er.Message);
                }
            }
            return true;
        }

        /// <summary>
        /// Needs two bytes; the first popped is the high byte.
        /// </summary>
        internal override bool ReadSample(out Int16 siSample)
        {
            if (Data.Count < 2)
            {
                siSample = 0;
                return false;
            }
            byte btHigh, btLow;
            lock (criticalSection) 
            {
                try
                {
                    btHigh = Data.Pop();
                    btLow = Data.Pop();
                    // Big-endian: 0x01 then 0x2C give 300; 0xFF then 0xFE give 65534, which the
                    // cast wraps to -2.
                    siSample = (Int16)(btLow + btHigh * 256);
                }
                catch (Exception er)
                {
                    siSample = 0;
                    MessageBox.Show(this.ToString() + " Exception: " + er.Message);
                }
            }
            return true;
        }

        /// <summary>
        /// Tries to take one frame off the top of pocketData. Returns false, without notifying,
        /// when fewer than six bytes are stacked, the trailer does not match, the header checksum
        /// fails or too few bytes lie below the trailer. Past those checks it returns true, even
        /// when the payload is not moved or an exception is caught.
        /// </summary>
        private bool checkPocket()
        {
            int nCount;
            byte[] tmpBuf = new byte[6];
            if (pocketData.Count < 6)
                return false;
            try
            {
                nCount = pocketData.Count;
                // The first Pop lands in tmpBuf[5], so tmpBuf holds the last six pushed bytes in
                // push order: header checksum, payload checksum, length, one byte, 0x04, 0xc6.
                for (int i = 5; i >= 0; i--)
                    tmpBuf[i] = pocketData.Pop();
                // A trailer mismatch returns false with these six bytes already popped and not
                // restored.
                if (tmpBuf[5] == 0xc6 && tmpBuf[4] == 0x04) 
                {
                    btNums++;
                    btOLD = tmpBuf[3];
                    if (tmpBuf[0] != controlSum(tmpBuf, 1, 5)) 
                    {
                        // On a checksum failure the six bytes are pushed back in their original
                        // order, leaving the stack as it was.
                        for (int i = 0; i < 6; i++)
                            pocketData.Push(tmpBuf[i]);
                        return false;
                    }
                } 
                else 
                    return false;
                // nCount includes the six trailer bytes, so a length of 3 needs at least 9
                // stacked; fewer empties the whole stack.
                if (nCount < (tmpBuf[2] + 6))
                {
                    pocketData.Clear();
                    return false;
                }
                lock (criticalSection)
                {
                    // Payload moves only when exactly length bytes remain. Popping from pocketData
                    // and pushing onto Data reverses them, so Data's top becomes the first payload
                    // byte pushed.
                    if (pocketData.Count == tmpBuf[2])
                    {
                        for (int i = 0; i < tmpBuf[2]; i++)
                            Data.Push(pocketData.Pop());
                    }
                }
                // Any surplus below the frame is discarded whole, including this frame's payload,
                // which the exact-count test above did not move.
                if (nCount > (tmpBuf[2] + 6))
                    pocketData.Clear();
                // Passes the current Data byte count with the message.
                Win32.SendMessage(hWnd, Win32.WM_USER_RECEIVED, GetBufferSampleSize(), 0x00);
            }
            catch (InvalidOperationException er)
            {
                MessageBox.Show(this.ToString() + " InvalidOperationException: " + er.Message);
            }
            catch (Exception er)
            {
                MessageBox.Show(this.ToString() + " Exception: " + er.Message);
            }
            return true;
        }

        /// <summary>
        /// Returns the byte that makes the range plus itself sum to zero modulo 256: 0x32, 0x02,
        /// 0x00, 0x04, 0xc6 sum to 0xfe, so the result is 0x02.
        /// </summary>
        private byte controlSum(byte[] buf, int index, int count)
        {
            byte ck = 0; 
            for (int i = 0; i < count; i++)
                ck += buf[index + i];
            return (byte)-ck;
        }

        /// <summary>
        /// Builds the D2XX device list and returns the index of the first device that matches,
        /// copying its first seven serial bytes into USBSerial. Returns -1 when none matches, the
        /// list is empty or a D2XX call fails.
        /// </summary>
        private int getDeviceNumber()
        {
            uint ftStatus = 0;
            UInt32 numDevs = 0;
            //create device info list
            unsafe
            {
                UInt32* p = &numDevs;
                ftStatus = D2XXLib.FT_CreateDeviceInfoList(p);
                if (ftStatus != D2XXLib.FT_OK)
                {
                    MessageBox.Show("FT_CreateDeviceInfoList failed (error code " + ftStatus + ").", Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return -1;
                }
            }
            UInt32 Flags, ID, Type, LocID;
            byte[] SerialNumber = new byte[16];
            byte[] Description = new byte[64];
            //get device info detail
            unsafe
            {
                IntPtr tmpDevice = new IntPtr();
                for (UInt32 i = 0; i < numDevs; i++)
                {
                    ftStatus = D2XXLib.FT_GetDeviceInfoDetail(i, &Flags, &Type, &ID, &LocID, SerialNumber, Description, tmpDevice.ToPointer());
                    if (ftStatus != D2XXLib.FT_OK)
                    {
                        MessageBox.Show("FT_GetDeviceInfoDetail failed (error code " + ftStatus + ").", Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return -1;
                    }
                    // Devices with this ID match on a serial number beginning with "302", those
                    // with the other ID on "M030" at description offsets 14 to 17; any other ID is
                    // skipped.
                    if (ID == 0x04030004)
                    {
                        if (SerialNumber[0] == '3' && SerialNumber[1] == '0' && SerialNumber[2] == '2')
                        {
                            for (int j = 0; j < 7; j++)
                                USBSerial[j] = (char)SerialNumber[j];
                            return (int)i;
                        }
                    }
                    else if (ID == 0x04036001)
                    {
                        if (Description[14] == 'M' && Description[15] == '0' && Description[16] == '3' && Description[17] == '0')
                        {
                            for (int j = 0; j < 7; j++)
                                USBSerial[j] = (char)SerialNumber[j];
                            return (int)i;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Empties the driver's receive and transmit queues; does nothing when closed and ignores
        /// the status.
        /// </summary>
        private void Purge()
        {
            if (ftDevice == IntPtr.Zero)
                return;
            uint ftStatus = 0;
            unsafe
            {
                void* p = ftDevice.ToPointer();
                ftStatus = D2XXLib.FT_Purge(p, (D2XXLib.FT_PURGE_RX | D2XXLib.FT_PURGE_TX));
                if (ftStatus != D2XXLib.FT_OK)
                    return;
            }
        }

        /// <summary>
        /// Returns the number of bytes waiting in the driver's receive queue, held in the variable
        /// numDevs; a failed query also yields 0.
        /// </summary>
        private uint GetBufferSize()
        {
            uint ftStatus = 0;
            UInt32 numDevs = 0;
            unsafe
            {
                void* p = ftDevice.ToPointer();
                ftStatus = D2XXLib.FT_GetQueueStatus(p, &numDevs);
                if (ftStatus != D2XXLib.FT_OK)
                    return 0;
            }
            return numDevs;
        }
    }
}
