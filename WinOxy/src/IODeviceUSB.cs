/*
 * Read loop for the USB device through the D2XX library, repeating while threadWork is true. Each
 * accepted byte is pushed into pocketData under criticalSection, and each byte pair 04 C6 calls
 * checkPocket. Two counters drive timing: tickCount for the status command and iTimeout for polls
 * that find nothing to read.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace WinOxy
{
    partial class IODeviceUSB
    {
        private byte btLast;    // последний прочитанный байт, хранится до следующего чтения

        /// <summary>
        /// Цикл чтения, как IODeviceCom.Work для последовательного порта: раз в секунду запрос
        /// статуса, чтение очереди микросхемы, разрезание кадров по концовке 04 C6 и тайм-аут
        /// около 2 с без данных.
        /// </summary>
        private void Work()
        {
            byte[] getInfoCommand = new byte[] { 0xCF, 0x00 };

            while (threadWork)
            {
                try
                {
                    //Опрос статуса устройства 1 раз в секунду
                    int ts = Environment.TickCount;
                    // The subtraction still gives the elapsed milliseconds after
                    // Environment.TickCount wraps to negative, because int arithmetic is unchecked
                    // by default.
                    if (ts - tickCount > 1000)
                    {
                        SendCommand(getInfoCommand);
                        tickCount = ts;
                    }
                    //чтение данных с устройства с учетом таймаута опроса
                    uint readVolume = GetBufferSize();
                    if (readVolume > 0)
                    {
                        byte[] pocket = new byte[readVolume];
                        uint ftStatus;
                        UInt32 iRead = 0;
                        unsafe
                        {
                            ftStatus = D2XXLib.FT_Read(ftDevice.ToPointer(), pocket, readVolume, &iRead);
                        }
                        // Data read while isPause is set are discarded and do not reset iTimeout.
                        if (ftStatus == D2XXLib.FT_OK && iRead > 0 && !isPause)
                        {
                            iTimeout = 0;
                            for (int i = 0; i < iRead; i++)
                            {
                                lock (criticalSection)
                                {
                                    pocketData.Push(pocket[i]);
                                }
                                // Байт 04 мог закончить прошлое чтение.
                                if (pocket[i] == 0xc6 && btLast == 0x04)
                                {
                                    checkPocket();
                                }
                                btLast = pocket[i];
                            }
                        }
                    }
                    else //нет данных, ждем
                    {
                        Thread.Sleep(4);
                        iTimeout++;
                        // iTimeout counts only empty polls and is reset by any accepted read. It
                        // also returns to 0 here when paused, so the count starts over.
                        if (iTimeout > 500)
                        {
                            iTimeout = 0;
                            if (!isPause)
                            {
                                // During device search there is no restart and no sound, but the
                                // timeout message is still posted to hWnd.
                                if (!Config.IsFindingDevices)
                                {
                                    Restart();
                                }
                                Win32.PostMessage(hWnd, Win32.WM_USER_TIMEOUT, 0, 0);
                                if (!Config.NoSoundError && !Config.IsFindingDevices)
                                {
                                    Console.Beep(500, 1500);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception is shown in a message box on this thread, and the loop goes on
                    // with the next pass.
                    MessageBox.Show(this.ToString() + " Exception: " + e.Message);
                }
            }
        }
    }
}
