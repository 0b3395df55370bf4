/*
 * Plain stand-in for the pulse oximeter (a device that is not here). It plays the device on a
 * pseudo-terminal linked under the name given (default /dev/ttyUSB7), which Mono lists as a
 * serial port, and the D2XX stand-in reaches the same terminal through OXY_DEVICE.
 *
 * Frames, both ways: payload, then [sum of next 5][payload sum][length][seq][04][C6], a sum
 * being the negated byte sum. It streams 100 samples a second of 4 channels (0..4095) from a
 * synthetic pulse wave, with the service words E0 pulse at each beat and E1 SpO2 and EE PI
 * (tenths) between beats in turn; answers the status request CF 00 with CFxx; keeps its clock
 * (D0), alarm limits (sent on EF 03), trend blocks recorded while it runs (sent on EF 01
 * between EF01 and EF02, cleared on EF 02), counters (EF 05) and program data (EF 04); obeys
 * sound (EC 01), restart (CF FF) and power off (EC 80); silent or powered off, it answers
 * nothing. Lines on standard input change its state:
 *   ok | nosensor | nopatient | battery10 | battery2 | silent | resume | powerkey |
 *   limits <spo2 low> <spo2 high> <pulse low> <pulse high> | pulse <bpm> | spo2 <%> | block |
 *   split (from then on each frame's last byte is written 20 ms after the rest)
 * Each command received is logged on standard output.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <signal.h>
#include <string.h>
#include <sys/select.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

#define MAX_BLOCKS 16
#define MAX_RECORDS 1024

static int master;
static unsigned char seq;
static int status;              /* low byte of the CF status word */
static int silent, sound = 1;
static int split;               /* each frame's last byte goes out apart, as a line may cut it */
static int pulse = 72, spo2 = 97, pi = 37;
static int limits[4] = { 85, 99, 55, 110 };
static long clock_base;         /* seconds since 2000-01-01 when clock_set was taken */
static double clock_set;
static double started;
static double with_patient;
static int interval = 2;
static struct { long start; int count; unsigned char records[MAX_RECORDS][4]; } blocks[MAX_BLOCKS];
static int block_count;
static double next_record;

static double now(void)
{
    struct timeval tv;
    gettimeofday(&tv, NULL);
    return tv.tv_sec + tv.tv_usec / 1e6;
}

static long device_clock(void)
{
    return clock_base + (long)(now() - clock_set);
}

static unsigned char control_sum(const unsigned char *buf, int count)
{
    unsigned char sum = 0;
    for (int i = 0; i < count; i++)
        sum += buf[i];
    return (unsigned char)-sum;
}

static void send_frame(const unsigned char *payload, int length)
{
    unsigned char frame[300];
    memcpy(frame, payload, length);
    unsigned char *t = frame + length;
    t[1] = control_sum(payload, length);
    t[2] = (unsigned char)length;
    t[3] = seq++;
    t[4] = 0x04;
    t[5] = 0xC6;
    t[0] = control_sum(t + 1, 5);
    int first = split ? length + 5 : length + 6;
    if (write(master, frame, first) < 0 && errno != EAGAIN)
        perror("write");         /* a full terminal (nobody reading) drops the frame */
    if (split) {
        usleep(20000);          /* the host reads the frame without its C6 first */
        if (write(master, frame + first, 1) < 0 && errno != EAGAIN)
            perror("write");
    }
}

static void send_word(int word)
{
    unsigned char w[2] = { (unsigned char)(word >> 8), (unsigned char)word };
    send_frame(w, 2);
}

/* A pocket: DC, length (low first, 2 more than the body), body; a longer one goes on in the
 * next frames after DD. Nothing follows the pocket's end in its frame. */
static void send_pocket(const unsigned char *body, int length)
{
    unsigned char frame[255];
    int n = 0, sent = 0;
    frame[n++] = 0xDC;
    frame[n++] = (unsigned char)(length + 2);
    frame[n++] = (unsigned char)((length + 2) >> 8);
    while (sent < length) {
        while (n < 255 && sent < length)
            frame[n++] = body[sent++];
        send_frame(frame, n);
        n = 0;
        frame[n++] = 0xDD;
    }
}

static void new_block(void)
{
    if (block_count == MAX_BLOCKS)
        return;
    blocks[block_count].start = device_clock();
    blocks[block_count].count = 0;
    block_count++;
}

static void put32(unsigned char *p, long v)
{
    for (int i = 0; i < 4; i++)
        p[i] = (unsigned char)(v >> (8 * i));
}

static void send_trends(void)
{
    static unsigned char body[8 + 4 * MAX_RECORDS];
    send_word(0xEF01);
    for (int b = 0; b < block_count; b++) {
        if (blocks[b].count == 0)
            continue;
        memset(body, 0, 8);
        body[0] = 2;
        body[1] = (unsigned char)b;
        put32(body + 2, blocks[b].start);
        body[7] = (unsigned char)interval;
        memcpy(body + 8, blocks[b].records, 4 * blocks[b].count);
        send_pocket(body, 8 + 4 * blocks[b].count);
    }
    send_word(0xEF02);
}

static void handle_command(const unsigned char *c, int length)
{
    printf("command");
    for (int i = 0; i < length; i++)
        printf(" %02X", c[i]);
    printf("\n");
    fflush(stdout);
    if (silent)                 /* silent or powered off: answers nothing */
        return;
    if (c[0] == 0xCF && length >= 2) {
        if (c[1] == 0xFF) {
            send_word(0xCFFF);
            started = now();
        } else {
            send_word(0xCF00 | status);
        }
    } else if (c[0] == 0xEC && length >= 2) {
        if (c[1] == 0x01)
            sound = !sound;
        if (c[1] == 0x80)
            silent = 2;
        printf("sound %s%s\n", sound ? "on" : "off", silent == 2 ? ", power off" : "");
    } else if (c[0] == 0xD0 && length >= 5) {
        clock_base = ((long)c[1] << 24) | (c[2] << 16) | (c[3] << 8) | c[4];
        clock_set = now();
        printf("clock %ld\n", clock_base);
    } else if (c[0] == 0xEF && length >= 2) {
        unsigned char body[26];
        memset(body, 0, sizeof(body));
        body[0] = c[1];
        switch (c[1]) {
        case 1:
            send_trends();
            break;
        case 2:
            block_count = 0;
            new_block();
            break;
        case 3:
            memcpy(body + 3, (unsigned char[]){ limits[0], limits[1], limits[2], limits[3] }, 4);
            send_pocket(body, 7);
            break;
        case 4:
            body[2] = 1;
            body[3] = 2;
            body[4] = 34;
            memcpy(body + 6, "ATmega64", 8);
            memcpy(body + 14, "Dec 14 2026 ", 12);
            send_pocket(body, 26);
            break;
        case 5:
            put32(body + 2, (long)(now() - started));
            put32(body + 6, (long)with_patient);
            body[18] = 0x39;    /* device number 1337, low byte first */
            body[19] = 0x05;
            send_pocket(body, 20);
            break;
        }
    }
    fflush(stdout);
}

static void read_host(void)
{
    static unsigned char buf[512];
    static int n;
    unsigned char b;
    while (read(master, &b, 1) == 1) {
        if (n == sizeof(buf))
            n = 0;
        buf[n++] = b;
        if (n >= 6 && buf[n - 1] == 0xC6 && buf[n - 2] == 0x04) {
            unsigned char *t = buf + n - 6;
            int length = t[2];
            if (t[0] == control_sum(t + 1, 5) && n - 6 >= length) {
                handle_command(t - length, length);
                n = 0;
            }
        }
    }
}

static int stdin_open = 1;

static void read_stdin(void)
{
    char line[128];
    if (fgets(line, sizeof(line), stdin) == NULL) {
        stdin_open = 0;         /* no more lines: the device runs on as it is */
        return;
    }
    int a, b, c, d;
    if (!strncmp(line, "ok", 2)) status = 0, silent = 0;
    else if (!strncmp(line, "nosensor", 8)) status = 1;
    else if (!strncmp(line, "nopatient", 9)) status = 2;
    else if (!strncmp(line, "battery10", 9)) status = 8;
    else if (!strncmp(line, "battery2", 8)) status = 9;
    else if (!strncmp(line, "silent", 6)) silent = 1;
    else if (!strncmp(line, "resume", 6)) silent = 0;
    else if (!strncmp(line, "powerkey", 8)) { send_word(0xEC80); silent = 2; }
    else if (!strncmp(line, "block", 5)) new_block();
    else if (!strncmp(line, "split", 5)) split = 1;
    else if (sscanf(line, "limits %d %d %d %d", &a, &b, &c, &d) == 4)
        limits[0] = a, limits[1] = b, limits[2] = c, limits[3] = d;
    else if (sscanf(line, "pulse %d", &a) == 1) pulse = a;
    else if (sscanf(line, "spo2 %d", &a) == 1) spo2 = a;
    printf("state %s", line);
    fflush(stdout);
}

/* One sample of the four channels at time t: red and infrared, steady and pulsing parts. */
static void sample(double t, int words[4])
{
    double phase = fmod(t * pulse / 60.0, 1.0);
    double wave = status ? 0 : exp(-pow((phase - 0.25) / 0.08, 2)) + 0.4 * exp(-pow((phase - 0.55) / 0.1, 2));
    words[0] = 2600 + (int)(60 * wave);
    words[1] = 1500 - (int)(80 * wave);
    words[2] = 2048 + (int)(700 * wave) - 350;
    words[3] = 2048 - (int)(900 * wave) + 450;
    for (int i = 0; i < 4; i++)
        if (words[i] == 0x04C6)   /* never a frame trailer inside the data */
            words[i]++;
}

static void stream(double t)
{
    static double next_sample, next_second;
    unsigned char payload[250];
    int n = 0;
    if (next_sample == 0)
        next_sample = next_second = t;
    if (t >= next_second) {
        next_second += 1.0;
        if (!status)
            with_patient += 1.0;
    }
    while (next_sample <= t && n + 10 <= (int)sizeof(payload)) {
        /* A service word goes before the sample where the wave passes its point: the pulse at
         * each beat's peak, SpO2 and PI in turn half a beat later, so no two meet in a sample. */
        double beats = next_sample * pulse / 60.0, before = beats - 0.01 * pulse / 60.0;
        int service = 0;
        if (floor(beats - 0.25) > floor(before - 0.25))
            service = 0xE000 | pulse;
        else if (floor(beats - 0.75) > floor(before - 0.75))
            service = (long)floor(beats) % 2 ? 0xEE00 | pi : 0xE100 | spo2;
        if (service && !status) {
            payload[n++] = (unsigned char)(service >> 8);
            payload[n++] = (unsigned char)service;
        }
        int words[4];
        sample(next_sample, words);
        for (int i = 0; i < 4; i++) {
            payload[n++] = (unsigned char)(words[i] >> 8);
            payload[n++] = (unsigned char)words[i];
        }
        next_sample += 0.01;
    }
    if (n > 0)
        send_frame(payload, n);
    if (t >= next_record && block_count > 0) {
        next_record = t + interval;
        int b = block_count - 1;
        if (blocks[b].count < MAX_RECORDS && !status) {
            unsigned char *r = blocks[b].records[blocks[b].count++];
            r[0] = (unsigned char)spo2;
            r[1] = (unsigned char)pulse;
            r[2] = 0;
            r[3] = (unsigned char)pi;
        }
    }
}

static const char *link_path;

static void remove_link(int sig)
{
    unlink(link_path);          /* the port goes away with the device */
    _exit(0);
}

int main(int argc, char **argv)
{
    const char *link = argc > 1 ? argv[1] : "/dev/ttyUSB7";
    link_path = link;
    signal(SIGTERM, remove_link);
    signal(SIGINT, remove_link);
    if (argc > 2)
        interval = atoi(argv[2]);
    master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0) {
        perror("posix_openpt");
        return 1;
    }
    const char *slave_name = ptsname(master);
    int slave = open(slave_name, O_RDWR | O_NOCTTY);   /* kept open so the master never sees EIO */
    struct termios tio;
    tcgetattr(slave, &tio);
    cfmakeraw(&tio);
    tcsetattr(slave, TCSANOW, &tio);
    chmod(slave_name, 0666);
    unlink(link);
    if (symlink(slave_name, link) != 0) {
        perror("symlink");
        return 1;
    }
    fcntl(master, F_SETFL, O_NONBLOCK);
    started = clock_set = now();
    clock_base = (long)time(NULL) - 946684800L;   /* until the host sets it: UTC since 2000 */
    new_block();
    setvbuf(stdin, NULL, _IONBF, 0);   /* lines left in a buffer would wait for the next select */
    printf("device %s\n", link);
    fflush(stdout);
    for (;;) {
        fd_set fds;
        struct timeval tv = { 0, 20000 };
        FD_ZERO(&fds);
        FD_SET(master, &fds);
        if (stdin_open)
            FD_SET(0, &fds);
        if (select(master + 1, &fds, NULL, NULL, &tv) > 0) {
            if (FD_ISSET(master, &fds))
                read_host();
            if (stdin_open && FD_ISSET(0, &fds))
                read_stdin();
        }
        if (!silent)
            stream(now());
    }
}
