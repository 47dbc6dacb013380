/*
 * Stand-in for AirServerPlay.dll, the AirPlay mirroring receiver that AirPlayManager
 * (005 src/ScreenRecorder/AirPlayManager.cs) calls, and for the device that mirrors to it:
 * the three entry points it declares, with its signatures and its structs.
 *
 * StartAirPlayServer keeps the callback and returns 0. When the environment variable
 * AIRPLAY_STANDIN_INPUT names a file, a thread plays it as a device would, one line at a time:
 *
 *   connect <deviceID> <model> <name> <osBuildVersion> <sourceVersion>
 *   video <n bytes> [diff]      a full (type 0) or diff (type 1) frame of n bytes
 *   audio <n bytes>             an AAC buffer of n bytes
 *   disconnect [<deviceID>]     the named device, else the last one connected
 *   wait <milliseconds>
 *
 * Blank lines and lines starting with '#' are skipped. Video and audio come from the last
 * device connected; their userdata is that device's client handle, the buffers are filled with
 * n bytes (byte i of buffer k is (k + i) & 0xFF) and the timestamps are microseconds since the
 * start. StopAirPlayServer and DisconnectDevice end the playing and join the thread.
 * What happens is written to standard error.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

/* The layouts AirPlayManager and AirplayClientInfo (ComMgr.cs) declare, field for field. */
typedef struct { int32_t width; int32_t height; } AirPlayStreamInfo;
typedef AirPlayStreamInfo (*AirPlayServerCallback)(int datatype, void *pData);
typedef struct {
    const uint16_t *osBuildVersion;   /* UTF-16 (CharSet.Unicode) */
    const uint16_t *sourceVersion;
    const uint16_t *deviceID;
    const uint16_t *model;
    const uint16_t *name;
    void *client;
} AirplayClientInfo;
typedef struct { void *userdata; int32_t data_type; int64_t timestamp; void *data; int32_t data_size; } VideoStream;
typedef struct { void *userdata; int32_t m_seq; int64_t timestamp; void *data; int32_t data_size; } AudioStream;

enum { AS_ConnectDevice, AS_DisconnectDevice, AS_VideoStream, AS_AudioStream };

#define FIELD_LEN 256
typedef struct Device {
    uint16_t text[5][FIELD_LEN];
    char id[FIELD_LEN];
    AirplayClientInfo info;
    int connected;
    int32_t audioSeq;
    struct Device *next;
} Device;

static AirPlayServerCallback g_callback;
static pthread_t g_thread;
static int g_running;           /* a thread was started and not yet joined */
static int g_stop;
static FILE *g_input;
static Device *g_devices;       /* newest first */
static struct timespec g_start;
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t g_wake = PTHREAD_COND_INITIALIZER;

static void utf8_to_utf16(const char *s, uint16_t *out, size_t size)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p && n + 2 < size) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
        while (more-- > 0 && (*p & 0xC0) == 0x80)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            out[n++] = (uint16_t)(0xD800 | (c >> 10));
            out[n++] = (uint16_t)(0xDC00 | (c & 0x3FF));
        } else {
            out[n++] = (uint16_t)c;
        }
    }
    out[n] = 0;
}

static int64_t elapsed_us(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (int64_t)(now.tv_sec - g_start.tv_sec) * 1000000 + (now.tv_nsec - g_start.tv_nsec) / 1000;
}

static Device *current_device(const char *id)
{
    for (Device *d = g_devices; d; d = d->next)
        if (d->connected && (!id || strcmp(d->id, id) == 0))
            return d;
    return NULL;
}

static void *fill(size_t n, unsigned k)
{
    unsigned char *b = malloc(n ? n : 1);
    for (size_t i = 0; b && i < n; i++)
        b[i] = (unsigned char)(k + i);
    return b;
}

/* Plays one line of the input. */
static void play_line(char *line, unsigned *buffers)
{
    char *save = NULL;
    char *cmd = strtok_r(line, " \t\r\n", &save);
    char *arg[5] = { 0 };
    for (int i = 0; i < 5 && cmd; i++)
        arg[i] = strtok_r(NULL, " \t\r\n", &save);
    if (!cmd || cmd[0] == '#')
        return;

    if (strcmp(cmd, "connect") == 0 && arg[4]) {
        Device *d = calloc(1, sizeof(Device));
        /* the struct's order: osBuildVersion, sourceVersion, deviceID, model, name */
        const char *fields[5] = { arg[3], arg[4], arg[0], arg[1], arg[2] };
        for (int i = 0; i < 5; i++)
            utf8_to_utf16(fields[i], d->text[i], FIELD_LEN);
        snprintf(d->id, sizeof(d->id), "%s", arg[0]);
        d->info.osBuildVersion = d->text[0];
        d->info.sourceVersion = d->text[1];
        d->info.deviceID = d->text[2];
        d->info.model = d->text[3];
        d->info.name = d->text[4];
        d->info.client = d;
        d->connected = 1;
        pthread_mutex_lock(&g_lock);
        d->next = g_devices;
        g_devices = d;
        pthread_mutex_unlock(&g_lock);
        AirPlayStreamInfo size = g_callback(AS_ConnectDevice, &d->info);
        fprintf(stderr, "AirServerPlay stand-in: connect %s (%s): stream %dx%d\n", d->id, arg[1], size.width, size.height);
    } else if (strcmp(cmd, "disconnect") == 0) {
        Device *d = current_device(arg[0]);
        if (!d) {
            fprintf(stderr, "AirServerPlay stand-in: disconnect: no such device connected\n");
            return;
        }
        d->connected = 0;
        g_callback(AS_DisconnectDevice, &d->info);
        fprintf(stderr, "AirServerPlay stand-in: disconnect %s\n", d->id);
    } else if ((strcmp(cmd, "video") == 0 || strcmp(cmd, "audio") == 0) && arg[0]) {
        Device *d = current_device(NULL);
        long n = strtol(arg[0], NULL, 10);
        if (!d || n < 0) {
            fprintf(stderr, "AirServerPlay stand-in: %s: no device connected\n", cmd);
            return;
        }
        void *data = fill((size_t)n, (*buffers)++);
        if (cmd[0] == 'v') {
            VideoStream v = { d, (arg[1] && strcmp(arg[1], "diff") == 0) ? 1 : 0, elapsed_us(), data, (int32_t)n };
            g_callback(AS_VideoStream, &v);
        } else {
            AudioStream a = { d, d->audioSeq++, elapsed_us(), data, (int32_t)n };
            g_callback(AS_AudioStream, &a);
        }
        free(data);
    } else if (strcmp(cmd, "wait") == 0 && arg[0]) {
        long ms = strtol(arg[0], NULL, 10);
        struct timespec until;
        clock_gettime(CLOCK_REALTIME, &until);
        until.tv_sec += ms / 1000;
        until.tv_nsec += (ms % 1000) * 1000000L;
        if (until.tv_nsec >= 1000000000L) {
            until.tv_sec++;
            until.tv_nsec -= 1000000000L;
        }
        pthread_mutex_lock(&g_lock);
        while (!g_stop && pthread_cond_timedwait(&g_wake, &g_lock, &until) != ETIMEDOUT)
            ;
        pthread_mutex_unlock(&g_lock);
    } else {
        fprintf(stderr, "AirServerPlay stand-in: skipped line: %s\n", cmd);
    }
}

static void *play(void *unused)
{
    char line[1024];
    unsigned buffers = 0;
    (void)unused;
    for (;;) {
        pthread_mutex_lock(&g_lock);
        int stop = g_stop;
        pthread_mutex_unlock(&g_lock);
        if (stop || !fgets(line, sizeof(line), g_input))
            break;
        play_line(line, &buffers);
    }
    fprintf(stderr, "AirServerPlay stand-in: input ended\n");
    return NULL;
}

/* Ends the playing: joins the thread unless called from it (from inside a callback). */
static void end_playing(void)
{
    pthread_mutex_lock(&g_lock);
    g_stop = 1;
    pthread_cond_broadcast(&g_wake);
    pthread_mutex_unlock(&g_lock);
    if (!g_running || pthread_equal(pthread_self(), g_thread))
        return;
    pthread_join(g_thread, NULL);
    g_running = 0;
    if (g_input) {
        fclose(g_input);
        g_input = NULL;
    }
    while (g_devices) {
        Device *next = g_devices->next;
        free(g_devices);
        g_devices = next;
    }
}

EXPORT int StartAirPlayServer(const char *path, const char *macAddress, AirPlayServerCallback airPlayServerCallback)
{
    const char *input = getenv("AIRPLAY_STANDIN_INPUT");
    if (g_running && pthread_equal(pthread_self(), g_thread))
        return -1;
    end_playing();
    g_callback = airPlayServerCallback;
    fprintf(stderr, "AirServerPlay stand-in: server \"%s\" (%s) started\n", path ? path : "", macAddress ? macAddress : "");
    if (!input || !*input || !g_callback)
        return 0;
    g_input = fopen(input, "r");
    if (!g_input) {
        fprintf(stderr, "AirServerPlay stand-in: cannot open %s\n", input);
        return 0;
    }
    clock_gettime(CLOCK_MONOTONIC, &g_start);
    g_stop = 0;
    g_running = pthread_create(&g_thread, NULL, play, NULL) == 0;
    return 0;
}

EXPORT int StopAirPlayServer(void)
{
    end_playing();
    fprintf(stderr, "AirServerPlay stand-in: server stopped\n");
    return 0;
}

EXPORT int DisconnectDevice(void *client)
{
    (void)client;
    end_playing();
    return 0;
}
