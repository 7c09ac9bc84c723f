/* Stands in for the sound card behind winmm.dll's waveOut calls (NAudio's WaveOutEvent): takes each
   buffer and hands it back as done once it would have played at the device's rate; no sound. */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

enum { DONE = 1, PREPARED = 2, INQUEUE = 0x10, MAXQ = 64 };

typedef struct { void *data; int32_t length, recorded; intptr_t user; int32_t flags, loops; void *next, *reserved; } Header;
#pragma pack(push, 2)
typedef struct { int16_t tag, channels; int32_t rate, bytesPerSecond; int16_t blockAlign, bits, extra; } Format;
#pragma pack(pop)

typedef struct {
    pthread_t thread; pthread_mutex_t lock; pthread_cond_t wake;
    Header *queue[MAXQ]; double due[MAXQ]; int count, paused, closing;
    double clock, pausedAt; int64_t played; int32_t bytesPerSecond, volume;
} Device;

static double now(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec / 1e9; }

static void finish_first(Device *d) {
    Header *h = d->queue[0];
    d->played += h->length;
    h->flags = (h->flags & ~INQUEUE) | DONE;
    memmove(d->queue, d->queue + 1, --d->count * sizeof d->queue[0]);
    memmove(d->due, d->due + 1, d->count * sizeof d->due[0]);
}

static void *play(void *arg) {
    Device *d = arg;
    pthread_mutex_lock(&d->lock);
    while (!d->closing) {
        if (d->count == 0 || d->paused) { pthread_cond_wait(&d->wake, &d->lock); continue; }
        double wait = d->due[0] - now();
        if (wait <= 0) { finish_first(d); continue; }
        struct timespec until; clock_gettime(CLOCK_REALTIME, &until);
        double at = until.tv_sec + until.tv_nsec / 1e9 + wait;
        until.tv_sec = (time_t)at; until.tv_nsec = (long)((at - until.tv_sec) * 1e9);
        pthread_cond_timedwait(&d->wake, &d->lock, &until);
    }
    pthread_mutex_unlock(&d->lock);
    return NULL;
}

int waveOutGetNumDevs(void) { return 1; }

int waveOutOpen(Device **out, intptr_t device, const Format *format, void *callback, intptr_t instance, int flags) {
    if (device > 0 || format == NULL || format->bytesPerSecond <= 0) return 2; /* bad device id */
    if (flags & 1) { *out = NULL; return 0; } /* WAVE_FORMAT_QUERY */
    Device *d = calloc(1, sizeof *d);
    d->bytesPerSecond = format->bytesPerSecond;
    d->volume = -1;
    pthread_mutex_init(&d->lock, NULL); pthread_cond_init(&d->wake, NULL);
    pthread_create(&d->thread, NULL, play, d);
    *out = d;
    return 0;
}

int waveOutOpenWindow(Device **out, intptr_t device, const Format *format, void *window, intptr_t instance, int flags) {
    return waveOutOpen(out, device, format, window, instance, flags);
}

int waveOutPrepareHeader(Device *d, Header *h, int size) {
    if (d == NULL) return 5; /* invalid handle */
    h->flags = (h->flags | PREPARED) & ~DONE; return 0;
}
/* A buffer let go of while queued leaves the queue at once: its memory may be freed next. */
static void drop(Device *d, Header *h) {
    for (int i = 0; i < d->count; i++)
        if (d->queue[i] == h) {
            memmove(d->queue + i, d->queue + i + 1, (d->count - i - 1) * sizeof d->queue[0]);
            memmove(d->due + i, d->due + i + 1, (d->count - i - 1) * sizeof d->due[0]);
            d->count--;
            break;
        }
}

int waveOutUnprepareHeader(Device *d, Header *h, int size) {
    if (d == NULL) return 5; /* invalid handle */
    pthread_mutex_lock(&d->lock);
    drop(d, h);
    h->flags &= ~(PREPARED | INQUEUE);
    pthread_mutex_unlock(&d->lock);
    return 0;
}

int waveOutWrite(Device *d, Header *h, int size) {
    if (d == NULL) return 5; /* invalid handle */
    pthread_mutex_lock(&d->lock);
    if (d->closing) { pthread_mutex_unlock(&d->lock); return 5; } /* invalid handle */
    if (d->count == MAXQ) { pthread_mutex_unlock(&d->lock); return 7; }
    double start = d->clock > now() ? d->clock : now();
    d->clock = start + (double)h->length / d->bytesPerSecond;
    h->flags = (h->flags & ~DONE) | INQUEUE;
    d->queue[d->count] = h; d->due[d->count++] = d->clock;
    pthread_cond_signal(&d->wake);
    pthread_mutex_unlock(&d->lock);
    return 0;
}

int waveOutPause(Device *d) { if (d == NULL) return 5; pthread_mutex_lock(&d->lock); if (!d->paused) d->pausedAt = now(); d->paused = 1; pthread_mutex_unlock(&d->lock); return 0; }

int waveOutRestart(Device *d) {
    if (d == NULL) return 5; /* invalid handle */
    pthread_mutex_lock(&d->lock);
    if (d->paused) {
        double shift = now() - d->pausedAt;
        d->paused = 0; d->clock += shift;
        for (int i = 0; i < d->count; i++) d->due[i] += shift;
    }
    pthread_cond_signal(&d->wake);
    pthread_mutex_unlock(&d->lock);
    return 0;
}

int waveOutReset(Device *d) {
    if (d == NULL) return 5; /* invalid handle */
    pthread_mutex_lock(&d->lock);
    while (d->count) finish_first(d);
    d->clock = now(); d->played = 0;
    pthread_mutex_unlock(&d->lock);
    return 0;
}

/* A closed device is kept (never freed), so that a late call with its handle is refused safely. */
int waveOutClose(Device *d) {
    if (d == NULL) return 0;
    pthread_mutex_lock(&d->lock);
    if (d->closing) { pthread_mutex_unlock(&d->lock); return 5; }
    d->count = 0; /* queued buffers are not touched again */
    d->closing = 1; pthread_cond_signal(&d->wake);
    pthread_mutex_unlock(&d->lock);
    pthread_join(d->thread, NULL);
    return 0;
}

/* MMTIME: the type at 0 (TIME_BYTES = 4), the byte count at 4. */
int waveOutGetPosition(Device *d, int32_t *time, int size) {
    if (d == NULL) return 5; /* invalid handle */
    pthread_mutex_lock(&d->lock);
    time[0] = 4; time[1] = (int32_t)d->played;
    pthread_mutex_unlock(&d->lock);
    return 0;
}

int waveOutSetVolume(Device *d, int32_t volume) { if (d) d->volume = volume; return 0; }
int waveOutGetVolume(Device *d, int32_t *volume) { *volume = d ? d->volume : -1; return 0; }
