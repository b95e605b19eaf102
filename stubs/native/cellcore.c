/* Stand-in for the phone's cellcore.dll: lineGetGeneralInfo with a fixed stand-in phone identity. */
#include <stdint.h>
#include <stddef.h>
#include <string.h>

#define LINEERR_INVALPOINTER       0x80000035u
#define LINEERR_STRUCTURETOOSMALL  0x8000004Du

/* Fixed header of LINEGENERALINFO: 13 DWORDs. */
#define HEADER_SIZE 52u
#define STRING_COUNT 5

/* Manufacturer, model, revision, serial number (IMEI-like, 15 digits) and subscriber id (15 digits).
   ASCII only: each char becomes one UTF-16LE unit. */
static const char *const identity[STRING_COUNT] = {
    "Stand-in",
    "Stand-in Phone",
    "1.0",
    "359999000000018",
    "001010000000001",
};

static void put_u32(unsigned char *p, uint32_t v)
{
    p[0] = (unsigned char)(v & 0xFF);
    p[1] = (unsigned char)((v >> 8) & 0xFF);
    p[2] = (unsigned char)((v >> 16) & 0xFF);
    p[3] = (unsigned char)((v >> 24) & 0xFF);
}

static uint32_t get_u32(const unsigned char *p)
{
    return (uint32_t)p[0] | ((uint32_t)p[1] << 8) | ((uint32_t)p[2] << 16) | ((uint32_t)p[3] << 24);
}

/* Size in bytes of s as UTF-16 with its NUL terminator. */
static uint32_t utf16_size(const char *s)
{
    return (uint32_t)(strlen(s) + 1) * 2u;
}

/* lpLineGeneralInfo is a LINEGENERALINFO the caller sized through dwTotalSize (little-endian DWORDs). */
int32_t lineGetGeneralInfo(void *hLine, void *lpLineGeneralInfo)
{
    unsigned char *buf = lpLineGeneralInfo;
    uint32_t total, needed, offset;
    int i;

    (void)hLine;
    if (buf == NULL)
        return (int32_t)LINEERR_INVALPOINTER;
    total = get_u32(buf);
    if (total < HEADER_SIZE)
        return (int32_t)LINEERR_STRUCTURETOOSMALL;

    needed = HEADER_SIZE;
    for (i = 0; i < STRING_COUNT; i++)
        needed += utf16_size(identity[i]);
    put_u32(buf + 4, needed);

    if (total < needed) {
        put_u32(buf + 8, HEADER_SIZE);
        for (i = 0; i < STRING_COUNT; i++) {
            put_u32(buf + 12 + 8 * i, 0);
            put_u32(buf + 16 + 8 * i, 0);
        }
        return 0;
    }

    offset = HEADER_SIZE;
    for (i = 0; i < STRING_COUNT; i++) {
        const char *s = identity[i];
        uint32_t size = utf16_size(s);
        unsigned char *dst = buf + offset;
        size_t k, len = strlen(s);

        for (k = 0; k <= len; k++) {           /* includes the NUL */
            uint16_t unit = (uint16_t)(unsigned char)s[k];
            dst[2 * k] = (unsigned char)(unit & 0xFF);
            dst[2 * k + 1] = (unsigned char)(unit >> 8);
        }
        put_u32(buf + 12 + 8 * i, size);
        put_u32(buf + 16 + 8 * i, offset);
        offset += size;
    }
    put_u32(buf + 8, offset);
    return 0;
}
