/*
 * Stand-in for FMOD 3 (fmod.dll, a 32-bit Windows library that cannot be had here): a small
 * native library with the FSOUND entry points that Ralrator calls (SNESSample.cs, Form1.3.cs,
 * FmodModuleStreamPlayer.cs). Instead of a sound card it writes what would be heard to a WAV
 * file, 16-bit stereo at the FSOUND_Init rate: the path in RALRATOR_FMOD_WAV, else
 * fmod-output.wav in the current folder. A thread of its own mixes the playing channels (raw
 * 8- or 16-bit mono samples at their frequency, volume and pan, looped as set; streams pulled
 * through their callbacks) in real time; stretches when nothing plays are left out. Reverb and
 * effects are taken and ignored. src/Ralrator.csproj builds it into libfmod.so; src/App.config
 * maps fmod.dll to it for Mono.
 */
#define _GNU_SOURCE
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <time.h>
#include <unistd.h>

#define LOOP_NORMAL 0x02
#define BITS8 0x08
#define UNSIGNED 0x80
#define FREE -1
#define ALL -3
#define NSAMPLES 4096
#define NCHANNELS 64
#define NSTREAMS 16
#ifndef MAP_32BIT
#define MAP_32BIT 0
#endif

typedef signed char (*stream_cb)(uint32_t stream, uint32_t buf, int len, uint32_t user);

typedef struct { short *pcm; int length, loopstart, loopend, loop, freq; } sample;
typedef struct { int playing, paused, sample, stream, freq, vol, pan; double pos; } channel;
typedef struct { stream_cb cb; uint32_t user; unsigned char *buf; int len, freq, used, filled; } stream;

static sample samples[NSAMPLES];
static channel channels[NCHANNELS];
static stream streams[NSTREAMS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static FILE *out;
static int mixrate = 44100;
static uint32_t written;
static double last;

static double now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

static void put32(long at, uint32_t v)
{
    fseek(out, at, SEEK_SET);
    fwrite(&v, 4, 1, out);
}

static void header(void)
{
    uint16_t fmt[] = { 1, 2, 0, 0, 0, 0, 4, 16 };
    fwrite("RIFF\0\0\0\0WAVEfmt \20\0\0\0", 1, 20, out);
    fwrite(fmt, 2, 8, out);
    fwrite("data\0\0\0\0", 1, 8, out);
    put32(24, mixrate);
    put32(28, mixrate * 4);
}

/* The next mono value of a channel, or 0 when it has ended. */
static int next(channel *c)
{
    int v = 0;
    if (c->stream >= 0)
    {
        stream *s = &streams[c->stream];
        if (s->used >= s->filled)
        {
            memset(s->buf, 0, s->len);
            s->cb(c->stream + 1, (uint32_t)(uintptr_t)s->buf, s->len, s->user);
            s->used = 0;
            s->filled = s->len;
        }
        v = *(short *)(s->buf + (s->used & ~1));
        c->pos += (double)c->freq / mixrate;
        while (c->pos >= 1) { c->pos -= 1; s->used += 2; }
        return v;
    }
    sample *s = &samples[c->sample];
    if (s->pcm == NULL || (int)c->pos >= s->length)
    {
        c->playing = 0;
        return 0;
    }
    v = s->pcm[(int)c->pos];
    c->pos += (double)c->freq / mixrate;
    if (s->loop && s->loopend > s->loopstart)
        while (c->pos > s->loopend + 1)
            c->pos -= s->loopend + 1 - s->loopstart;
    return v;
}

static void mix(int frames)
{
    int any = 0;
    for (int i = 0; i < NCHANNELS; i++)
        any |= channels[i].playing && !channels[i].paused;
    if (!any || out == NULL)
        return;
    short *buf = malloc(frames * 4);
    for (int f = 0; f < frames; f++)
    {
        double l = 0, r = 0;
        for (int i = 0; i < NCHANNELS; i++)
        {
            channel *c = &channels[i];
            if (!c->playing || c->paused)
                continue;
            double v = next(c) * c->vol / 255.0;
            l += v * (c->pan <= 128 ? 1 : (255 - c->pan) / 127.0);
            r += v * (c->pan >= 128 ? 1 : c->pan / 128.0);
        }
        buf[f * 2] = l > 32767 ? 32767 : l < -32768 ? -32768 : (short)l;
        buf[f * 2 + 1] = r > 32767 ? 32767 : r < -32768 ? -32768 : (short)r;
    }
    fseek(out, 0, SEEK_END);
    fwrite(buf, 4, frames, out);
    written += frames * 4;
    put32(4, 36 + written);
    put32(40, written);
    fflush(out);
    free(buf);
}

static void *mixer(void *arg)
{
    for (;;)
    {
        usleep(10000);
        pthread_mutex_lock(&lock);
        double t = now();
        int frames = (int)((t - last) * mixrate);
        if (frames > 0)
        {
            mix(frames);
            last += (double)frames / mixrate;
        }
        pthread_mutex_unlock(&lock);
    }
    return arg;
}

signed char FSOUND_Init(int rate, int maxchannels, unsigned int flags)
{
    pthread_mutex_lock(&lock);
    if (out == NULL)
    {
        const char *path = getenv("RALRATOR_FMOD_WAV");
        mixrate = rate;
        out = fopen(path != NULL ? path : "fmod-output.wav", "w+b");
        if (out != NULL)
        {
            pthread_t t;
            header();
            last = now();
            pthread_create(&t, NULL, mixer, NULL);
            pthread_detach(t);
        }
    }
    pthread_mutex_unlock(&lock);
    return out != NULL;
}

signed char FSOUND_SetOutput(int type) { return 1; }

unsigned int FSOUND_Sample_Load(int index, const unsigned char *data, unsigned int mode, int offset, int length)
{
    pthread_mutex_lock(&lock);
    int i = 0;
    while (i < NSAMPLES && samples[i].pcm != NULL)
        i++;
    if (i == NSAMPLES)
    {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    sample *s = &samples[i];
    s->length = (mode & BITS8) ? length : length / 2;
    s->pcm = calloc(s->length + 1, sizeof(short));
    for (int j = 0; j < s->length; j++)
        s->pcm[j] = (mode & BITS8) ? (short)(((mode & UNSIGNED) ? data[offset + j] - 128 : (signed char)data[offset + j]) << 8)
            : (short)(data[offset + j * 2] | data[offset + j * 2 + 1] << 8);
    s->loopstart = 0;
    s->loopend = s->length - 1;
    s->loop = 0;
    s->freq = 44100;
    pthread_mutex_unlock(&lock);
    return i + 1;
}

/* A handle FSOUND_Sample_Load did not give (0 when it failed) is refused, as FMOD does. */
static int bad(unsigned int sptr)
{
    return sptr == 0 || sptr > NSAMPLES || samples[sptr - 1].pcm == NULL;
}

signed char FSOUND_Sample_SetLoopPoints(unsigned int sptr, int start, int end)
{
    if (bad(sptr))
        return 0;
    samples[sptr - 1].loopstart = start;
    samples[sptr - 1].loopend = end;
    return 1;
}

signed char FSOUND_Sample_SetMode(unsigned int sptr, unsigned int mode)
{
    if (bad(sptr))
        return 0;
    samples[sptr - 1].loop = (mode & LOOP_NORMAL) != 0;
    return 1;
}

int FSOUND_Sample_Free(unsigned int sptr)
{
    if (bad(sptr))
        return 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < NCHANNELS; i++)
        if (channels[i].playing && channels[i].stream < 0 && channels[i].sample == (int)sptr - 1)
            channels[i].playing = 0;
    free(samples[sptr - 1].pcm);
    samples[sptr - 1].pcm = NULL;
    pthread_mutex_unlock(&lock);
    return 1;
}

static int start(int ch, int sample, int stream, int freq)
{
    pthread_mutex_lock(&lock);
    if (ch == FREE)
        for (ch = 0; ch < NCHANNELS && channels[ch].playing; ch++)
            ;
    if (ch >= 0 && ch < NCHANNELS)
    {
        channel c = { 1, 0, sample, stream, freq, 255, 128, 0 };
        channels[ch] = c;
    }
    else
        ch = -1;
    pthread_mutex_unlock(&lock);
    return ch;
}

int FSOUND_PlaySound(int ch, unsigned int sptr)
{
    if (bad(sptr))
        return -1;
    return start(ch, sptr - 1, -1, samples[sptr - 1].freq);
}

/* Sets a channel's field (by offset), on every channel for FSOUND_ALL. */
static signed char set(int ch, size_t field, int v)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < NCHANNELS; i++)
        if (i == ch || ch == ALL)
            *(int *)((char *)&channels[i] + field) = v;
    pthread_mutex_unlock(&lock);
    return ch == ALL || (ch >= 0 && ch < NCHANNELS);
}

signed char FSOUND_SetFrequency(int ch, int freq) { return set(ch, offsetof(channel, freq), freq); }
signed char FSOUND_SetVolume(int ch, int vol) { return set(ch, offsetof(channel, vol), vol); }
signed char FSOUND_SetPan(int ch, int pan) { return set(ch, offsetof(channel, pan), pan < 0 ? 128 : pan); }
signed char FSOUND_SetPaused(int ch, signed char paused) { return set(ch, offsetof(channel, paused), paused); }
signed char FSOUND_StopSound(int ch) { return set(ch, offsetof(channel, playing), 0); }
int FSOUND_FX_Enable(int ch, unsigned int fx) { return 0; }
signed char FSOUND_FX_SetWavesReverb(int fx, float gain, float mix, float time, float ratio) { return 1; }
signed char FSOUND_Reverb_SetProperties(void *props) { return 1; }

uint32_t FSOUND_Stream_Create(stream_cb cb, int len, unsigned int mode, int rate, uint32_t user)
{
    pthread_mutex_lock(&lock);
    int i = 0;
    while (i < NSTREAMS && streams[i].buf != NULL)
        i++;
    if (i < NSTREAMS)
    {
        /* below 4 GiB: the callback takes the buffer's address as 32 bits */
        streams[i].buf = mmap(NULL, len, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
        stream s = { cb, user, streams[i].buf, len, rate, 0, 0 };
        streams[i] = s;
    }
    pthread_mutex_unlock(&lock);
    return i < NSTREAMS ? i + 1 : 0;
}

int FSOUND_Stream_Play(int ch, uint32_t s) { return start(ch, 0, s - 1, streams[s - 1].freq); }
signed char FSOUND_Stream_SetEndCallback(uint32_t s, stream_cb cb, uint32_t user) { return 1; }

signed char FSOUND_Stream_Stop(uint32_t s)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < NCHANNELS; i++)
        if (channels[i].stream == (int)s - 1)
            channels[i].playing = 0;
    pthread_mutex_unlock(&lock);
    return 1;
}

signed char FSOUND_Stream_Close(uint32_t s)
{
    FSOUND_Stream_Stop(s);
    pthread_mutex_lock(&lock);
    munmap(streams[s - 1].buf, streams[s - 1].len);
    streams[s - 1].buf = NULL;
    pthread_mutex_unlock(&lock);
    return 1;
}
