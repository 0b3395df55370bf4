/*
 * Declares entry points into the FTDI D2XX library, loaded from the relative path "./ftd2xx.dll",
 * together with the status and flag values used with them. Every function returns a uint status
 * that equals FT_OK on success. Device handles are raw pointers, so callers need an unsafe
 * context. A device must be opened with FT_Open before the configuration, transfer and close
 * calls. Those calls take the handle that FT_Open wrote through its pointer argument.
 */
using System.Runtime.InteropServices;

namespace WinOxy
{
    /// <summary>
    /// With FT_LIST_NUMBERONLY as its flags, FT_ListDevices writes the device count through its
    /// first pointer.
    /// </summary>
    class D2XXLib
    {
        // Import from ftd2xx.dll library

        [DllImport("./ftd2xx.dll", EntryPoint = "FT_ListDevices", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_ListDevices(void* pvArg1, void* pvArg2, uint dwFlags);

        [DllImport("./ftd2xx.dll", EntryPoint = "FT_CreateDeviceInfoList", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_CreateDeviceInfoList(uint* lpdwNumDevs);

        /// <summary>
        /// The serial number and description are written as ANSI bytes into the caller's arrays,
        /// which must be large enough for them.
        /// </summary>
        [DllImport("./ftd2xx.dll", EntryPoint = "FT_GetDeviceInfoDetail", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        internal static extern unsafe uint FT_GetDeviceInfoDetail(uint dwIndex,
                                                                  uint* lpdwFlags,
                                                                  uint* lpdwType,
                                                                  uint* lpdwID,
                                                                  uint* lpdwLocId,
                                                                  byte[] lpSerialNumber,
                                                                  byte[] lpDescription,
                                                                  void* pftHandle);

        /// <summary>
        /// iDevice is a zero-based index among the attached devices, and the handle is written to
        /// where pftHandle points.
        /// </summary>
        [DllImport("./ftd2xx.dll", EntryPoint = "FT_Open", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_Open(int iDevice, void* pftHandle);

        /// <summary>
        /// dwMask is a combination of FT_PURGE_RX and FT_PURGE_TX.
        /// </summary>
        [DllImport("./ftd2xx.dll", EntryPoint = "FT_Purge", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_Purge(void* ftHandle, uint dwMask);

        /// <summary>
        /// Both timeouts are in milliseconds.
        /// </summary>
        [DllImport("./ftd2xx.dll", EntryPoint = "FT_SetTimeouts", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_SetTimeouts(void* ftHandle, uint dwReadTimeout, uint dwWriteTimeout);

        [DllImport("./ftd2xx.dll", EntryPoint = "FT_SetBaudRate", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_SetBaudRate(void* ftHandle, uint dwBaudRate);

        [DllImport("./ftd2xx.dll", EntryPoint = "FT_SetDataCharacteristics", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_SetDataCharacteristics(void* ftHandle, byte wWordLength, byte uStopBits, byte uParity);

        [DllImport("./ftd2xx.dll", EntryPoint = "FT_SetFlowControl", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_SetFlowControl(void* ftHandle, ushort usFlowControl, byte uXon, byte uXoff);

        [DllImport("./ftd2xx.dll", EntryPoint = "FT_SetDtr", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_SetDtr(void* ftHandle);

        [DllImport("./ftd2xx.dll", EntryPoint = "FT_SetRts", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_SetRts(void* ftHandle);

        /// <summary>
        /// Writes the number of bytes waiting to be read, which callers can use to size FT_Read.
        /// </summary>
        [DllImport("./ftd2xx.dll", EntryPoint = "FT_GetQueueStatus", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_GetQueueStatus(void* ftHandle, uint* lpdwAmountInRxQueue);

        /// <summary>
        /// nBufferSize must not exceed lpBuffer's length. Fewer bytes than requested are returned
        /// when the read timeout expires.
        /// </summary>
        [DllImport("./ftd2xx.dll", EntryPoint = "FT_Read", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_Read(void* ftHandle, byte[] lpBuffer, uint nBufferSize, uint* lpBytesReturned);

        [DllImport("./ftd2xx.dll", EntryPoint = "FT_Write", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_Write(void* ftHandle, byte[] lpBuffer, uint nBytesToWrite, uint* lpdwBytesWritten);

        [DllImport("./ftd2xx.dll", EntryPoint = "FT_ResetDevice", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_ResetDevice(void* ftHandle);

        /// <summary>
        /// The handle must not be used after this call.
        /// </summary>
        [DllImport("./ftd2xx.dll", EntryPoint = "FT_Close", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe uint FT_Close(void* ftHandle);

        /// <summary>
        /// Status value that means success, and the only value of this group that every call's
        /// result is compared against.
        /// </summary>
        internal static readonly uint FT_OK = 0;
        internal static readonly uint FT_LIST_NUMBERONLY = 0x80000000;
        /// <summary>
        /// Bit 0 clears the receive buffer and bit 1 the transmit buffer. OR-ing FT_PURGE_RX (1)
        /// with FT_PURGE_TX (2) gives 3, which clears both.
        /// </summary>
        internal static readonly uint FT_PURGE_RX = 1 << 0;
        internal static readonly uint FT_PURGE_TX = 1 << 1;
    }
}
