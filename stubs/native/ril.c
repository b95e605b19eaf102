/* Stand-in for the phone's radio interface layer (ril.dll): requests answered later from its own thread, and one incoming call on demand. */
/*
 * Setting: RIL_STUB_CALLER, read at each RIL_Initialize. When it holds a number, about one second
 * after RIL_Initialize the radio rings with an incoming call from that number: the call shows in
 * RIL_GetCallList and a RIL_NOTIFY_CALLPROGRESSINFO notification is sent. Unset or empty: no call.
 *
 * Every request returns a fresh positive command id at once and is answered 50 to 100 ms later
 * through the result callback, on the stand-in's thread, with the state the radio has then.
 */
#include <pthread.h>
#include <stdint.h>
#include <stddef.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define S_OK          0x00000000u
#define E_FAIL        0x80004005u
#define E_INVALIDARG  0x80070057u

#define RIL_RESULT_OK     1u
#define RIL_RESULT_ERROR  3u

#define RIL_NCLASS_CALLCTRL          0x00010000u
#define RIL_NOTIFY_CALLPROGRESSINFO  0x0001000Bu

#define RIL_CALLCMD_RELEASEHELD  1u
#define RIL_CALLCMD_RELEASECALL  3u

#define RIL_PARAM_CI_ID         0x01u
#define RIL_PARAM_CI_DIRECTION  0x02u
#define RIL_PARAM_CI_STATUS     0x04u
#define RIL_PARAM_CI_ADDRESS    0x20u
#define RIL_PARAM_A_ADDRESS     0x04u
#define RIL_CALLSTAT_ONHOLD     2u
#define RIL_CALLSTAT_INCOMING   5u
#define RIL_CALLSTAT_WAITING    6u
#define RIL_CALLDIR_INCOMING    1u

#define MAXLENGTH_ADDRESS      256
#define MAXLENGTH_DESCRIPTION  256
#define MAXLENGTH_EQUIPINFO    128
#define MAX_CALLS              7

#define RING_DELAY_MS  1000

/* Laid out as Marshal.SizeOf sees the C# structs under Mono. RILADDRESS has no CharSet in
   RILNative.Structs.cs, so its sAddress is marshalled as 8-bit chars (UTF-8), while RILCALLINFO
   is CharSet.Unicode, so wszDescription is UTF-16. */
typedef struct
{
    uint32_t cbSize;
    uint32_t dwParams;
    uint32_t dwType;
    uint32_t dwNumPlan;
    char sAddress[MAXLENGTH_ADDRESS];
} RILADDRESS;

typedef struct
{
    uint32_t cbSize;
    uint32_t dwParams;
    uint32_t dwID;
    uint32_t dwDirection;
    uint32_t dwStatus;
    uint32_t dwType;
    uint32_t dwMultiparty;
    RILADDRESS raAddress;
    uint16_t wszDescription[MAXLENGTH_DESCRIPTION];
    uint32_t dwDisconnectCode;
} RILCALLINFO;

_Static_assert(sizeof(RILADDRESS) == 272, "RILADDRESS must match Marshal.SizeOf");
_Static_assert(offsetof(RILCALLINFO, wszDescription) == 300, "RILCALLINFO.wszDescription offset");
_Static_assert(sizeof(RILCALLINFO) == 816, "RILCALLINFO must match Marshal.SizeOf");

/* ril.h layouts: the strings are ANSI char arrays. */
typedef struct
{
    uint32_t cbSize;
    uint32_t dwParams;
    char szManufacturer[MAXLENGTH_EQUIPINFO];
    char szModel[MAXLENGTH_EQUIPINFO];
    char szRevision[MAXLENGTH_EQUIPINFO];
    char szSerialNumber[MAXLENGTH_EQUIPINFO];
} RILEQUIPMENTINFO;

typedef struct
{
    uint32_t cbSize;
    uint32_t dwParams;
    uint32_t dwRadioSupport;
    uint32_t dwEqState;
    uint32_t dwReadyState;
} RILEQUIPMENTSTATE;

/* RILCELLTOWERINFO: cbSize, dwParams and 12 DWORD members. */
#define CELLTOWERINFO_DWORDS 14

/* Fixed stand-in identity, the same as the cellcore stand-in's. */
#define STUB_MANUFACTURER  "Stand-in"
#define STUB_MODEL         "Stand-in Phone"
#define STUB_REVISION      "1.0"
#define STUB_SERIAL        "359999000000018"
#define STUB_IMSI          "001010000000001"

typedef void (*RILRESULTCALLBACK)(uint32_t dwCode, uint32_t hrCmdID, const void *lpData, uint32_t cbData, uint32_t dwParam);
typedef void (*RILNOTIFYCALLBACK)(uint32_t dwCode, const void *lpData, uint32_t cbData, uint32_t dwParam);

enum job_kind
{
    JOB_EQUIPMENTINFO,
    JOB_EQUIPMENTSTATE,
    JOB_USERIDENTITY,
    JOB_CALLLIST,
    JOB_MANAGECALLS,
    JOB_CELLTOWERINFO,
    JOB_HANGUP,
    JOB_RING,
};

/* A request to answer, or the ring, due at a given time. */
struct job
{
    struct job *next;
    struct timespec due;
    enum job_kind kind;
    uint32_t cmd_id;
    uint32_t command;
    uint32_t call_id;
};

struct ril
{
    struct ril *next;
    RILRESULTCALLBACK result;
    RILNOTIFYCALLBACK notify;
    uint32_t classes;
    uint32_t param;
    pthread_t thread;
    pthread_cond_t wake;
    int stop;
    int detached;
    struct job *jobs;
    char caller[MAXLENGTH_ADDRESS];
    RILCALLINFO calls[MAX_CALLS];
    int call_count;
    uint32_t next_call_id;
};

/* One lock for every handle: the requests are few and short. */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct ril *handles;
static uint32_t next_cmd_id;

/* Only handles in the list are used, so a stale handle after RIL_Deinitialize is refused
   instead of read. Called with the lock held. */
static struct ril *find_handle(void *h)
{
    struct ril *r;
    for (r = handles; r != NULL; r = r->next)
    {
        if (r == h && !r->stop)
        {
            return r;
        }
    }
    return NULL;
}

static struct timespec due_in(long ms)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    t.tv_sec += ms / 1000;
    t.tv_nsec += (ms % 1000) * 1000000L;
    if (t.tv_nsec >= 1000000000L)
    {
        t.tv_sec++;
        t.tv_nsec -= 1000000000L;
    }
    return t;
}

static int before(const struct timespec *a, const struct timespec *b)
{
    return a->tv_sec < b->tv_sec || (a->tv_sec == b->tv_sec && a->tv_nsec < b->tv_nsec);
}

/* Called with the lock held. Returns NULL when out of memory. A request is due 50 to 100 ms on,
   varied by its command id; the ring RING_DELAY_MS on. */
static struct job *add_job(struct ril *r, enum job_kind kind, uint32_t command, uint32_t call_id)
{
    struct job *j = calloc(1, sizeof(*j));
    if (j == NULL)
    {
        return NULL;
    }
    j->kind = kind;
    j->command = command;
    j->call_id = call_id;
    if (kind == JOB_RING)
    {
        j->due = due_in(RING_DELAY_MS);
    }
    else
    {
        /* Positive as an HRESULT, and never 0. */
        next_cmd_id = (next_cmd_id % 0x7FFFFFFFu) + 1;
        j->cmd_id = next_cmd_id;
        j->due = due_in(50 + (long)(j->cmd_id % 6) * 10);
    }
    j->next = r->jobs;
    r->jobs = j;
    pthread_cond_signal(&r->wake);
    return j;
}

static uint32_t request(void *h, enum job_kind kind, uint32_t command, uint32_t call_id)
{
    struct ril *r;
    struct job *j;
    uint32_t id = E_INVALIDARG;
    pthread_mutex_lock(&lock);
    r = find_handle(h);
    if (r != NULL)
    {
        j = add_job(r, kind, command, call_id);
        id = j != NULL ? j->cmd_id : E_FAIL;
    }
    pthread_mutex_unlock(&lock);
    return id;
}

/* Called with the lock held. */
static void remove_call(struct ril *r, int i)
{
    r->call_count--;
    memmove(&r->calls[i], &r->calls[i + 1], (size_t)(r->call_count - i) * sizeof(RILCALLINFO));
}

/* Called with the lock held. Returns the new call, or NULL when the list is full. */
static RILCALLINFO *ring(struct ril *r)
{
    RILCALLINFO *c;
    if (r->call_count == MAX_CALLS)
    {
        return NULL;
    }
    c = &r->calls[r->call_count++];
    memset(c, 0, sizeof(*c));
    c->cbSize = sizeof(RILCALLINFO);
    c->dwParams = RIL_PARAM_CI_ID | RIL_PARAM_CI_DIRECTION | RIL_PARAM_CI_STATUS | RIL_PARAM_CI_ADDRESS;
    c->dwID = ++r->next_call_id;
    c->dwDirection = RIL_CALLDIR_INCOMING;
    c->dwStatus = RIL_CALLSTAT_INCOMING;
    c->raAddress.cbSize = sizeof(RILADDRESS);
    c->raAddress.dwParams = RIL_PARAM_A_ADDRESS;
    memcpy(c->raAddress.sAddress, r->caller, sizeof(r->caller));
    return c;
}

/* Called with the lock held: carries out the job and fills what to send. *data is a malloc'ed
   buffer or NULL. */
static void run_job(struct ril *r, struct job *j, uint32_t *code, void **data, uint32_t *size, int *notify)
{
    int i;
    *code = RIL_RESULT_OK;
    *data = NULL;
    *size = 0;
    *notify = 0;
    switch (j->kind)
    {
    case JOB_EQUIPMENTINFO:
    {
        RILEQUIPMENTINFO *info = calloc(1, sizeof(*info));
        if (info == NULL)
        {
            break;
        }
        info->cbSize = sizeof(*info);
        info->dwParams = 0xF;
        strcpy(info->szManufacturer, STUB_MANUFACTURER);
        strcpy(info->szModel, STUB_MODEL);
        strcpy(info->szRevision, STUB_REVISION);
        strcpy(info->szSerialNumber, STUB_SERIAL);
        *data = info;
        *size = sizeof(*info);
        break;
    }
    case JOB_EQUIPMENTSTATE:
    {
        RILEQUIPMENTSTATE *state = calloc(1, sizeof(*state));
        if (state == NULL)
        {
            break;
        }
        state->cbSize = sizeof(*state);
        state->dwParams = 0x7;
        state->dwRadioSupport = 1;  /* RIL_RADIOSUPPORT_ON */
        state->dwEqState = 2;       /* RIL_EQSTATE_FULL */
        state->dwReadyState = 0x1;  /* RIL_READYSTATE_INITIALIZED */
        *data = state;
        *size = sizeof(*state);
        break;
    }
    case JOB_USERIDENTITY:
        *data = strdup(STUB_IMSI);
        if (*data != NULL)
        {
            *size = (uint32_t)sizeof(STUB_IMSI);
        }
        break;
    case JOB_CALLLIST:
        if (r->call_count > 0)
        {
            *size = (uint32_t)(r->call_count * sizeof(RILCALLINFO));
            *data = malloc(*size);
            if (*data == NULL)
            {
                *size = 0;
                break;
            }
            memcpy(*data, r->calls, *size);
        }
        break;
    case JOB_CELLTOWERINFO:
    {
        /* No cell is known: dwParams 0 marks every member as not valid. */
        uint32_t *tower = calloc(CELLTOWERINFO_DWORDS, sizeof(uint32_t));
        if (tower == NULL)
        {
            break;
        }
        tower[0] = CELLTOWERINFO_DWORDS * sizeof(uint32_t);
        *data = tower;
        *size = CELLTOWERINFO_DWORDS * sizeof(uint32_t);
        break;
    }
    case JOB_MANAGECALLS:
        if (j->command == RIL_CALLCMD_RELEASECALL)
        {
            *code = RIL_RESULT_ERROR;
            for (i = 0; i < r->call_count; i++)
            {
                if (r->calls[i].dwID == j->call_id)
                {
                    remove_call(r, i);
                    *code = RIL_RESULT_OK;
                    break;
                }
            }
        }
        else if (j->command == RIL_CALLCMD_RELEASEHELD)
        {
            /* Releases held calls and rejects a waiting one. */
            for (i = r->call_count - 1; i >= 0; i--)
            {
                if (r->calls[i].dwStatus == RIL_CALLSTAT_ONHOLD || r->calls[i].dwStatus == RIL_CALLSTAT_WAITING)
                {
                    remove_call(r, i);
                }
            }
        }
        else
        {
            /* The other call commands are not modelled. */
            *code = RIL_RESULT_ERROR;
        }
        break;
    case JOB_HANGUP:
        r->call_count = 0;
        break;
    case JOB_RING:
    {
        RILCALLINFO *c = ring(r);
        if (c != NULL && (r->classes & RIL_NCLASS_CALLCTRL) != 0)
        {
            *data = malloc(sizeof(RILCALLINFO));
            if (*data != NULL)
            {
                memcpy(*data, c, sizeof(RILCALLINFO));
                *size = sizeof(RILCALLINFO);
                *notify = 1;
            }
        }
        break;
    }
    }
}

/* Frees a handle whose thread has ended. */
static void free_handle(struct ril *r)
{
    struct job *j;
    while (r->jobs != NULL)
    {
        j = r->jobs;
        r->jobs = j->next;
        free(j);
    }
    pthread_cond_destroy(&r->wake);
    free(r);
}

static void *radio_thread(void *arg)
{
    struct ril *r = arg;
    int detached;
    pthread_mutex_lock(&lock);
    while (!r->stop)
    {
        struct job **first = NULL;
        struct job **p;
        struct job *j;
        struct timespec now;
        uint32_t code, size;
        void *data;
        int notify;

        for (p = &r->jobs; *p != NULL; p = &(*p)->next)
        {
            if (first == NULL || before(&(*p)->due, &(*first)->due))
            {
                first = p;
            }
        }
        if (first == NULL)
        {
            pthread_cond_wait(&r->wake, &lock);
            continue;
        }
        clock_gettime(CLOCK_MONOTONIC, &now);
        if (before(&now, &(*first)->due))
        {
            pthread_cond_timedwait(&r->wake, &lock, &(*first)->due);
            continue;
        }
        j = *first;
        *first = j->next;
        run_job(r, j, &code, &data, &size, &notify);
        /* The callbacks run without the lock, so they may send new requests. */
        pthread_mutex_unlock(&lock);
        if (notify)
        {
            r->notify(RIL_NOTIFY_CALLPROGRESSINFO, data, size, r->param);
        }
        else if (j->kind != JOB_RING)
        {
            r->result(code, j->cmd_id, data, size, r->param);
        }
        free(data);
        free(j);
        pthread_mutex_lock(&lock);
    }
    detached = r->detached;
    pthread_mutex_unlock(&lock);
    if (detached)
    {
        free_handle(r);
    }
    return NULL;
}

uint32_t RIL_Initialize(uint32_t dwIndex, RILRESULTCALLBACK pfnResult, RILNOTIFYCALLBACK pfnNotify, uint32_t dwNotificationClasses, uint32_t dwParam, void **lphRil)
{
    struct ril *r;
    pthread_condattr_t attr;
    const char *caller = getenv("RIL_STUB_CALLER");

    if (pfnResult == NULL || pfnNotify == NULL || lphRil == NULL)
    {
        return E_INVALIDARG;
    }
    r = calloc(1, sizeof(*r));
    if (r == NULL)
    {
        return E_FAIL;
    }
    r->result = pfnResult;
    r->notify = pfnNotify;
    r->classes = dwNotificationClasses;
    r->param = dwParam;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&r->wake, &attr);
    pthread_condattr_destroy(&attr);

    pthread_mutex_lock(&lock);
    if (caller != NULL && caller[0] != '\0')
    {
        strncpy(r->caller, caller, MAXLENGTH_ADDRESS - 1);
        if (add_job(r, JOB_RING, 0, 0) == NULL)
        {
            pthread_mutex_unlock(&lock);
            free_handle(r);
            return E_FAIL;
        }
    }
    if (pthread_create(&r->thread, NULL, radio_thread, r) != 0)
    {
        pthread_mutex_unlock(&lock);
        free_handle(r);
        return E_FAIL;
    }
    r->next = handles;
    handles = r;
    pthread_mutex_unlock(&lock);
    *lphRil = r;
    return S_OK;
}

uint32_t RIL_Deinitialize(void *hRil)
{
    struct ril *r;
    struct ril **p;

    pthread_mutex_lock(&lock);
    r = find_handle(hRil);
    if (r == NULL)
    {
        pthread_mutex_unlock(&lock);
        return E_INVALIDARG;
    }
    for (p = &handles; *p != r; p = &(*p)->next)
    {
    }
    *p = r->next;
    r->stop = 1;
    pthread_cond_signal(&r->wake);
    /* From a callback the thread cannot wait for itself: it ends when the callback returns and
       frees the handle itself. */
    if (pthread_equal(pthread_self(), r->thread))
    {
        r->detached = 1;
        pthread_detach(r->thread);
        pthread_mutex_unlock(&lock);
        return S_OK;
    }
    pthread_mutex_unlock(&lock);
    pthread_join(r->thread, NULL);
    free_handle(r);
    return S_OK;
}

uint32_t RIL_GetEquipmentInfo(void *hRil)
{
    return request(hRil, JOB_EQUIPMENTINFO, 0, 0);
}

uint32_t RIL_GetEquipmentState(void *hRil)
{
    return request(hRil, JOB_EQUIPMENTSTATE, 0, 0);
}

uint32_t RIL_GetUserIdentity(void *hRil)
{
    return request(hRil, JOB_USERIDENTITY, 0, 0);
}

uint32_t RIL_GetCallList(void *hRil)
{
    return request(hRil, JOB_CALLLIST, 0, 0);
}

uint32_t RIL_GetCellTowerInfo(void *hRil)
{
    return request(hRil, JOB_CELLTOWERINFO, 0, 0);
}

uint32_t RIL_ManageCalls(void *hRil, uint32_t dwCommand, uint32_t dwID)
{
    return request(hRil, JOB_MANAGECALLS, dwCommand, dwID);
}

uint32_t RIL_Hangup(void *hRil)
{
    return request(hRil, JOB_HANGUP, 0, 0);
}
