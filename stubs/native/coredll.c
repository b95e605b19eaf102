/* Stand-in for the phone's coredll.dll: SystemParametersInfo, the TAPI line calls and GetAsyncKeyState. */
#include <stdint.h>
#include <stddef.h>
#include <string.h>

#define SPI_GETOEMINFO 258

#define LINEERR_BADDEVICEID             0x80000002u
#define LINEERR_INCOMPATIBLEAPIVERSION  0x8000000Cu
#define LINEERR_INVALAPPHANDLE          0x80000015u
#define LINEERR_INVALLINEHANDLE         0x8000002Bu
#define LINEERR_INVALPOINTER            0x80000035u

#define TAPI_HIGHEST_VERSION 0x20000

static const char oem_name[] = "Stand-in Phone";

/* The handles handed out are the addresses of these objects, so they are never null. */
static int line_app_object;
static int line_object;

/* Tapi.LINEINITIALIZEEXPARAMS: hEvent / hCompletionPort is pointer-sized (8 bytes on 64-bit Linux). */
typedef struct {
    uint32_t dwTotalSize;
    uint32_t dwNeededSize;
    uint32_t dwUsedSize;
    uint32_t dwOptions;
    void *hEvent;
    uint32_t dwCompletionKey;
} LINEINITIALIZEEXPARAMS;

typedef struct {
    uint32_t dwExtensionID0;
    uint32_t dwExtensionID1;
    uint32_t dwExtensionID2;
    uint32_t dwExtensionID3;
} LINEEXTENSIONID;

/* pvParam is the ANSI buffer Mono makes for a StringBuilder; uiParam is its size in chars. */
int32_t SystemParametersInfo(uint32_t uiAction, uint32_t uiParam, char *pvParam, uint32_t fWinIni)
{
    size_t n;

    (void)fWinIni;
    if (uiAction != SPI_GETOEMINFO || pvParam == NULL || uiParam == 0)
        return 0;
    n = strlen(oem_name);
    if (n > uiParam - 1)
        n = uiParam - 1;
    memcpy(pvParam, oem_name, n);
    pvParam[n] = '\0';
    return 1;
}

int32_t lineInitializeEx(void **lphLineApp, void *hInstance, void *lpfnCallback,
                         const uint16_t *lpszFriendlyAppName, uint32_t *lpdwNumDevs,
                         uint32_t *lpdwAPIVersion, LINEINITIALIZEEXPARAMS *lpParams)
{
    (void)hInstance;
    (void)lpfnCallback;
    (void)lpszFriendlyAppName;
    (void)lpParams; /* nothing is signalled, so hEvent is left as the caller set it */
    if (lphLineApp == NULL || lpdwNumDevs == NULL || lpdwAPIVersion == NULL)
        return (int32_t)LINEERR_INVALPOINTER;
    *lphLineApp = &line_app_object;
    *lpdwNumDevs = 1;
    /* *lpdwAPIVersion is kept as the caller gave it. */
    return 0;
}

int32_t lineNegotiateAPIVersion(void *hLineApp, uint32_t dwDeviceID, uint32_t dwAPILowVersion,
                                uint32_t dwAPIHighVersion, uint32_t *lpdwAPIVersion,
                                LINEEXTENSIONID *lpExtensionID)
{
    uint32_t version;

    if (hLineApp != &line_app_object)
        return (int32_t)LINEERR_INVALAPPHANDLE;
    if (dwDeviceID != 0)
        return (int32_t)LINEERR_BADDEVICEID;
    if (lpdwAPIVersion == NULL || lpExtensionID == NULL)
        return (int32_t)LINEERR_INVALPOINTER;
    version = dwAPIHighVersion > TAPI_HIGHEST_VERSION ? TAPI_HIGHEST_VERSION : dwAPIHighVersion;
    if (version < dwAPILowVersion)
        return (int32_t)LINEERR_INCOMPATIBLEAPIVERSION;
    *lpdwAPIVersion = version;
    memset(lpExtensionID, 0, sizeof *lpExtensionID);
    return 0;
}

int32_t lineOpen(void *hLineApp, uint32_t dwDeviceID, void **lphLine, uint32_t dwAPIVersion,
                 uint32_t dwExtVersion, void *dwCallbackInstance, uint32_t dwPrivileges,
                 uint32_t dwMediaModes, void *lpCallParams)
{
    (void)dwAPIVersion;
    (void)dwExtVersion;
    (void)dwCallbackInstance;
    (void)dwPrivileges;
    (void)dwMediaModes;
    (void)lpCallParams;
    if (hLineApp != &line_app_object)
        return (int32_t)LINEERR_INVALAPPHANDLE;
    if (dwDeviceID != 0)
        return (int32_t)LINEERR_BADDEVICEID;
    if (lphLine == NULL)
        return (int32_t)LINEERR_INVALPOINTER;
    *lphLine = &line_object;
    return 0;
}

int32_t lineClose(void *hLine)
{
    (void)hLine;
    return 0;
}

int32_t lineShutdown(void *hLineApp)
{
    (void)hLineApp;
    return 0;
}

/* No key is ever down. */
int32_t GetAsyncKeyState(int32_t vKey)
{
    (void)vKey;
    return 0;
}
