/*
 * Stand-in for the camera's native driver and the camera behind it, which this machine lacks.
 * Built by gcc into libQCamDriver.so beside the program that uses the managed library. It is
 * plain and deterministic and computes every answer from its input. Its error codes and key
 * numbers match the managed QCamM_ enums.
 */
#include <stdint.h>
#include <string.h>

enum
{
    qerrSuccess = 0, qerrNotSupported, qerrInvalidValue, qerrBadSettings, qerrDriverNotLoaded,
    qerrInvalidHandle, qerrInvalidCameraId, qerrBufferTooSmall, qerrQueueFull, qerrCancelled,
    qerrNotStreaming, qerrUnplugged
};

static int loaded;

#define CHECK_LOADED() do { if (!loaded) return qerrDriverNotLoaded; } while (0)

/* ---- Driver ---- */

int QCam_LoadDriver(void)
{
    loaded = 1;
    return qerrSuccess;
}

void QCam_ReleaseDriver(void)
{
    loaded = 0;
}

int QCam_CloseCamera(void *handle)
{
    CHECK_LOADED();
    (void)handle;
    return qerrInvalidHandle;
}

/* ---- Image formats: code, colour channels per pixel, bytes per channel, Bayer mosaic ---- */

typedef struct { uint32_t code, channels, bytes, bayer; } Format;

static const Format formats[] =
{
    { 1, 1, 1, 0 },    /* mono, 8 bit */
    { 2, 1, 2, 0 },    /* mono, 16 bit */
    { 3, 1, 1, 1 },    /* Bayer RGGB, 8 bit */
    { 4, 1, 2, 1 },    /* Bayer RGGB, 16 bit */
    { 5, 3, 1, 0 },    /* three-colour RGB, 8 bit */
    { 6, 3, 2, 0 },    /* three-colour RGB, 16 bit */
};

static const Format *find_format(uint32_t code)
{
    for (size_t i = 0; i < sizeof formats / sizeof formats[0]; i++)
        if (formats[i].code == code)
            return &formats[i];
    return NULL;
}

_Bool QCam_is16bit(uint32_t format)      { const Format *f = find_format(format); return f && f->bytes == 2; }
_Bool QCam_is3Color(uint32_t format)     { const Format *f = find_format(format); return f && f->channels == 3; }
_Bool QCam_isBayer(uint32_t format)      { const Format *f = find_format(format); return f && f->bayer; }
_Bool QCam_isColor(uint32_t format)      { const Format *f = find_format(format); return f && (f->bayer || f->channels == 3); }
_Bool QCam_isMonochrome(uint32_t format) { const Format *f = find_format(format); return f && !f->bayer && f->channels == 1; }

uint32_t QCam_CalcImageSize(uint32_t format, uint32_t width, uint32_t height)
{
    const Format *f = find_format(format);
    return f ? width * height * f->channels * f->bytes : 0;
}
