/*
 * Exchanges framed packets with the device over a serial port. Run opens the port and starts a
 * background thread running Work, which sends the periodic command, pushes every received byte
 * onto pocketData, and calls checkPocket at each 04 C6 pair. checkPocket checks the six-byte frame
 * tail and moves the payload onto Data, then notifies hWnd with WM_USER_RECEIVED. Readers then
 * take bytes from Data with ReadSample, under the same criticalSection lock that the reader thread
 * uses. SendCommand wraps every outgoing command in the same frame layout, and both the polling
 * loop and the control methods call it.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Collections;
using System.Windows.Forms;

namespace WinOxy
{
    class IODeviceCom : IODevice
    {
        /// <summary>
        /// Started by Run; Stop only clears threadWork so that this thread leaves its loop at the
        /// next check.
        /// </summary>
        Thread ioThread;
        SerialPort ioDevice;
        bool threadWork;
        /// <summary>
        /// The time of the last periodic send, compared against Environment.TickCount in Work.
        /// </summary>
        int tickCount;
        /// <summary>
        /// The window that receives WM_USER_RECEIVED and WM_USER_TIMEOUT.
        /// </summary>
        IntPtr hWnd;
        bool isPause;
        private readonly object criticalSection = new object();
        /// <summary>
        /// Counts consecutive empty polls; it is reset whenever bytes arrive while not paused.
        /// </summary>
        int iTimeout;
        /// <summary>
        /// Payload bytes taken from checked frames, waiting for ReadSample.
        /// </summary>
        private Stack<byte> Data;
        /// <summary>
        /// Raw bytes received since the last frame that checkPocket consumed or discarded.
        /// </summary>
        private Stack<byte> pocketData;
        /// <summary>
        /// Frame number of the last frame, used to report gaps in the numbering.
        /// </summary>
        byte btOLD;
        long btNums;
        byte btLast;    // the last byte read, kept from one read to the next

        internal IODeviceCom()
        {
        }

        internal override bool Run(IntPtr hWnd)
        {
            this.hWnd = hWnd;
            try
            {
                // New stacks on each run drop any bytes left from an earlier session.
                Data = new Stack<byte>(512);
                pocketData = new Stack<byte>(1024);
                if (!openDevice())
                {
                    return false;
                }
                iTimeout = 0;
                // Two seconds back, so the first pass of Work sends a status request at once,
                // whatever the tick counter reads.
                tickCount = Environment.TickCount - 2000;
                ThreadStart doIO = new ThreadStart(this.Work);
                ioThread = new Thread(doIO);
                ioThread.Name = "OxyIOThread";
                ioThread.Priority = ThreadPriority.Normal;
                // As a background thread, the loop does not keep the process alive at exit.
                ioThread.IsBackground = true;
                // Set before Start, so the loop's first check finds it true.
                threadWork = true;
                ioThread.Start();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the port and buffers without starting Work, so nothing here reads the port or
        /// fills Data.
        /// </summary>
        internal override bool RunWithoutThread()
        {
            try
            {
                Data = new Stack<byte>(512);
                pocketData = new Stack<byte>(1024);
                if (!openDevice())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this.ToString() + " Exception: " + e.Message);
                return false;
            }
            return true;
        }

        private bool openDevice()
        {
            // Opens at 57600 baud, 8 data bits, no parity, one stop bit. Open throws when the port
            // is missing or busy; Run and RunWithoutThread catch that and return false.
            ioDevice = new SerialPort(Config.CurrentPort, 57600, Parity.None, 8, StopBits.One);
            if (ioDevice == null) 
            {
                return false;
            }
            ioDevice.ReadBufferSize = 4096;
            ioDevice.WriteBufferSize = 2048;
            // With one-second timeouts, a stalled Read or Write throws TimeoutException, which
            // Work and SendCommand catch.
            ioDevice.WriteTimeout = 1000;
            ioDevice.ReadTimeout = 1000;
            ioDevice.Handshake = Handshake.None;
            ioDevice.RtsEnable = true;
            ioDevice.DtrEnable = true;
            ioDevice.Open();
            return true;
        }

        internal override void Pause(bool pause)
        {
            // While paused, Work still drains the port but drops the bytes and does not count
            // timeouts.
            isPause = pause;
        }

        internal override bool Stop()
        {
            if (ioDevice == null)
            {
                return true;
            }
            if (ioDevice.IsOpen)
            {
                try
                {
                    if ((ioThread != null) && (ioThread.IsAlive))
                    {
                        threadWork = false;
                    }
                    // Both buffers are discarded before Close so that no stale bytes remain in
                    // them.
                    ioDevice.DiscardInBuffer();
                    ioDevice.DiscardOutBuffer();
                    ioDevice.Close();
                    Data.Clear();
                    pocketData.Clear();
                    isPause = false;
                }
                catch (Exception e)
                {
                    MessageBox.Show(this.ToString() + " Exception: " + e.Message);
                    return false;
                }
            }
            return true;
        }

        internal override void Abort()
        {
            // Relies on Run having created ioThread.
            if (ioThread.IsAlive)
            {
                threadWork = false;
                ioThread.Abort();
            }
        }

        internal override void Restart()
        {
            byte[] command = new byte[] { 0xCF, 0xFF };

            this.SendCommand(command);
        }

        internal override void SoundOnOff()
        {
            byte[] command = new byte[] { 0xEC, 0x01 };

            this.SendCommand(command);
        }

        internal override void PowerOff()
        {
            byte[] command = new byte[] { 0xEC, 0x80 };

            this.SendCommand(command);
        }

        internal override bool IsOpen()
        {
            if (ioDevice == null)
            {
                return false;
            }
            if (ioDevice.IsOpen)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Polling loop. It sends a status request at most once a second, drains the port, and cuts
        /// frames at each 04 C6 trailer. A timeout is reported and the loop keeps running; another
        /// exception is reported and ends it.
        /// </summary>
        private void Work()
        {
            int iRead, readVolume, ts, dTime;
            byte[] getInfoCommand = new byte[] { 0xCF, 0x00 };
            byte[] pocket;
            int i;

            while (threadWork)
            {
                try
                {
                    //Опрос статуса устройства 1 раз в секунду
                    ts = Environment.TickCount;
                    // The int difference stays correct across the wrap of Environment.TickCount.
                    // Run sets tickCount back, so the first pass sends a request at once.
                    dTime = ts - tickCount;
                    // At most one send per second: the command goes out once more than 1000 ms
                    // have passed since the last one.
                    if (dTime > 1000)
                    {
                        this.SendCommand(getInfoCommand);
                        tickCount = ts;
                    }
                    //чтение данных с устройства с учетом таймаута опроса
                    readVolume = ioDevice.BytesToRead;
                    if (readVolume > 0)
                    {
                        iRead = 0;
                        pocket = new byte[readVolume];
                        iRead = ioDevice.Read(pocket, 0, readVolume);
                        if (iRead > 0)
                        {
                            // Bytes that arrive while paused are read but never pushed, so no
                            // frame is built from them.
                            if (!isPause)
                            {
                                iTimeout = 0;
                                for (i = 0; i < iRead; i++)
                                {
                                    // Each push takes the same lock as checkPocket's move into
                                    // Data, so this thread and any other user of the stacks never
                                    // touch them at once.
                                    lock(criticalSection)
                                    {
                                        pocketData.Push(pocket[i]);
                                    }
                                    //Сжигание пакетов
                                    // 04 C6 are the last two bytes of every frame (see
                                    // SendCommand); the 04 may end the previous read. They may
                                    // also appear inside a payload, and checkPocket then rejects
                                    // or restores the bytes.
                                    if ((pocket[i] == 0xC6) && (btLast == 0x04))
                                    {
                                        checkPocket();
                                    }
                                    // Kept across reads so that a 04 C6 pair split between two
                                    // reads is still found.
                                    btLast = pocket[i];
                                }
                            }
                        }
                    }
                    else //нет данных, ждем 
                    {
                        // 500 empty polls with a 4 ms sleep each mean at least two seconds without
                        // data before the timeout handling runs.
                        Thread.Sleep(4);
                        iTimeout++;
                        if (iTimeout > 500)
                        {
                            if (!isPause)
                            {
                                // While devices are being searched, the restart command and the
                                // beep are skipped, but the timeout message is still posted.
                                if (!Config.IsFindingDevices)
                                {
                                    this.Restart();
                                }
                                iTimeout = 0;
                                Win32.PostMessage(hWnd, Win32.WM_USER_TIMEOUT, 0, 0);
                                if (!Config.NoSoundError && !Config.IsFindingDevices)
                                {
                                    Console.Beep(500, 1500);
                                }
                            }
                            else
                            {
                                iTimeout = 0;
                            }
                        }
                    }
                }
                catch (ThreadAbortException e)
                {
                    MessageBox.Show(this.ToString() + " ThreadAbortException: " + e.Message);
                }
                catch (StackOverflowException e)
                {
                    MessageBox.Show(this.ToString() + " StackOverflowException: " + e.Message);
                }
                catch (TimeoutException e)
                {
                    // Dropping the input buffer throws away a partly received frame after a
                    // stalled read.
                    ioDevice.DiscardInBuffer();
                    MessageBox.Show(this.ToString() + " TimeoutException: " + e.Message);
                }
                catch (InvalidOperationException e)
                {
                    // The port is gone (e.g. the adapter was unplugged): the loop ends after one
                    // message.
                    threadWork = false;
                    MessageBox.Show(this.ToString() + " InvalidOperationException: " + e.Message);
                }
                catch (Exception e)
                {
                    threadWork = false;
                    MessageBox.Show(this.ToString() + " Exception: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Returns true when the tail matched and the frame was handled, and false when there are
        /// too few bytes, the tail or its checksum is wrong, or the stack is too short for the
        /// stated payload.
        /// </summary>
        private bool checkPocket()
        {
            int bufLen, i;
            byte[] pocket = new byte[6];

            if (pocketData.Count < 6)
            {
                return false;
            }
            try
            {
                bufLen = pocketData.Count;
                // Popping from the top fills pocket[5] with the newest byte (C6) and pocket[0]
                // with the sixth from the end. This matches SendCommand: [0] checksum of [1..5],
                // [1] payload checksum, [2] payload length, [3] frame number, [4] and [5] 04 C6.
                for (i = 5; i >= 0; i--)
                {
                    pocket[i] = pocketData.Pop();
                }
                if ((pocket[5] == 0xC6) && (pocket[4] == 0x04))
                {
                    btNums++;
                    // Example: with btOLD 10 and a frame numbered 12, a numbering message is
                    // written. After btOLD 255 no check is made, so the wrap from 255 to 0 passes
                    // silently.
                    if ((btOLD != (pocket[3] - 1)) && (btOLD != 0) && (btOLD != 255))
                    {
                        Console.WriteLine("Ошибка нумерации пакетов данных. Номер пакета: "
                                + pocket[3].ToString() + "; всего пакетов: "
                                + btNums.ToString());
                    }
                    btOLD = pocket[3];
                    if (pocket[0] == this.controlSum(pocket, 1, 5))
                    {
                        // Example: a 10-byte payload needs at least 16 bytes on the stack.
                        if ((bufLen >= (pocket[2] + 6)))
                        {
                            lock (criticalSection)
                            {
                                // Only when exactly the payload remains is it moved. Pushing the
                                // popped bytes onto Data reverses them again, so Data.Pop yields
                                // them in arrival order, newest frame first.
                                if (pocketData.Count == pocket[2])
                                {
                                    for (i = 0; i < pocket[2]; i++)
                                    {
                                        //Заполняем буфер данных
                                        Data.Push(pocketData.Pop()); //data
                                    }
                                }
                            }
                            // More bytes than one frame means earlier, unframed bytes were
                            // present, and they are dropped together with this frame's payload.
                            if (bufLen > (pocket[2] + 6))
                            {
                                pocketData.Clear();
                            }
                            // wParam carries the number of bytes now waiting in Data.
                            Win32.SendMessage(hWnd, Win32.WM_USER_RECEIVED, this.GetBufferSampleSize(), 0);
                        }
                        else
                        {
                            pocketData.Clear();
                            return false;
                        }
                    }
                    else
                    {
                        // The bytes go back in their original order, so the stack is as it was
                        // before the check, and a later 04 C6 can test a longer tail.
                        for (i = 0; i < 6; i++)
                        {
                            pocketData.Push(pocket[i]);
                        }
                        return false;
                    }
                }
                else
                {
                    // A wrong tail leaves the six popped bytes off the stack.
                    return false;
                }
            }
            catch (InvalidOperationException e)
            {
                MessageBox.Show(this.ToString() + " InvalidOperationException: " + e.Message);
            }
            catch (Exception e)
            {
                MessageBox.Show(this.ToString() + " Exception: " + e.Message);
            }
            return true;
        }

        internal override void SendCommand(byte[] command)
        {
            if (ioDevice == null)
            {
                return;
            }
            if (!ioDevice.IsOpen)
            {
                return;
            }
            int i;
            byte[] pocket;
            // The lock keeps frames from the reader thread and from other callers from
            // interleaving on the port.
            lock (this)
            {
                try
                {
                    // Example: a 2-byte command becomes an 8-byte frame: command, tail checksum,
                    // command checksum, length 2, 0, 4, 198.
                    pocket = new byte[command.Length + 6];

                    //заполняем пакет
                    i = 0;
                    for (; i < command.Length; i++)
                    {
                        pocket[i] = command[i];
                    }
                    i = command.Length - 1;
                    // Covers only the command bytes, which were copied above.
                    pocket[i + 2] = this.controlSum(pocket, 0, command.Length);
                    pocket[i + 3] = (byte)(command.Length);
                    pocket[i + 4] = 0;
                    pocket[i + 5] = 4;
                    pocket[i + 6] = 198;
                    // Computed last because it covers pocket[n+1] to pocket[n+5], including the
                    // command checksum written at 837.
                    pocket[i + 1] = this.controlSum(pocket, command.Length + 1, 5);

                    //передача команды в управляющее устройство
                    ioDevice.Write(pocket, 0, pocket.Length);
                }
                catch (TimeoutException e)
                {
                    ioDevice.DiscardOutBuffer();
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
        /// Returns the byte that makes the 8-bit sum of the range plus itself equal zero. Example:
        /// bytes 0x10 and 0x20 add to 0x30, giving 0xD0, and 0x30 + 0xD0 wraps to 0x00.
        /// </summary>
        private byte controlSum(byte[] buf, int index, int count)
        {
            byte result = 0;

            for (int i = 0; i < count; i++)
            {
                result = (byte)(result + buf[index + i]);
            }
            // The negation is done in int and then narrowed, so a sum of 0x30 becomes -48 and then
            // 0xD0.
            return (byte)(-result);
        }

        //Основные функции интерфейса с внутренним буфером данных
        internal override int GetBufferSampleSize()
        {
            // Counts bytes, not samples: a short sample uses two of them.
            return Data.Count;
        }

        internal override bool ReadSample(out byte btSample)
        {
            // The count is taken outside the lock, and the pop below happens inside it.
            int lenght = Data.Count;

            if (lenght < 1)
            {
                btSample = 0;
                return false;
            }
            try
            {
                lock (criticalSection)
                {
                    btSample = Data.Pop();
                }
            }
            catch (Exception e)
            {
                btSample = 0;
                MessageBox.Show(this.ToString() + " Exception: " + e.Message);
            }
            return true;
        }

        internal override bool ReadSample(out short siSample)
        {
            int lenght = Data.Count;
            byte low, high;

            if (lenght < 2)
            {
                siSample = 0;
                return false;
            }
            try
            {
                lock (criticalSection)
                {
                    low = Data.Pop();
                    high = Data.Pop();
                    // The first byte popped, low, is multiplied by 256 and so becomes the
                    // high-order byte. Example: 0x01 then 0x02 give 0x0102, which is 258; 0xFF
                    // then 0xFE give 65534, which the cast turns into -2.
                    siSample = (short)(high + low * 256);
                }
            }
            catch (Exception e)
            {
                siSample = 0;
                MessageBox.Show(this.ToString() + " Exception: " + e.Message);
            }
            return true;
        }
    }
}
