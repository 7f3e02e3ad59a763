/*
 * Stand-in for the camera's native driver and the camera behind it, which this machine lacks.
 * Built by gcc into libQCamDriver.so beside the program that uses the managed library. It is
 * plain and deterministic and computes every answer from its input. Its error codes and key
 * numbers match the managed QCamM_ enums.
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

enum
{
    qerrSuccess = 0, qerrNotSupported, qerrInvalidValue, qerrBadSettings, qerrDriverNotLoaded,
    qerrInvalidHandle, qerrInvalidCameraId, qerrBufferTooSmall, qerrQueueFull, qerrCancelled,
    qerrNotStreaming, qerrUnplugged
};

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

/* ---- The simulated camera: a small colour (Bayer RGGB) sensor ---- */

#define CAMERA_ID   1
#define CAMERA_TYPE 22            /* QCamM_qcCameraType.qcCameraGo3 */
#define SERIAL      20261218
#define UNIQUE_ID   0x5157AB01
#define SENSOR_W    64
#define SENSOR_H    48

/* Settings keys: managed QCamM_Param, QCamM_ParamS32 and QCamM_Param64 values. */
enum { KIND_PARAM, KIND_S32, KIND_64 };
enum
{
    K_EXPOSURE, K_BINNING, K_TRIGGER, K_FORMAT, K_ROI_X, K_ROI_Y, K_ROI_W, K_ROI_H,
    K_GAIN_RED, K_GAIN_BLUE, K_OFFSET, K_TRIGGER_DELAY, NKEYS
};

static const uint32_t binnings[] = { 1, 2, 4 };
static const uint32_t triggers[] = { 0, 5 };             /* free run, software */
static const uint32_t camera_formats[] = { 1, 2, 3, 4 }; /* mono and Bayer, 8 and 16 bit */

/* A key has a range (min to max) or, where allowed is set, a sparse list of values. */
typedef struct { int kind; uint32_t key; int64_t min, max, def; const uint32_t *allowed; size_t nallowed; } Key;

static const Key keys[NKEYS] =
{
    { KIND_PARAM, 2, 10, 1000000, 10000 },             /* qprmExposure (us) */
    { KIND_PARAM, 3, 0, 0, 1, binnings, 3 },           /* qprmBinning */
    { KIND_PARAM, 7, 0, 0, 0, triggers, 2 },           /* qprmTriggerType */
    { KIND_PARAM, 12, 0, 0, 3, camera_formats, 4 },    /* qprmImageFormat */
    { KIND_PARAM, 13, 0, SENSOR_W - 1, 0 },            /* qprmRoiX */
    { KIND_PARAM, 14, 0, SENSOR_H - 1, 0 },            /* qprmRoiY */
    { KIND_PARAM, 15, 1, SENSOR_W, SENSOR_W },         /* qprmRoiWidth */
    { KIND_PARAM, 16, 1, SENSOR_H, SENSOR_H },         /* qprmRoiHeight */
    { KIND_PARAM, 28, 100, 10000, 1000 },              /* qprmPostProcessGainRed (1/1000) */
    { KIND_PARAM, 30, 100, 10000, 1000 },              /* qprmPostProcessGainBlue (1/1000) */
    { KIND_S32, 0, -500, 500, 0 },                     /* qprmS32AbsoluteOffset */
    { KIND_64, 0, 0, 10000000000LL, 0 },               /* qprm64TriggerDelay (ns) */
};

/* The native settings struct: a size and 64 private values, here the state and the key values. */
typedef struct { uint32_t size; uint32_t state; int64_t value[NKEYS]; } Settings;
#define SETTINGS_SIZE (4 * 65)
_Static_assert(sizeof(Settings) <= SETTINGS_SIZE, "settings fit the native struct");
enum { CREATED = 0x51430001, READY = 0x51430002 };
#define CREATED_OR_READY(s) ((s) && ((s)->state == CREATED || (s)->state == READY))

/* The driver's frame (a caller's buffer and what the camera puts in it) and callback. */
typedef struct
{
    void *pBuffer;
    uint32_t bufferSize, format, width, height, size;
    uint16_t bits, frameNumber;
    uint32_t bayerPattern, errorCode, timeStamp, _reserved[8];
} Frame;
typedef void (*AsyncCallback)(void *userPtr, uint32_t userData, int err, uint32_t flags);
typedef struct { Frame *frame; AsyncCallback callback; void *userPtr; uint32_t userData; } Queued;

#define QUEUE_LEN 16

/* Everything the driver knows of the camera; loading the driver starts it afresh. */
static struct
{
    int plugged, open, streaming;
    int64_t applied[NKEYS];
    uint32_t clock;              /* us of exposure since the driver was loaded */
    uint16_t frame_number;
    Queued waiting[QUEUE_LEN];
    int nwaiting;
    AsyncCallback unplugged;
    void *unplugged_user;
} cam;

static int loaded;

#define CHECK_LOADED() do { if (!loaded) return qerrDriverNotLoaded; } while (0)
#define CHECK_CAMERA(h) do { CHECK_LOADED(); if ((h) != (void *)&cam || !cam.open) return qerrInvalidHandle; } while (0)
#define CHECK_READY(s) do { CHECK_LOADED(); if (!(s) || (s)->state != READY) return qerrBadSettings; } while (0)

static void defaults(int64_t *v)
{
    for (int k = 0; k < NKEYS; k++)
        v[k] = keys[k].def;
}

static int find_key(int kind, uint32_t key)
{
    for (int k = 0; k < NKEYS; k++)
        if (keys[k].kind == kind && keys[k].key == key)
            return k;
    return -1;
}

static int allowed(int k, int64_t value)
{
    if (!keys[k].allowed)
        return value >= keys[k].min && value <= keys[k].max;
    for (size_t i = 0; i < keys[k].nallowed; i++)
        if (keys[k].allowed[i] == value)
            return 1;
    return 0;
}

static int64_t clamp(int k, int64_t value)
{
    return value < keys[k].min ? keys[k].min : value > keys[k].max ? keys[k].max : value;
}

/* Every value against its key, then the region of interest against the sensor. */
static int validate(const int64_t *v)
{
    for (int k = 0; k < NKEYS; k++)
        if (!allowed(k, v[k]))
            return qerrInvalidValue;
    if (v[K_ROI_X] + v[K_ROI_W] > SENSOR_W || v[K_ROI_Y] + v[K_ROI_H] > SENSOR_H
        || v[K_ROI_W] < v[K_BINNING] || v[K_ROI_H] < v[K_BINNING])
        return qerrInvalidValue;
    return qerrSuccess;
}

/* ---- Driver ---- */

int QCam_LoadDriver(void)
{
    loaded = 1;
    memset(&cam, 0, sizeof cam);
    cam.plugged = 1;
    defaults(cam.applied);
    return qerrSuccess;
}

void QCam_ReleaseDriver(void)
{
    loaded = 0;
}

/* ---- Cameras ---- */

typedef struct { uint32_t cameraId, cameraType, uniqueId, isOpen; } CamListItem;

int QCam_ListCameras(CamListItem *list, uint32_t *count)
{
    CHECK_LOADED();
    if (cam.plugged && *count > 0)
    {
        list[0].cameraId = CAMERA_ID;
        list[0].cameraType = CAMERA_TYPE;
        list[0].uniqueId = UNIQUE_ID;
        list[0].isOpen = cam.open;
    }
    *count = cam.plugged ? 1 : 0;
    return qerrSuccess;
}

int QCam_OpenCamera(uint32_t cameraId, void **handle)
{
    CHECK_LOADED();
    if (cameraId != CAMERA_ID || !cam.plugged)
        return qerrInvalidCameraId;
    cam.open = 1;
    *handle = &cam;
    return qerrSuccess;
}

int QCam_CloseCamera(void *handle)
{
    CHECK_CAMERA(handle);
    cam.open = 0;
    cam.streaming = 0;
    return qerrSuccess;
}

int QCam_GetInfo(void *handle, uint32_t key, uint32_t *value)
{
    CHECK_CAMERA(handle);
    switch (key)
    {
    case 0:  *value = CAMERA_TYPE; break;    /* qinfCameraType */
    case 1:  *value = SERIAL; break;         /* qinfSerialNumber */
    case 8:  *value = SENSOR_W; break;       /* qinfImageWidth */
    case 9:  *value = SENSOR_H; break;       /* qinfImageHeight */
    case 11: *value = 1; break;              /* qinfCcdType: qcCcdColorBayer */
    case 15: *value = UNIQUE_ID; break;      /* qinfUniqueId */
    default: return qerrNotSupported;
    }
    return qerrSuccess;
}

/* ---- Settings structs ---- */

int QCam_CreateCameraSettingsStruct(Settings *s)
{
    CHECK_LOADED();
    if (!s)
        return qerrBadSettings;
    memset(s, 0, sizeof *s);
    s->size = SETTINGS_SIZE;
    s->state = CREATED;
    return qerrSuccess;
}

int QCam_ReleaseCameraSettingsStruct(Settings *s)
{
    CHECK_LOADED();
    if (!CREATED_OR_READY(s))
        return qerrBadSettings;
    s->state = 0;
    return qerrSuccess;
}

/* Fills a created struct from the camera's defaults or from what it last applied. */
static int fill(void *handle, Settings *s, const int64_t *from)
{
    CHECK_CAMERA(handle);
    if (!CREATED_OR_READY(s))
        return qerrBadSettings;
    if (from)
        memcpy(s->value, from, sizeof s->value);
    else
        defaults(s->value);
    s->state = READY;
    return qerrSuccess;
}

int QCam_InitializeCameraSettings(void *handle, Settings *s) { return fill(handle, s, NULL); }
int QCam_ReadDefaultSettings(void *handle, Settings *s)      { return fill(handle, s, NULL); }
int QCam_ReadSettingsFromCam(void *handle, Settings *s)      { return fill(handle, s, cam.applied); }

int QCam_PreflightSettings(void *handle, Settings *s)
{
    CHECK_CAMERA(handle);
    CHECK_READY(s);
    return validate(s->value);
}

int QCam_SendSettingsToCam(void *handle, Settings *s)
{
    int err = QCam_PreflightSettings(handle, s);
    if (err == qerrSuccess)
        memcpy(cam.applied, s->value, sizeof cam.applied);
    return err;
}

/* Each value to the nearest one its key allows, then the region of interest onto the sensor. */
int QCam_TranslateSettings(void *handle, Settings *s)
{
    CHECK_CAMERA(handle);
    CHECK_READY(s);
    int64_t *v = s->value;
    for (int k = 0; k < NKEYS; k++)
    {
        if (!keys[k].allowed)
            v[k] = clamp(k, v[k]);
        else if (!allowed(k, v[k]))
        {
            int64_t best = keys[k].allowed[0];
            for (size_t i = 1; i < keys[k].nallowed; i++)
                if (llabs(keys[k].allowed[i] - v[k]) < llabs(best - v[k]))
                    best = keys[k].allowed[i];
            v[k] = best;
        }
    }
    if (v[K_ROI_W] < v[K_BINNING]) v[K_ROI_W] = v[K_BINNING];
    if (v[K_ROI_H] < v[K_BINNING]) v[K_ROI_H] = v[K_BINNING];
    if (v[K_ROI_X] + v[K_ROI_W] > SENSOR_W) v[K_ROI_X] = SENSOR_W - v[K_ROI_W];
    if (v[K_ROI_Y] + v[K_ROI_H] > SENSOR_H) v[K_ROI_Y] = SENSOR_H - v[K_ROI_H];
    return qerrSuccess;
}

/* ---- Settings values, for each kind of key ---- */

static int get_value(Settings *s, int kind, uint32_t key, int64_t *value)
{
    CHECK_READY(s);
    int k = find_key(kind, key);
    if (k < 0)
        return qerrNotSupported;
    *value = s->value[k];
    return qerrSuccess;
}

static int set_value(Settings *s, int kind, uint32_t key, int64_t value)
{
    CHECK_READY(s);
    int k = find_key(kind, key);
    if (k < 0)
        return qerrNotSupported;
    s->value[k] = value;
    return qerrSuccess;
}

static int is_table(Settings *s, int kind, uint32_t key, int sparse)
{
    CHECK_READY(s);
    int k = find_key(kind, key);
    return k >= 0 && !keys[k].allowed == !sparse ? qerrSuccess : qerrNotSupported;
}

static int is_supported(void *handle, int kind, uint32_t key)
{
    CHECK_CAMERA(handle);
    return find_key(kind, key) >= 0 ? qerrSuccess : qerrNotSupported;
}

#define KEY_CALLS(SUFFIX, KIND, TYPE)                                                             \
    int QCam_GetParam##SUFFIX(Settings *s, uint32_t key, TYPE *value)                             \
    {                                                                                             \
        int64_t v = 0;                                                                            \
        int err = get_value(s, KIND, key, &v);                                                    \
        if (err == qerrSuccess)                                                                   \
            *value = (TYPE)v;                                                                     \
        return err;                                                                               \
    }                                                                                             \
    int QCam_SetParam##SUFFIX(Settings *s, uint32_t key, TYPE value) { return set_value(s, KIND, key, (int64_t)value); } \
    int QCam_IsSparseTable##SUFFIX(Settings *s, uint32_t key) { return is_table(s, KIND, key, 1); }  \
    int QCam_IsRangeTable##SUFFIX(Settings *s, uint32_t key) { return is_table(s, KIND, key, 0); }   \
    int QCam_IsParam##SUFFIX##Supported(void *handle, uint32_t key) { return is_supported(handle, KIND, key); }

KEY_CALLS(, KIND_PARAM, uint32_t)
KEY_CALLS(S32, KIND_S32, int32_t)
KEY_CALLS(64, KIND_64, uint64_t)

/* ---- The simulated scene, auto-expose and white balance ---- */

/* Light of colour c (0 red, 1 green, 2 blue) that pixel (i, j) of the image that settings v give
   collects per us, in 8-bit counts: a fine pattern, red growing to the right, blue downward. A
   binned pixel collects the light of bin x bin sensor pixels. */
static double light(const int64_t *v, uint32_t i, uint32_t j, int c)
{
    int64_t bin = v[K_BINNING], x = v[K_ROI_X] + i * bin, y = v[K_ROI_Y] + j * bin;
    double base = (8 + (double)((x * 7 + y * 3) % 16) / 4) * bin * bin / 1000;
    return c == 0 ? base * (0.75 + 0.5 * x / SENSOR_W) : c == 2 ? base * (0.75 + 0.5 * y / SENSOR_H) : base;
}

/* What the pixel records per us: under a Bayer format one colour (RGGB) with its gain, else green. */
static double rate(const int64_t *v, uint32_t i, uint32_t j)
{
    if (!QCam_isBayer(v[K_FORMAT]))
        return light(v, i, j, 1);
    int c = i % 2 + j % 2;
    return light(v, i, j, c) * (c == 0 ? v[K_GAIN_RED] : c == 2 ? v[K_GAIN_BLUE] : 1000) / 1000;
}

#define IMAGE_W(v) ((v)[K_ROI_W] / (v)[K_BINNING])
#define IMAGE_H(v) ((v)[K_ROI_H] / (v)[K_BINNING])

/* Sums over a region of valid settings what its pixels record per us, and the light of each colour. */
static int sum_region(const int64_t *v, uint32_t x, uint32_t y, uint32_t w, uint32_t h, double *recorded, double colours[3])
{
    if (validate(v) != qerrSuccess || w == 0 || h == 0
        || (int64_t)x + w > IMAGE_W(v) || (int64_t)y + h > IMAGE_H(v))
        return qerrInvalidValue;
    *recorded = colours[0] = colours[1] = colours[2] = 0;
    for (uint32_t j = y; j < y + h; j++)
        for (uint32_t i = x; i < x + w; i++)
        {
            *recorded += rate(v, i, j);
            for (int c = 0; c < 3; c++)
                colours[c] += light(v, i, j, c);
        }
    return qerrSuccess;
}

/* The exposure that brings the region's mean to mid-scale. */
int QCam_AutoExpose(Settings *s, uint32_t x, uint32_t y, uint32_t w, uint32_t h)
{
    double recorded, colours[3];
    CHECK_READY(s);
    int err = sum_region(s->value, x, y, w, h, &recorded, colours);
    if (err == qerrSuccess)
        s->value[K_EXPOSURE] = clamp(K_EXPOSURE, llround(128.0 * w * h / recorded));
    return err;
}

/* The red and blue gains that bring the region's red and blue to its green. */
int QCam_WhiteBalance(Settings *s, uint32_t x, uint32_t y, uint32_t w, uint32_t h)
{
    double recorded, colours[3];
    CHECK_READY(s);
    int err = sum_region(s->value, x, y, w, h, &recorded, colours);
    if (err == qerrSuccess)
    {
        s->value[K_GAIN_RED] = clamp(K_GAIN_RED, llround(1000 * colours[1] / colours[0]));
        s->value[K_GAIN_BLUE] = clamp(K_GAIN_BLUE, llround(1000 * colours[1] / colours[2]));
    }
    return err;
}

/* ---- Acquisition ---- */

int QCam_SetStreaming(void *handle, uint32_t enable)
{
    CHECK_CAMERA(handle);
    cam.streaming = enable != 0;
    return qerrSuccess;
}

/* Exposes the caller's buffer to the scene at the applied settings and fills in the frame. */
static void expose(Frame *f)
{
    const int64_t *v = cam.applied;
    const Format *fmt = find_format(v[K_FORMAT]);
    double scale = v[K_EXPOSURE] * (fmt->bytes == 2 ? 256 : 1), max = fmt->bytes == 2 ? 65535 : 255;

    f->format = v[K_FORMAT];
    f->width = IMAGE_W(v);
    f->height = IMAGE_H(v);
    f->size = QCam_CalcImageSize(f->format, f->width, f->height);
    f->bits = 8 * fmt->bytes;
    f->frameNumber = cam.frame_number++;
    f->bayerPattern = 0;    /* RGGB */
    cam.clock += v[K_EXPOSURE];
    f->timeStamp = cam.clock;
    for (uint32_t j = 0; j < f->height; j++)
        for (uint32_t i = 0; i < f->width; i++)
        {
            double value = fmin(max, round(rate(v, i, j) * scale));
            if (fmt->bytes == 2)
                ((uint16_t *)f->pBuffer)[j * f->width + i] = (uint16_t)value;
            else
                ((uint8_t *)f->pBuffer)[j * f->width + i] = (uint8_t)value;
        }
}

/* Completes the oldest waiting frame: exposed on success, and called back with flags 1. */
static void complete_first(int err)
{
    Queued q = cam.waiting[0];
    memmove(cam.waiting, cam.waiting + 1, --cam.nwaiting * sizeof cam.waiting[0]);
    if (err == qerrSuccess)
        expose(q.frame);
    q.frame->errorCode = err;
    q.callback(q.userPtr, q.userData, err, 1);
}

/* A frame completes at once in free run, and waits for QCam_Trigger under the software trigger. */
int QCam_QueueFrame(void *handle, Frame *f, AsyncCallback callback, void *userPtr, uint32_t userData)
{
    CHECK_CAMERA(handle);
    if (!cam.streaming)
        return qerrNotStreaming;
    if (f->bufferSize < QCam_CalcImageSize(cam.applied[K_FORMAT], IMAGE_W(cam.applied), IMAGE_H(cam.applied)))
        return qerrBufferTooSmall;
    if (cam.nwaiting == QUEUE_LEN)
        return qerrQueueFull;
    cam.waiting[cam.nwaiting++] = (Queued){ f, callback, userPtr, userData };
    if (cam.applied[K_TRIGGER] != 5)
        complete_first(qerrSuccess);
    return qerrSuccess;
}

int QCam_Trigger(void *handle)
{
    CHECK_CAMERA(handle);
    if (cam.nwaiting > 0)
        complete_first(qerrSuccess);
    return qerrSuccess;
}

int QCam_Abort(void *handle)
{
    CHECK_CAMERA(handle);
    while (cam.nwaiting > 0)
        complete_first(qerrCancelled);
    return qerrSuccess;
}

/* Applied like QCam_SendSettingsToCam, then called back with flags 1 and the result. */
int QCam_QueueSettings(void *handle, Settings *s, AsyncCallback callback, void *userPtr, uint32_t userData)
{
    CHECK_CAMERA(handle);
    callback(userPtr, userData, QCam_SendSettingsToCam(handle, s), 1);
    return qerrSuccess;
}

/* ---- Unplugging ---- */

int QCam_RegisterUnpluggedCallback(AsyncCallback callback, void *userPtr)
{
    CHECK_LOADED();
    cam.unplugged = callback;
    cam.unplugged_user = userPtr;
    return qerrSuccess;
}

/* The stand-in's own entry, for tests: pulls the simulated camera's cable. The camera is gone
   until the driver is loaded again. */
void QCamSim_PullCable(void)
{
    cam.plugged = cam.open = cam.streaming = 0;
    if (cam.unplugged)
        cam.unplugged(cam.unplugged_user, CAMERA_ID, qerrUnplugged, 0);
}
