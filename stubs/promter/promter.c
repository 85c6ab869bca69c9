/*
 * Stand-in for the native prompter renderer that XPromterLite's XPromterLiteTool imports as
 * XPromterRender.dll. The real renderer draws the prompter window and its preview; this one draws
 * nothing. Each handle keeps its prompter's state and answers the getters. While playing, the
 * position moves on by the speed over the time elapsed, worked out when it is read: speed 1 is one
 * row a frame at 60 frames a second. It asks for the text strip at the position through the
 * callback when the position or the text height is set, and when a read finds the position moved
 * into another strip; the strips and the cue image it is handed are kept.
 * The build cross-compiles it with mingw-w64 into XPromterLite's output.
 */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <windows.h>

#define EXPORT __declspec(dllexport)
#define MAX_PROMTERS 16
#define FRAMES_PER_SECOND 60.0
#define PREVIEW_SCALE 0.25

enum { STATE_STOP, STATE_PLAY, STATE_PAUSE };

typedef void (__cdecl *RequireTexture)(int ypos, int height, double scale);

typedef struct
{
    unsigned char *data;
    int size;
} Buffer;

typedef struct
{
    HWND parent, preview;
    int x, y, width, height;
    int speed, mirror, loop, state, globalHeight;
    double position;       /* content row at the top, as of `since` */
    ULONGLONG since;       /* tick count of the last settling of the position */
    int strip;             /* first row of the strip last asked for, -1 for none */
    RequireTexture require;
    Buffer texture, previewTexture, cue;
    int textureYpos, cueWidth, cueHeight;
} Promter;

static Promter *promters[MAX_PROMTERS];

/* Handles are slot numbers from 1, so a deleted or unknown handle finds nothing. */
static Promter *find(void *handle)
{
    INT_PTR slot = (INT_PTR)handle;
    return slot >= 1 && slot <= MAX_PROMTERS ? promters[slot - 1] : NULL;
}

static void keep(Buffer *buffer, const unsigned char *data, int size)
{
    if (!data || size < 0)
        size = 0;
    buffer->data = realloc(buffer->data, size ? size : 1);
    memcpy(buffer->data, data ? data : (const unsigned char *)"", size);
    buffer->size = size;
}

/* Moves the position on by the time played since the last settling. */
static void settle(Promter *p)
{
    ULONGLONG now = GetTickCount64();
    if (p->state == STATE_PLAY)
    {
        p->position += p->speed * FRAMES_PER_SECOND * (now - p->since) / 1000.0;
        if (p->globalHeight > 0 && p->position > p->globalHeight)
            p->position = p->loop ? fmod(p->position, p->globalHeight) : p->globalHeight;
    }
    p->since = now;
}

static void require_strip(Promter *p, int always)
{
    if (!p->require || p->height <= 0)
        return;
    int pos = (int)p->position;
    int strip = (pos < 0 ? 0 : pos) / p->height * p->height;
    if (always || strip != p->strip)
    {
        p->strip = strip;
        p->require(strip, p->height, PREVIEW_SCALE);
    }
}

EXPORT void *CreatePromter(HWND parent, HWND preview, int x, int y, int width, int height, RequireTexture require)
{
    for (int i = 0; i < MAX_PROMTERS; i++)
    {
        if (promters[i])
            continue;
        Promter *p = calloc(1, sizeof(Promter));
        p->parent = parent;
        p->preview = preview;
        p->x = x;
        p->y = y;
        p->width = width;
        p->height = height;
        p->strip = -1;
        p->require = require;
        p->since = GetTickCount64();
        promters[i] = p;
        return (void *)(INT_PTR)(i + 1);
    }
    return NULL;
}

EXPORT void DeletePromter(void *handle)
{
    Promter *p = find(handle);
    if (!p)
        return;
    free(p->texture.data);
    free(p->previewTexture.data);
    free(p->cue.data);
    free(p);
    promters[(INT_PTR)handle - 1] = NULL;
}

EXPORT void UpdateTexture(void *handle, const unsigned char *data, int stride, int ypos, int height,
                          const unsigned char *previewData, int previewStride, int previewYpos, int previewHeight)
{
    Promter *p = find(handle);
    if (!p)
        return;
    keep(&p->texture, data, stride * height);
    keep(&p->previewTexture, previewData, previewStride * previewHeight);
    p->textureYpos = ypos;
}

EXPORT void UpdateImageTexture(void *handle, const unsigned char *data, int index, int width, int height)
{
    Promter *p = find(handle);
    if (!p)
        return;
    keep(&p->cue, data, width * height * 4);
    p->cueWidth = width;
    p->cueHeight = height;
}

EXPORT void SetSpeed(void *handle, int speed)
{
    Promter *p = find(handle);
    if (!p)
        return;
    settle(p);
    p->speed = speed;
}

EXPORT int GetSpeed(void *handle)
{
    Promter *p = find(handle);
    return p ? p->speed : 0;
}

EXPORT void SetCurPos(void *handle, int pos)
{
    Promter *p = find(handle);
    if (!p)
        return;
    settle(p);
    p->position = pos;
    require_strip(p, 0);
}

EXPORT int GetCurPos(void *handle)
{
    Promter *p = find(handle);
    if (!p)
        return 0;
    settle(p);
    require_strip(p, 0);
    return (int)p->position;
}

EXPORT void SetMirror(void *handle, int mirror)
{
    Promter *p = find(handle);
    if (p)
        p->mirror = mirror;
}

EXPORT int GetMirror(void *handle)
{
    Promter *p = find(handle);
    return p ? p->mirror : 0;
}

/* New text: the strip at the position is asked for again. */
EXPORT void SetGlobalHeight(void *handle, int height)
{
    Promter *p = find(handle);
    if (!p)
        return;
    settle(p);
    p->globalHeight = height;
    require_strip(p, 1);
}

EXPORT int GetGlobalHeight(void *handle)
{
    Promter *p = find(handle);
    return p ? p->globalHeight : 0;
}

EXPORT void SetPlayState(void *handle, int state)
{
    Promter *p = find(handle);
    if (!p)
        return;
    settle(p);
    p->state = state;
}

EXPORT int GetPlayState(void *handle)
{
    Promter *p = find(handle);
    return p ? p->state : STATE_STOP;
}

EXPORT void SetLoopMode(void *handle, int loop)
{
    Promter *p = find(handle);
    if (p)
        p->loop = loop;
}

EXPORT void SetPromterPos(void *handle, int x, int y)
{
    Promter *p = find(handle);
    if (!p)
        return;
    p->x = x;
    p->y = y;
}
