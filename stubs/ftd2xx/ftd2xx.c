/*
 * Plain stand-in for the FTDI D2XX driver (ftd2xx.dll), with the FT_* functions that
 * IODeviceUSB calls. The oximeter stand-in (stubs/device) is its only device: the environment
 * variable OXY_DEVICE names the terminal it listens on (e.g. /dev/ttyUSB7). While that exists
 * one device is listed, and reads and writes go to that terminal.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

#define FT_OK 0
#define FT_INVALID_HANDLE 1
#define FT_DEVICE_NOT_FOUND 2
#define FT_DEVICE_NOT_OPENED 3
#define FT_IO_ERROR 4

typedef uint32_t DWORD;

/* A handle is the descriptor plus one, so that no open handle is zero. */
#define FD(handle) ((int)(intptr_t)(handle) - 1)

static const char *device_path(void)
{
    const char *path = getenv("OXY_DEVICE");
    return (path != NULL && access(path, R_OK | W_OK) == 0) ? path : NULL;
}

DWORD FT_CreateDeviceInfoList(DWORD *count)
{
    *count = device_path() != NULL ? 1 : 0;
    return FT_OK;
}

DWORD FT_ListDevices(void *arg1, void *arg2, DWORD flags)
{
    *(DWORD *)arg1 = device_path() != NULL ? 1 : 0;
    return FT_OK;
}

DWORD FT_GetDeviceInfoDetail(DWORD index, DWORD *flags, DWORD *type, DWORD *id, DWORD *loc_id,
                             char *serial, char *description, void *handle)
{
    if (index != 0 || device_path() == NULL)
        return FT_DEVICE_NOT_FOUND;
    *flags = 0;
    *type = 5;
    *id = 0x04030004;
    *loc_id = 0;
    strcpy(serial, "3020001");
    strcpy(description, "Pulse oximeter");
    return FT_OK;
}

DWORD FT_Open(int index, void **handle)
{
    const char *path = device_path();
    if (index != 0 || path == NULL)
        return FT_DEVICE_NOT_FOUND;
    int fd = open(path, O_RDWR | O_NOCTTY | O_NONBLOCK);
    if (fd < 0)
        return FT_DEVICE_NOT_OPENED;
    struct termios tio;
    if (tcgetattr(fd, &tio) == 0) {
        cfmakeraw(&tio);
        tcsetattr(fd, TCSANOW, &tio);
    }
    *handle = (void *)(intptr_t)(fd + 1);
    return FT_OK;
}

DWORD FT_Close(void *handle)
{
    if (handle == NULL)
        return FT_INVALID_HANDLE;
    close(FD(handle));
    return FT_OK;
}

/* Written bytes are with the device at once: only the receive queue has anything to drop. */
DWORD FT_Purge(void *handle, DWORD mask)
{
    if (handle == NULL)
        return FT_INVALID_HANDLE;
    if (mask & 1)
        tcflush(FD(handle), TCIFLUSH);
    return FT_OK;
}

DWORD FT_GetQueueStatus(void *handle, DWORD *amount)
{
    int n = 0;
    if (handle == NULL || ioctl(FD(handle), FIONREAD, &n) != 0)
        return FT_IO_ERROR;
    *amount = (DWORD)n;
    return FT_OK;
}

DWORD FT_Read(void *handle, unsigned char *buffer, DWORD size, DWORD *returned)
{
    if (handle == NULL)
        return FT_INVALID_HANDLE;
    ssize_t n = read(FD(handle), buffer, size);
    if (n < 0 && errno != EAGAIN)
        return FT_IO_ERROR;
    *returned = n < 0 ? 0 : (DWORD)n;
    return FT_OK;
}

DWORD FT_Write(void *handle, const unsigned char *buffer, DWORD size, DWORD *written)
{
    if (handle == NULL)
        return FT_INVALID_HANDLE;
    ssize_t n = write(FD(handle), buffer, size);
    if (n < 0)
        return FT_IO_ERROR;
    *written = (DWORD)n;
    return FT_OK;
}

/* Line settings: the terminal is raw already; these only check the handle. */
DWORD FT_ResetDevice(void *handle) { return handle == NULL ? FT_INVALID_HANDLE : FT_OK; }
DWORD FT_SetBaudRate(void *handle, DWORD baud) { return handle == NULL ? FT_INVALID_HANDLE : FT_OK; }
DWORD FT_SetDataCharacteristics(void *handle, unsigned char bits, unsigned char stop, unsigned char parity) { return handle == NULL ? FT_INVALID_HANDLE : FT_OK; }
DWORD FT_SetFlowControl(void *handle, unsigned short flow, unsigned char xon, unsigned char xoff) { return handle == NULL ? FT_INVALID_HANDLE : FT_OK; }
DWORD FT_SetDtr(void *handle) { return handle == NULL ? FT_INVALID_HANDLE : FT_OK; }
DWORD FT_SetRts(void *handle) { return handle == NULL ? FT_INVALID_HANDLE : FT_OK; }
DWORD FT_SetTimeouts(void *handle, DWORD read_timeout, DWORD write_timeout) { return handle == NULL ? FT_INVALID_HANDLE : FT_OK; }
