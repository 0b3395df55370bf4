/*
 * Stand-in for a serial line (LD_PRELOAD): Mono's SerialPort sets the modem lines (DTR, RTS)
 * with ioctls that a pseudo-terminal refuses with ENOTTY, so it cannot open the device
 * stand-in's pty. When the real ioctl fails that way for a modem-line request, this keeps the
 * lines itself for that descriptor and succeeds. Bytes written to a line are on the wire at
 * once, so a flush of the output queue drops nothing (a flush of both flushes the input
 * queue). Every other call goes to the real ioctl.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stddef.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

#define MAX_FD 1024
static int modem_lines[MAX_FD];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && fd >= 0 && fd < MAX_FD && arg != NULL) {
        int *bits = (int *)arg;
        switch (request) {
        case TIOCMGET: *bits = modem_lines[fd]; return 0;
        case TIOCMSET: modem_lines[fd] = *bits; return 0;
        case TIOCMBIS: modem_lines[fd] |= *bits; return 0;
        case TIOCMBIC: modem_lines[fd] &= ~*bits; return 0;
        }
    }
    return result;
}

int tcflush(int fd, int queue)
{
    static int (*real_tcflush)(int, int);
    if (real_tcflush == NULL)
        real_tcflush = (int (*)(int, int))dlsym(RTLD_NEXT, "tcflush");
    if (queue == TCOFLUSH)
        return 0;
    return real_tcflush(fd, queue == TCIOFLUSH ? TCIFLUSH : queue);
}
