/*
 * Stand-in for the native Ecdac device library (libecdac.dll, an IEC 60870-5-104 client/server
 * library that no package registry serves), written from this project's P/Invoke declarations in
 * VELTETOR.Ecdac/src/NativeMethods.cs and EcdacJS.cs only.
 *
 * It opens no sockets. Local endpoints (connections), IEC 104 links and devices are held in
 * memory; each device keeps a process image (IO address -> value). What a device sends reaches the
 * caller through a per-connection change queue read by getChangeAndFileCallbacks:
 *   - channel state (M_CHS, value 1 open / 0 closed) when a device is added, and when the library
 *     is activated or deactivated;
 *   - a command written with setValue is answered like a device does: activation confirmation
 *     (cause 7 in the low flag byte) or a negative confirmation (0x47) for a type the device does
 *     not take; single/double commands and float set points update the process image and show up
 *     as the matching monitor value (M_SP, M_DP, M_ME_FL); an interrogation (C_IC) returns the
 *     whole image with GI_FLAG, then the termination (cause 10).
 * The stand-in devices hold no files: a download request completes with ok = false.
 * Log messages go to the callback given to start() (types: 0 info, 1 error, 2 value change,
 * 4 library); per-connection messages only when the endpoint was added with logging enabled.
 *
 * Built by stubs/Ecdac/Ecdac.targets (gcc) as Ecdac/libecdac.dll with that soname, so that the
 * project's DllImport("libecdac.dll") resolves to the copy its LoadEcdacDll loads.
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#if defined(__i386__)
#define ECDAC_STDCALL __attribute__((stdcall))
#else
#define ECDAC_STDCALL
#endif

#define EXPORT __attribute__((visibility("default")))

/* IEC 104 type ids and flags as the managed side names them (EcdacJS.cs). */
#define M_SP 1
#define M_DP 3
#define M_ME_FL 13
#define C_SC 45
#define C_DC 46
#define C_SE_FL 50
#define C_IC 100
#define C_CS 103
#define M_CHS 128

#define TIME_FLAG 0x8000
#define GI_FLAG 0x4000
#define COT_ACTCON 0x07
#define COT_ACTTERM 0x0A
#define COT_NEGATIVE_ACTCON 0x47

#define LOG_INFO 0
#define LOG_ERROR 1
#define LOG_VALUE 2
#define LOG_DLL 4

typedef void (ECDAC_STDCALL *log_callback_t)(intptr_t customData, int type, const char *text, size_t textSize);
typedef void (ECDAC_STDCALL *file_callback_t)(intptr_t globalContext, intptr_t fileContext, uint32_t unitHandle,
                                              uint16_t filename, uint32_t ioAddress, int32_t ok, void *fileData,
                                              uint32_t fileSize);

/* Layout of NativeMethods.EndPoint: uint length, then a 64-char inline ANSI buffer. */
typedef struct
{
    uint32_t addressLen;
    char address[64];
} EndPoint;

typedef struct point
{
    struct point *next;
    uint32_t ioAddress;
    uint16_t type;
    uint32_t value;
} point_t;

typedef struct connection
{
    struct connection *next;
    uint32_t handle;
    uint32_t endPointType;
    char localAddress[65];
    int loggingEnabled;
} connection_t;

typedef struct link
{
    struct link *next;
    uint32_t handle;
    uint32_t connection;
    char remoteAddress[65];
    char remoteAddress2[65];
    int openChannel;
    uint32_t t1, t2, t3;
    uint16_t k, w;
} link_t;

typedef struct device
{
    struct device *next;
    uint32_t handle;
    uint32_t link;
    uint32_t connection;
    uint16_t address;
    uint16_t abilityFlags;
    uint32_t confirmTimeout;
    uint32_t testInterval;
    int channelOpen;
    point_t *image;
} device_t;

typedef struct change
{
    struct change *next;
    uint32_t connection;
    uint32_t unit;
    uint32_t ioAddress;
    uint16_t type;
    uint32_t value;
    uint16_t flags;
    uint8_t time[7];
} change_t;

typedef struct file_result
{
    struct file_result *next;
    uint32_t connection;
    uint32_t unit;
    uint32_t ioAddress;
    uint16_t filename;
    intptr_t context;
    int ok;
} file_result_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int started;
static int active;
static uint32_t tcpMode = 1;
static log_callback_t logCallback;
static intptr_t logCustomData;
static uint32_t nextHandle = 1;
static connection_t *connections;
static link_t *links;
static device_t *devices;
static change_t *changes, *changesTail;
static file_result_t *fileResults;

/* Log messages are formatted under the lock and handed to the callback after it is released,
   so managed code called back may call into the library again. */
typedef struct
{
    int count;
    int type[4];
    char text[4][256];
} pending_log_t;

static void add_log(pending_log_t *log, int enabled, int type, const char *format, ...)
{
    if (!enabled || logCallback == NULL || log->count >= 4)
        return;
    va_list args;
    va_start(args, format);
    vsnprintf(log->text[log->count], sizeof log->text[0], format, args);
    va_end(args);
    log->type[log->count++] = type;
}

static void flush_log(pending_log_t *log, log_callback_t callback, intptr_t customData)
{
    for (int i = 0; callback != NULL && i < log->count; i++)
        callback(customData, log->type[i], log->text[i], strlen(log->text[i]));
}

/* Unlocks and then writes the collected messages. */
static void unlock_and_log(pending_log_t *log)
{
    log_callback_t callback = logCallback;
    intptr_t customData = logCustomData;
    pthread_mutex_unlock(&lock);
    flush_log(log, callback, customData);
}

static void copy_address(char *target, const EndPoint *endPoint)
{
    target[0] = '\0';
    if (endPoint == NULL)
        return;
    size_t len = strnlen(endPoint->address, sizeof endPoint->address);
    if (endPoint->addressLen < len)
        len = endPoint->addressLen;
    memcpy(target, endPoint->address, len);
    target[len] = '\0';
}

static connection_t *find_connection(uint32_t handle)
{
    for (connection_t *c = connections; c; c = c->next)
        if (c->handle == handle)
            return c;
    return NULL;
}

static link_t *find_link(uint32_t handle)
{
    for (link_t *l = links; l; l = l->next)
        if (l->handle == handle)
            return l;
    return NULL;
}

static device_t *find_device(uint32_t handle)
{
    for (device_t *d = devices; d; d = d->next)
        if (d->handle == handle)
            return d;
    return NULL;
}

static int logging_of(uint32_t connection)
{
    connection_t *c = find_connection(connection);
    return c != NULL && c->loggingEnabled;
}

static void enqueue_change(device_t *device, uint32_t ioAddress, uint16_t type, uint32_t value, uint16_t flags,
                           const uint8_t *time)
{
    change_t *change = calloc(1, sizeof *change);
    if (change == NULL)
        return;
    change->connection = device->connection;
    change->unit = device->handle;
    change->ioAddress = ioAddress;
    change->type = type;
    change->value = value;
    change->flags = flags;
    if (time != NULL && (flags & TIME_FLAG))
        memcpy(change->time, time, sizeof change->time);
    if (changesTail)
        changesTail->next = change;
    else
        changes = change;
    changesTail = change;
}

static void set_channel(device_t *device, int open)
{
    device->channelOpen = open;
    enqueue_change(device, 0, M_CHS, open ? 1 : 0, 0, NULL);
}

/* Drops what is still queued for a device (or, with unit 0, for a whole connection). */
static void purge_queues(uint32_t connection, uint32_t unit)
{
    change_t *prev = NULL, *c = changes;
    while (c)
    {
        change_t *next = c->next;
        if (unit ? c->unit == unit : c->connection == connection)
        {
            if (prev)
                prev->next = next;
            else
                changes = next;
            if (changesTail == c)
                changesTail = prev;
            free(c);
        }
        else
            prev = c;
        c = next;
    }

    file_result_t **f = &fileResults;
    while (*f)
    {
        file_result_t *r = *f;
        if (unit ? r->unit == unit : r->connection == connection)
        {
            *f = r->next;
            free(r);
        }
        else
            f = &r->next;
    }
}

static void free_device(device_t *device)
{
    purge_queues(device->connection, device->handle);
    for (point_t *p = device->image; p;)
    {
        point_t *next = p->next;
        free(p);
        p = next;
    }
    free(device);
}

static int remove_device(uint32_t handle)
{
    for (device_t **d = &devices; *d; d = &(*d)->next)
    {
        if ((*d)->handle == handle)
        {
            device_t *device = *d;
            *d = device->next;
            free_device(device);
            return 1;
        }
    }
    return 0;
}

static int remove_link(uint32_t handle)
{
    for (link_t **l = &links; *l; l = &(*l)->next)
    {
        if ((*l)->handle == handle)
        {
            link_t *link = *l;
            *l = link->next;
            device_t **d = &devices;
            while (*d)
            {
                if ((*d)->link == handle)
                {
                    device_t *device = *d;
                    *d = device->next;
                    free_device(device);
                }
                else
                    d = &(*d)->next;
            }
            free(link);
            return 1;
        }
    }
    return 0;
}

static int remove_connection(uint32_t handle)
{
    for (connection_t **c = &connections; *c; c = &(*c)->next)
    {
        if ((*c)->handle == handle)
        {
            connection_t *connection = *c;
            *c = connection->next;
            link_t **l = &links;
            while (*l)
            {
                if ((*l)->connection == handle)
                    remove_link((*l)->handle), l = &links;
                else
                    l = &(*l)->next;
            }
            purge_queues(handle, 0);
            free(connection);
            return 1;
        }
    }
    return 0;
}

static link_t *new_link(connection_t *connection, const EndPoint *remoteAddress1, const EndPoint *remoteAddress2,
                        int openChannel, uint32_t t1, uint32_t t2, uint32_t t3, uint16_t k, uint16_t w)
{
    char remote[65];
    copy_address(remote, remoteAddress1);
    if (remote[0] == '\0')
        return NULL;
    for (link_t *l = links; l; l = l->next)
        if (l->connection == connection->handle && strcmp(l->remoteAddress, remote) == 0)
            return NULL;

    link_t *link = calloc(1, sizeof *link);
    if (link == NULL)
        return NULL;
    link->handle = nextHandle++;
    link->connection = connection->handle;
    strcpy(link->remoteAddress, remote);
    copy_address(link->remoteAddress2, remoteAddress2);
    link->openChannel = openChannel;
    link->t1 = t1, link->t2 = t2, link->t3 = t3, link->k = k, link->w = w;
    link->next = links;
    links = link;
    return link;
}

static device_t *new_device(link_t *link, uint16_t abilityFlags, uint16_t address, uint32_t confirmTimeout,
                            uint32_t testInterval)
{
    for (device_t *d = devices; d; d = d->next)
        if (d->link == link->handle && d->address == address)
            return NULL;

    device_t *device = calloc(1, sizeof *device);
    if (device == NULL)
        return NULL;
    device->handle = nextHandle++;
    device->link = link->handle;
    device->connection = link->connection;
    device->address = address;
    device->abilityFlags = abilityFlags;
    device->confirmTimeout = confirmTimeout;
    device->testInterval = testInterval;
    device->next = devices;
    devices = device;
    /* The channel to the device opens while the library is active and the link opens channels. */
    set_channel(device, active && link->openChannel);
    return device;
}

/* Writes a value into the device's process image; returns the point. */
static point_t *set_point(device_t *device, uint32_t ioAddress, uint16_t type, uint32_t value)
{
    point_t *p = device->image;
    while (p && !(p->ioAddress == ioAddress && p->type == type))
        p = p->next;
    if (p == NULL)
    {
        p = calloc(1, sizeof *p);
        if (p == NULL)
            return NULL;
        p->ioAddress = ioAddress;
        p->type = type;
        p->next = device->image;
        device->image = p;
    }
    p->value = value;
    return p;
}

EXPORT int32_t ECDAC_STDCALL start(log_callback_t callback, intptr_t customData)
{
    pending_log_t log = {0};
    pthread_mutex_lock(&lock);
    logCallback = callback;
    logCustomData = customData;
    started = 1;
    add_log(&log, 1, LOG_DLL, "ECDAC started");
    unlock_and_log(&log);
    return 1;
}

EXPORT int32_t stop(void)
{
    pending_log_t log = {0};
    pthread_mutex_lock(&lock);
    int wasStarted = started;
    while (connections)
        remove_connection(connections->handle);
    started = 0;
    active = 0;
    add_log(&log, wasStarted, LOG_DLL, "ECDAC stopped");
    log_callback_t callback = logCallback;
    intptr_t customData = logCustomData;
    logCallback = NULL;
    pthread_mutex_unlock(&lock);
    flush_log(&log, callback, customData);
    return wasStarted;
}

EXPORT int32_t activate(void)
{
    pending_log_t log = {0};
    pthread_mutex_lock(&lock);
    if (!started)
    {
        pthread_mutex_unlock(&lock);
        return 0;
    }
    if (!active)
    {
        active = 1;
        for (device_t *d = devices; d; d = d->next)
        {
            link_t *link = find_link(d->link);
            if (!d->channelOpen && link && link->openChannel)
                set_channel(d, 1);
        }
        add_log(&log, 1, LOG_DLL, "ECDAC activated (TCP mode %s)", tcpMode ? "active" : "passive");
    }
    unlock_and_log(&log);
    return 1;
}

EXPORT int32_t deactivate(void)
{
    pending_log_t log = {0};
    pthread_mutex_lock(&lock);
    int wasActive = active;
    active = 0;
    for (device_t *d = devices; d; d = d->next)
        if (d->channelOpen)
            set_channel(d, 0);
    add_log(&log, wasActive, LOG_DLL, "ECDAC deactivated");
    unlock_and_log(&log);
    return wasActive;
}

EXPORT int32_t setMode(uint32_t mode)
{
    if (mode > 1)
        return 0;
    pthread_mutex_lock(&lock);
    tcpMode = mode;
    pthread_mutex_unlock(&lock);
    return 1;
}

EXPORT uint32_t addLocalEndPoint(uint32_t endPointType, const EndPoint *localAddress1, const void *localAddress2,
                                 int32_t loggingEnabled, int32_t setModeEnabled, void *reserved)
{
    (void)localAddress2, (void)setModeEnabled, (void)reserved;
    pending_log_t log = {0};
    char local[65];
    copy_address(local, localAddress1);

    pthread_mutex_lock(&lock);
    uint32_t handle = 0;
    if (started && endPointType >= 2 && endPointType <= 5)
    {
        int taken = 0;
        for (connection_t *c = connections; c && local[0]; c = c->next)
            taken |= strcmp(c->localAddress, local) == 0;
        connection_t *connection = taken ? NULL : calloc(1, sizeof *connection);
        if (connection)
        {
            connection->handle = handle = nextHandle++;
            connection->endPointType = endPointType;
            strcpy(connection->localAddress, local);
            connection->loggingEnabled = loggingEnabled;
            connection->next = connections;
            connections = connection;
            add_log(&log, loggingEnabled, LOG_INFO, "Local endpoint %u added (type %u, address '%s')", handle,
                    endPointType, local[0] ? local : "default");
        }
    }
    unlock_and_log(&log);
    return handle;
}

EXPORT int32_t deleteLocalEndPoint(uint32_t connectionHandle)
{
    pending_log_t log = {0};
    pthread_mutex_lock(&lock);
    int logging = logging_of(connectionHandle);
    int ok = remove_connection(connectionHandle);
    add_log(&log, logging && ok, LOG_INFO, "Local endpoint %u deleted", connectionHandle);
    unlock_and_log(&log);
    return ok;
}

EXPORT uint32_t add104Link(uint32_t connectionHandle, const EndPoint *remoteAddress1, const EndPoint *remoteAddress2,
                           int32_t openChannel, uint32_t t1, uint32_t t2, uint32_t t3, uint16_t k, uint16_t w)
{
    pending_log_t log = {0};
    pthread_mutex_lock(&lock);
    connection_t *connection = find_connection(connectionHandle);
    link_t *link = connection ? new_link(connection, remoteAddress1, remoteAddress2, openChannel, t1, t2, t3, k, w)
                              : NULL;
    if (link)
        add_log(&log, connection->loggingEnabled, LOG_INFO, "IEC104 link %u to %s added (t1 %u, t2 %u, t3 %u, k %u, w %u)",
                link->handle, link->remoteAddress, t1, t2, t3, k, w);
    else
        add_log(&log, connection && connection->loggingEnabled, LOG_ERROR, "IEC104 link was not added");
    unlock_and_log(&log);
    return link ? link->handle : 0;
}

EXPORT int32_t delete104Link(uint32_t linkHandle)
{
    pending_log_t log = {0};
    pthread_mutex_lock(&lock);
    link_t *link = find_link(linkHandle);
    int logging = link && logging_of(link->connection);
    int ok = remove_link(linkHandle);
    add_log(&log, logging, LOG_INFO, "IEC104 link %u deleted", linkHandle);
    unlock_and_log(&log);
    return ok;
}

EXPORT uint32_t addDevice(uint32_t linkHandle, uint16_t abilityFlags, uint16_t address, uint32_t confirmTimeout,
                          uint32_t testInterval)
{
    pending_log_t log = {0};
    pthread_mutex_lock(&lock);
    link_t *link = find_link(linkHandle);
    device_t *device = link ? new_device(link, abilityFlags, address, confirmTimeout, testInterval) : NULL;
    if (device)
        add_log(&log, logging_of(link->connection), LOG_INFO, "Device %u (ASDU %u) added on link %u", device->handle,
                address, linkHandle);
    unlock_and_log(&log);
    return device ? device->handle : 0;
}

EXPORT int32_t deleteDevice(uint32_t deviceHandle)
{
    pending_log_t log = {0};
    pthread_mutex_lock(&lock);
    device_t *device = find_device(deviceHandle);
    int logging = device && logging_of(device->connection);
    int ok = remove_device(deviceHandle);
    add_log(&log, logging, LOG_INFO, "Device %u deleted", deviceHandle);
    unlock_and_log(&log);
    return ok;
}

EXPORT int32_t setValue(uint32_t unitHandle, uint32_t ioAddress, uint16_t type, uint32_t value, uint16_t flags,
                        const uint8_t *time)
{
    pending_log_t log = {0};
    pthread_mutex_lock(&lock);
    device_t *device = find_device(unitHandle);
    if (device == NULL || !active || !device->channelOpen)
    {
        add_log(&log, device && logging_of(device->connection), LOG_ERROR,
                "Value for device %u was not sent (channel closed)", unitHandle);
        unlock_and_log(&log);
        return 0;
    }

    int logging = logging_of(device->connection);
    const uint8_t *commandTime = (flags & TIME_FLAG) ? time : NULL;
    uint16_t timeFlag = commandTime ? TIME_FLAG : 0;
    uint16_t monitorType = type == C_SC ? M_SP : type == C_DC ? M_DP : type == C_SE_FL ? M_ME_FL : 0;
    uint32_t monitorValue = type == C_SC ? (value & 1) : type == C_DC ? (value & 3) : value;

    if (monitorType != 0)
    {
        /* The command is carried out: confirmation, then the changed point as the device reports it. */
        enqueue_change(device, ioAddress, type, value, timeFlag | COT_ACTCON, commandTime);
        set_point(device, ioAddress, monitorType, monitorValue);
        enqueue_change(device, ioAddress, monitorType, monitorValue, timeFlag, commandTime);
        add_log(&log, logging, LOG_VALUE, "Device %u: IOA %u type %u <- %u", unitHandle, ioAddress, type, value);
    }
    else if (type == C_IC)
    {
        enqueue_change(device, ioAddress, type, value, COT_ACTCON, NULL);
        for (point_t *p = device->image; p; p = p->next)
            enqueue_change(device, p->ioAddress, p->type, p->value, GI_FLAG, NULL);
        enqueue_change(device, ioAddress, type, value, COT_ACTTERM, NULL);
        add_log(&log, logging, LOG_VALUE, "Device %u: interrogation", unitHandle);
    }
    else if (type == C_CS)
    {
        enqueue_change(device, ioAddress, type, value, timeFlag | COT_ACTCON, commandTime);
    }
    else
    {
        /* Not a command this device takes: negative confirmation. */
        enqueue_change(device, ioAddress, type, value, COT_NEGATIVE_ACTCON, NULL);
        add_log(&log, logging, LOG_ERROR, "Device %u: type %u refused", unitHandle, type);
    }
    unlock_and_log(&log);
    return 1;
}

EXPORT int32_t downloadFile(uint32_t handle, uint32_t ioAddress, uint16_t filename, uint16_t timeoutMs,
                            uint8_t maxRepeatCount, intptr_t context)
{
    (void)timeoutMs, (void)maxRepeatCount;
    pthread_mutex_lock(&lock);
    device_t *device = find_device(handle);
    file_result_t *result = device && active && device->channelOpen ? calloc(1, sizeof *result) : NULL;
    if (result)
    {
        /* The stand-in devices hold no files, so the transfer ends without data. */
        result->connection = device->connection;
        result->unit = handle;
        result->ioAddress = ioAddress;
        result->filename = filename;
        result->context = context;
        result->ok = 0;
        file_result_t **tail = &fileResults;
        while (*tail)
            tail = &(*tail)->next;
        *tail = result;
    }
    pthread_mutex_unlock(&lock);
    return result != NULL;
}

EXPORT int32_t getChangeAndFileCallbacks(uint32_t connectionHandle, uint32_t *unitHandle, uint32_t *ioAddress,
                                         uint16_t *type, uint32_t *value, uint16_t *flags, uint8_t *time,
                                         file_callback_t fileCallback, intptr_t fileGlobalContext)
{
    /* Finished downloads of this connection go to the file callback, one at a time and unlocked. */
    while (fileCallback != NULL)
    {
        pthread_mutex_lock(&lock);
        file_result_t **f = &fileResults;
        while (*f && (*f)->connection != connectionHandle)
            f = &(*f)->next;
        file_result_t *result = *f;
        if (result)
            *f = result->next;
        pthread_mutex_unlock(&lock);
        if (result == NULL)
            break;
        fileCallback(fileGlobalContext, result->context, result->unit, result->filename, result->ioAddress, result->ok,
                     NULL, 0);
        free(result);
    }

    pthread_mutex_lock(&lock);
    change_t *prev = NULL, *change = changes;
    while (change && change->connection != connectionHandle)
        prev = change, change = change->next;
    if (change)
    {
        if (prev)
            prev->next = change->next;
        else
            changes = change->next;
        if (changesTail == change)
            changesTail = prev;
    }
    pthread_mutex_unlock(&lock);

    if (change == NULL)
        return 0;
    *unitHandle = change->unit;
    *ioAddress = change->ioAddress;
    *type = change->type;
    *value = change->value;
    *flags = change->flags;
    if (time != NULL)
        memcpy(time, change->time, sizeof change->time);
    free(change);
    return 1;
}
