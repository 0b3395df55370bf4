/*
 * Defines the device contract that the UI drives. Every member is virtual and does nothing here,
 * so a subclass overrides only what its hardware supports. The defaults report failure by
 * returning false, -1 or a zero sample.
 */
using System;
using System.Windows.Forms;

namespace WinOxy
{
    class IODevice
    {
        /// <summary>
        /// Seven characters, filled by a subclass when it identifies a device.
        /// </summary>
        internal char[] USBSerial = new char[7];

        internal IODevice()
        {
        }

        internal virtual bool Run(IntPtr hWnd) { return false; }
        internal virtual bool RunWithoutThread() { return false; }
        internal virtual void Pause(bool pause) { }
        internal virtual bool Stop() { return false; }
        internal virtual void Abort() { }
        internal virtual void Restart() { }
        internal virtual void SoundOnOff() { }
        internal virtual void PowerOff() { }

        internal virtual bool IsOpen() { return false; }
        internal virtual void SendCommand(byte[] command) { }
        internal virtual int GetBufferSampleSize() { return -1; }
        internal virtual bool ReadSample(out byte btSample) { btSample = 0x00; return false; }
        internal virtual bool ReadSample(out short siSample) { siSample = 0x00; return false; }
    }
}
