/* Stand-in for the phone's imaging COM component (Imaging Factory): CoCreateInstance hands out an
 * IImagingFactory whose images decode PNG bytes and draw them, with alpha, through libgdiplus. */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/mman.h>

typedef int32_t HRESULT;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct {
    GUID RawDataFormat;
    int32_t PixelFormat;
    uint32_t Width, Height, TileWidth, TileHeight;
    double Xdpi, Ydpi;
    uint32_t Flags;
} ImageInfo;

#define S_OK 0
#define S_FALSE 1
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_FAIL ((HRESULT)0x80004005)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define CLASS_E_NOAGGREGATION ((HRESULT)0x80040110)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
/* BufferDisposalFlag: CoTaskMemFree memory is malloc'ed memory under Mono. */
#define BufferDisposalFlagCoTaskMemFree 2

/* The libgdiplus functions used here (status 0 is Ok). */
typedef void GpImage;
typedef void GpGraphics;
int GdipLoadImageFromFile(const uint16_t *filename, GpImage **image);
int GdipDisposeImage(GpImage *image);
int GdipGetImageWidth(GpImage *image, uint32_t *width);
int GdipGetImageHeight(GpImage *image, uint32_t *height);
int GdipGetImagePixelFormat(GpImage *image, int32_t *format);
int GdipGetImageRawFormat(GpImage *image, GUID *format);
int GdipGetImageHorizontalResolution(GpImage *image, float *res);
int GdipGetImageVerticalResolution(GpImage *image, float *res);
int GdipDrawImageRectI(GpGraphics *graphics, GpImage *image, int x, int y, int width, int height);
int GdipGetDC(GpGraphics *graphics, void **hdc);
int GdipReleaseDC(GpGraphics *graphics, void *hdc);

static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID CLSID_ImagingFactory = { 0x327ABDA8, 0x072B, 0x11D3, { 0x9D, 0x7B, 0, 0, 0xF8, 0x1E, 0xF3, 0x2E } };
static const GUID IID_IImagingFactory = { 0x327ABDA7, 0x072B, 0x11D3, { 0x9D, 0x7B, 0, 0, 0xF8, 0x1E, 0xF3, 0x2E } };
static const GUID IID_IImage = { 0x327ABDA9, 0x072B, 0x11D3, { 0x9D, 0x7B, 0, 0, 0xF8, 0x1E, 0xF3, 0x2E } };

static int same_guid(const GUID *a, const GUID *b) { return a && memcmp(a, b, sizeof(GUID)) == 0; }

/* Both objects start with their vtable pointer and a reference count. */
typedef struct Object { const void *vtbl; int refs; } Object;

typedef struct Image {
    const void *vtbl;
    int refs;
    GpImage *decoded;   /* set once decoded, at creation or, before GDI+ is up, on first use */
    uint32_t size;
    unsigned char data[];   /* copy of the caller's bytes, which it may drop */
} Image;

static HRESULT query(Object *self, const GUID *iid, const GUID *own, void **out)
{
    if (!out) return E_POINTER;
    if (same_guid(iid, &IID_IUnknown) || same_guid(iid, own)) {
        __atomic_add_fetch(&self->refs, 1, __ATOMIC_SEQ_CST);
        *out = self;
        return S_OK;
    }
    *out = NULL;
    return E_NOINTERFACE;
}

static uint32_t add_ref(Object *self) { return __atomic_add_fetch(&self->refs, 1, __ATOMIC_SEQ_CST); }
static HRESULT not_implemented(void) { return E_NOTIMPL; }

/* ---- IImage ---- */

#define GdiplusNotInitialized 18

/* libgdiplus decodes only from a file here, so the bytes go through a memfd. */
static int decode(Image *img)
{
    GpImage *gp = NULL, *none = NULL;
    int status = 1, fd = memfd_create("ole32-image", MFD_CLOEXEC);
    if (fd < 0) return status;
    if (write(fd, img->data, img->size) == (ssize_t)img->size) {
        char path[32];
        uint16_t wpath[32];
        int i;
        snprintf(path, sizeof path, "/proc/self/fd/%d", fd);
        for (i = 0; path[i]; i++) wpath[i] = (unsigned char)path[i];
        wpath[i] = 0;
        status = GdipLoadImageFromFile(wpath, &gp);
    }
    close(fd);
    if (status == 0 && !__atomic_compare_exchange_n(&img->decoded, &none, gp, 0, __ATOMIC_SEQ_CST, __ATOMIC_SEQ_CST))
        GdipDisposeImage(gp);   /* another thread decoded it first */
    return status;
}

static GpImage *decoded(Image *img)
{
    if (!__atomic_load_n(&img->decoded, __ATOMIC_SEQ_CST)) decode(img);
    return __atomic_load_n(&img->decoded, __ATOMIC_SEQ_CST);
}

static HRESULT image_query(Image *self, const GUID *iid, void **out) { return query((Object *)self, iid, &IID_IImage, out); }

static uint32_t image_release(Image *self)
{
    int left = __atomic_sub_fetch(&self->refs, 1, __ATOMIC_SEQ_CST);
    if (left == 0) {
        if (self->decoded) GdipDisposeImage(self->decoded);
        free(self);
    }
    return left;
}

static HRESULT image_get_info(Image *self, ImageInfo *info)
{
    GpImage *gp = decoded(self);
    float dpi;
    if (!info) return E_POINTER;
    memset(info, 0, sizeof *info);
    if (!gp) return E_FAIL;
    GdipGetImageRawFormat(gp, &info->RawDataFormat);
    GdipGetImagePixelFormat(gp, &info->PixelFormat);
    GdipGetImageWidth(gp, &info->Width);
    GdipGetImageHeight(gp, &info->Height);
    info->TileWidth = info->Width;
    info->TileHeight = info->Height;
    if (GdipGetImageHorizontalResolution(gp, &dpi) == 0) info->Xdpi = dpi;
    if (GdipGetImageVerticalResolution(gp, &dpi) == 0) info->Ydpi = dpi;
    return S_OK;
}

/* The HDC is libgdiplus's GpGraphics, held busy by the caller's GetHdc: release it, draw, and take
 * it again so the caller's ReleaseHdc still matches. The source rectangle is ignored. Failing to
 * draw gives S_FALSE, which Mono does not turn into an exception while the HDC is out. */
static HRESULT image_draw(Image *self, void *hdc, const RECT *dst, const RECT *src)
{
    GpImage *gp = decoded(self);
    void *again = NULL;
    int released, status;
    (void)src;
    if (!hdc || !dst) return E_POINTER;
    if (!gp) return S_FALSE;
    released = GdipReleaseDC(hdc, hdc) == 0;
    status = GdipDrawImageRectI(hdc, gp, dst->left, dst->top, dst->right - dst->left, dst->bottom - dst->top);
    if (released) GdipGetDC(hdc, &again);
    return status == 0 ? S_OK : S_FALSE;
}

static const struct {
    void *QueryInterface, *AddRef, *Release;
    void *GetPhysicalDimension, *GetImageInfo, *SetImageFlags, *Draw, *PushIntoSink, *GetThumbnail;
} image_vtbl = {
    image_query, add_ref, image_release,
    not_implemented, image_get_info, not_implemented, image_draw, not_implemented, not_implemented
};

/* ---- IImagingFactory ---- */

static HRESULT factory_query(Object *self, const GUID *iid, void **out) { return query(self, iid, &IID_IImagingFactory, out); }

static uint32_t factory_release(Object *self)
{
    int left = __atomic_sub_fetch(&self->refs, 1, __ATOMIC_SEQ_CST);
    if (left == 0) free(self);
    return left;
}

static HRESULT factory_from_buffer(Object *self, const void *buffer, uint32_t size, int disposal, Image **out)
{
    Image *img;
    int status;
    (void)self;   /* the buffer is copied, so one handed over with BufferDisposalFlagCoTaskMemFree is freed at once */
    if (!out) return E_POINTER;
    *out = NULL;
    if (!buffer || !size) return E_INVALIDARG;
    if (!(img = malloc(sizeof *img + size))) return E_OUTOFMEMORY;
    img->vtbl = &image_vtbl;
    img->refs = 1;
    img->decoded = NULL;
    img->size = size;
    memcpy(img->data, buffer, size);
    status = decode(img);
    if (status != 0 && status != GdiplusNotInitialized) { free(img); return E_FAIL; }
    *out = img;
    if (disposal == BufferDisposalFlagCoTaskMemFree) free((void *)buffer);
    return S_OK;
}

static const struct {
    void *QueryInterface, *AddRef, *Release;
    void *CreateImageFromStream, *CreateImageFromFile, *CreateImageFromBuffer;
} factory_vtbl = {
    factory_query, add_ref, factory_release,
    not_implemented, not_implemented, factory_from_buffer
};

/* ---- ole32 exports ---- */

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out)
{
    Object *factory;
    HRESULT hr;
    (void)context;
    if (!out) return E_POINTER;
    *out = NULL;
    if (!same_guid(clsid, &CLSID_ImagingFactory)) return REGDB_E_CLASSNOTREG;
    if (outer) return CLASS_E_NOAGGREGATION;
    if (!(factory = malloc(sizeof *factory))) return E_OUTOFMEMORY;
    factory->vtbl = &factory_vtbl;
    factory->refs = 1;
    hr = factory_query(factory, iid, out);
    factory_release(factory);
    return hr;
}
