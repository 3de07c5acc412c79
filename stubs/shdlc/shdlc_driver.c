/* Stand-in for the maker's SHDLC driver (ShdlcDriver.dll), built as ShdlcDriver.so with soname
 * ShdlcDriver.dll. It exports the functions ShdlcDriverDllAdapter (Melmevan.SHDLC) declares and answers them
 * from a simulated RS485 bus instead of a serial port:
 *   SHDLC_SIM_BUS     devices on the bus, read when a port is opened: comma-separated
 *                     <address>=cable or <address>=gasmeter[:eris|:titan] (board subtype 1 or 0),
 *                     "none" for a bus where no device answers. Default "0=cable,1=gasmeter".
 *   SHDLC_SIM_SENSOR  the sensor on the cable (see sensor_cable.c): sf04|titan, sf05|atlas,
 *                     sf06|eris, sdp3x. Default sf06.
 * A bus keeps its state per port name while these variables stay the same. Devices answer only
 * at their own baud rate (default 115200); every call takes the time its frames need on the wire. */
#define _GNU_SOURCE
#include "sim.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <time.h>

typedef struct { uint32_t handle; sim_bus *bus; uint8_t type; uint32_t baud; char cfg[512]; } sim_port;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static sim_port g_ports[64];
static sim_bus *g_buses[64];
static uint32_t g_next_handle = 1;

API int64_t sim_now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000000000LL + ts.tv_nsec;
}

static void sleep_ns(int64_t ns)
{
    if (ns <= 0) return;
    struct timespec ts = { ns / 1000000000LL, ns % 1000000000LL };
    while (nanosleep(&ts, &ts) != 0) {}
}

static sim_port *find_port(uint32_t h)
{
    for (int i = 0; i < 64; i++)
        if (h != 0 && g_ports[i].handle == h) return &g_ports[i];
    return NULL;
}

static void dev_defaults(sim_dev *d)
{
    d->access = 0; d->access_volatile = 0; d->last_error = 0; d->reply_delay = 0;
    d->baud = 115200; d->t_power = sim_now();
    if (d->kind == DEV_CABLE) {
        strcpy(d->info[0], "00010001");
        strcpy(d->info[1], "Sensor Cable");
        strcpy(d->info[2], "SIM-SC-0002");
        snprintf(d->info[3], 64, "SC%07u", 1000 + d->adr);
        d->fw[0] = 1; d->fw[1] = 9; d->hw[0] = 2; d->hw[1] = 0; d->proto[0] = 1; d->proto[1] = 0;
    } else {
        strcpy(d->info[0], "00090000");
        strcpy(d->info[1], "Gasmeter Reference Design");
        strcpy(d->info[2], d->subtype ? "SIM-GM-E01" : "SIM-GM-T01");
        snprintf(d->info[3], 64, "%09u", 123456000u + d->adr);
        d->fw[0] = 1; d->fw[1] = 2; d->hw[0] = 1; d->hw[1] = 0; d->proto[0] = 1; d->proto[1] = 0;
    }
}

static int parse_sensor(const char *s)
{
    if (!s || !*s || !strcasecmp(s, "sf06") || !strcasecmp(s, "eris")) return PHY_ERIS;
    if (!strcasecmp(s, "sf04") || !strcasecmp(s, "titan")) return PHY_TITAN;
    if (!strcasecmp(s, "sf05") || !strcasecmp(s, "atlas")) return PHY_ATLAS;
    if (!strcasecmp(s, "sdp3x")) return PHY_SDP3X;
    return -1;
}

/* Builds a bus from the environment; NULL if the variables hold something unknown. */
static sim_bus *make_bus(const char *key, const char *spec, int phy)
{
    sim_bus *b = calloc(1, sizeof *b);
    pthread_mutex_init(&b->lock, NULL);
    snprintf(b->key, sizeof b->key, "%s", key);
    char buf[512];
    snprintf(buf, sizeof buf, "%s", spec);
    if (strcasecmp(buf, "none") == 0) return b;
    for (char *save = NULL, *tok = strtok_r(buf, ",; ", &save); tok; tok = strtok_r(NULL, ",; ", &save)) {
        char *eq = strchr(tok, '='), *end;
        long adr = strtol(tok, &end, 10);
        if (!eq || end != eq || adr < 0 || adr > 254 || b->dev[adr]) goto bad;
        char *kind = eq + 1, *variant = strchr(kind, ':');
        if (variant) *variant++ = 0;
        sim_dev *d = calloc(1, sizeof *d);
        d->bus = b; d->adr = (uint8_t)adr;
        if (!strcasecmp(kind, "cable") && !variant) {
            d->kind = DEV_CABLE; d->cable.phy = phy;
        } else if (!strcasecmp(kind, "gasmeter") && (!variant || !strcasecmp(variant, "eris") || !strcasecmp(variant, "titan"))) {
            d->kind = DEV_GASMETER; d->subtype = (variant && !strcasecmp(variant, "titan")) ? 0 : 1;
            gm_init(d, 0);
        } else {
            free(d);
            goto bad;
        }
        dev_defaults(d);
        b->dev[adr] = d;
    }
    return b;
bad:
    for (int i = 0; i < 256; i++) free(b->dev[i]);
    free(b);
    return NULL;
}

API uint32_t sim_begin_bus(uint32_t h, sim_bus **bus)
{
    pthread_mutex_lock(&g_lock);
    sim_port *p = find_port(h);
    if (!p) { pthread_mutex_unlock(&g_lock); return ERR_PORT_HANDLE; }
    sim_bus *b = p->bus;
    uint32_t baud = p->baud;
    pthread_mutex_unlock(&g_lock);
    pthread_mutex_lock(&b->lock);
    b->baud = baud;
    *bus = b;
    return 0;
}

API uint32_t sim_begin(uint32_t h, uint8_t slave, uint32_t timeout_ms, sim_dev **dev)
{
    sim_bus *b;
    uint32_t err = sim_begin_bus(h, &b);
    if (err) return err;
    sim_dev *d = b->dev[slave];
    if (!d || d->baud != b->baud) {
        /* nobody answers: the driver waits for its timeout (shortened so a scan stays quick) */
        pthread_mutex_unlock(&b->lock);
        sleep_ns((int64_t)(timeout_ms < 10 ? timeout_ms : 10) * 1000000LL);
        return ERR_NO_RESPONSE;
    }
    *dev = d;
    return 0;
}

API void sim_end(sim_bus *bus, uint16_t reply_delay, int nbytes)
{
    /* request and response frames: payload plus about 14 bytes of framing, 10 bits per byte */
    sleep_ns((int64_t)(nbytes + 14) * 10 * 1000000000LL / (bus->baud ? bus->baud : 115200) + reply_delay * 1000LL);
    pthread_mutex_unlock(&bus->lock);
}

API void sim_stop_measurement(sim_dev *d)
{
    d->cable.cont.running = 0;
    d->cable.cont.stop_at = 0;
    d->cable.single.started = 0;
}

API const char *sim_error_text(uint32_t code)
{
    switch (code) {
    case 0: return "No error";
    case ST_WRONG_LENGTH: return "Device: wrong data length for this command";
    case ST_UNKNOWN_CMD: return "Device: unknown command";
    case ST_NO_ACCESS: return "Device: no access right for this command";
    case ST_OUT_OF_RANGE: return "Device: parameter out of range";
    case ST_DEVICE_ERROR: return "Device: internal error";
    case ERR_PORT_HANDLE: return "Invalid port handle (port not open)";
    case ERR_NO_RESPONSE: return "No response from the slave (timeout)";
    case ERR_PARAMETER: return "Invalid parameter";
    case ERR_PORT_OPEN: return "Could not open the port (invalid configuration)";
    case ERR_FW_ABORTED: return "Firmware update aborted";
    case ERR_FW_FILE: return "Firmware file not found or not an Intel HEX file";
    case ERR_BUSY: return "Measurement not yet finished (sensor busy)";
    case ERR_SENSOR_NACK: return "Sensor does not answer (no I2C acknowledge)";
    case ERR_NO_SINGLE: return "No single measurement started";
    default: return "Unknown error code";
    }
}

/* Ends a device call: a device refusal is remembered for GetDeviceErrorState. */
static uint32_t done(sim_dev *d, uint32_t st, int nbytes)
{
    if (st && st < 0x100) d->last_error = (uint8_t)st;
    sim_end(d->bus, d->reply_delay, nbytes);
    return st;
}

#define BEGIN(h, slave) sim_dev *d; uint32_t e_ = sim_begin(h, slave, 100, &d); if (e_) return e_;

/* ------------------------------------------------------------------------------------------- */

API uint32_t OpenPort(uint8_t portType, const char *cfg, uint32_t *handle)
{
    if (!cfg || !handle || portType > 1) return ERR_PARAMETER;
    char name[256] = "", *end;
    size_t n = strcspn(cfg, ",");
    snprintf(name, sizeof name, "%.*s", (int)n, cfg);
    uint32_t baud = 115200;
    if (cfg[n] == ',' && strncasecmp(name, "TCP", 3) != 0) {
        long v = strtol(cfg + n + 1, &end, 10);
        while (*end == ' ') end++;
        if (v <= 0 || (*end && *end != ',')) return ERR_PORT_OPEN;
        baud = (uint32_t)v;
    }
    const char *spec = getenv("SHDLC_SIM_BUS"), *sensor = getenv("SHDLC_SIM_SENSOR");
    if (!spec) spec = "0=cable,1=gasmeter";
    int phy = parse_sensor(sensor);
    if (phy < 0 || !name[0]) return ERR_PORT_OPEN;
    char key[512];
    snprintf(key, sizeof key, "%s|%s|%s", name, spec, sensor ? sensor : "");

    pthread_mutex_lock(&g_lock);
    sim_bus *bus = NULL;
    int slot = -1, bslot = -1;
    size_t nl = strlen(name);
    for (int i = 0; i < 64; i++) {
        if (g_buses[i] && strncmp(g_buses[i]->key, name, nl) == 0 && g_buses[i]->key[nl] == '|') {
            bslot = i;
            if (strcmp(g_buses[i]->key, key) == 0) bus = g_buses[i];
        }
        if (slot < 0 && !g_ports[i].handle) slot = i;
    }
    for (int i = 0; i < 64 && bslot < 0; i++)
        if (!g_buses[i]) bslot = i;
    if (!bus) {
        bus = make_bus(key, spec, phy);
        if (!bus || bslot < 0 || slot < 0) { pthread_mutex_unlock(&g_lock); free(bus); return ERR_PORT_OPEN; }
        g_buses[bslot] = bus;   /* a bus replaced here stays alive for handles still open on it */
    }
    if (slot < 0) { pthread_mutex_unlock(&g_lock); return ERR_PORT_OPEN; }
    sim_port *p = &g_ports[slot];
    p->handle = g_next_handle++;
    p->bus = bus; p->type = portType; p->baud = baud;
    snprintf(p->cfg, sizeof p->cfg, "%s", cfg);
    *handle = p->handle;
    pthread_mutex_unlock(&g_lock);
    return 0;
}

API uint32_t ClosePort(uint32_t h)
{
    if (h == 0) return 0;
    pthread_mutex_lock(&g_lock);
    sim_port *p = find_port(h);
    if (p) memset(p, 0, sizeof *p);
    pthread_mutex_unlock(&g_lock);
    return p ? 0 : ERR_PORT_HANDLE;
}

API uint32_t GetPortInformation(uint32_t h, uint8_t *type, char *cfg, uint32_t size)
{
    pthread_mutex_lock(&g_lock);
    sim_port *p = find_port(h);
    if (p) { *type = p->type; snprintf(cfg, size, "%s", p->cfg); }
    pthread_mutex_unlock(&g_lock);
    return p ? 0 : ERR_PORT_HANDLE;
}

/* Every call already holds the bus for its whole exchange, so locking only checks the handle. */
API uint32_t LockPort(uint32_t h)
{
    pthread_mutex_lock(&g_lock);
    sim_port *p = find_port(h);
    pthread_mutex_unlock(&g_lock);
    return p ? 0 : ERR_PORT_HANDLE;
}

API uint32_t UnlockPort(uint32_t h) { return LockPort(h); }

API const char *TranslateErrorCode(uint32_t code) { return sim_error_text(code); }

static uint8_t device_command(sim_dev *d, uint8_t cmd, const uint8_t *tx, int ntx, uint8_t *rx, uint8_t *nrx)
{
    *nrx = 0;
    if (d->kind == DEV_GASMETER) return gm_command(d, cmd, tx, ntx, rx, nrx);
    return ST_UNKNOWN_CMD;
}

API uint32_t Transceive(uint32_t h, uint8_t slave, uint32_t timeout, uint8_t cmd, const uint8_t *tx, uint8_t ntx,
                        uint8_t *state, uint8_t *rx, uint8_t *nrx)
{
    sim_dev *d;
    uint32_t e = sim_begin(h, slave, timeout, &d);
    if (e) return e;
    *state = device_command(d, cmd, tx, ntx, rx, nrx);
    return done(d, *state, ntx + *nrx);
}

API uint32_t TransmitBroadcast(uint32_t h, uint8_t cmd, const uint8_t *tx, uint8_t ntx)
{
    sim_bus *b;
    uint32_t e = sim_begin_bus(h, &b);
    if (e) return e;
    for (int i = 0; i < 255; i++) {
        sim_dev *d = b->dev[i];
        if (!d || d->baud != b->baud) continue;
        d->bc_state = device_command(d, cmd, tx, ntx, d->bc_rx, &d->bc_len);
        if (d->bc_state) d->last_error = d->bc_state;
        d->bc_cmd = cmd; d->bc_valid = 1;
    }
    sim_end(b, 0, ntx);
    return 0;
}

API uint32_t GetBroadcastResponse(uint32_t h, uint8_t slave, uint32_t timeout, uint8_t *cmd, uint8_t *state,
                                  uint8_t *rx, uint8_t *nrx)
{
    sim_dev *d;
    uint32_t e = sim_begin(h, slave, timeout, &d);
    if (e) return e;
    if (!d->bc_valid) {
        sim_end(d->bus, 0, 0);
        return ERR_NO_RESPONSE;
    }
    d->bc_valid = 0;
    *cmd = d->bc_cmd; *state = d->bc_state; *nrx = d->bc_len;
    memcpy(rx, d->bc_rx, d->bc_len);
    return done(d, d->bc_state, d->bc_len);
}

API uint32_t GetDeviceInfo(uint32_t h, uint8_t slave, uint32_t timeout, uint8_t type, char *info, uint32_t size)
{
    sim_dev *d;
    uint32_t e = sim_begin(h, slave, timeout, &d);
    if (e) return e;
    if (type > 3) return done(d, ST_OUT_OF_RANGE, 1);
    snprintf(info, size, "%s", d->info[type]);
    return done(d, 0, 1 + (int)strlen(d->info[type]));
}

API uint32_t SetDeviceInfo(uint32_t h, uint8_t slave, uint8_t type, const char *value)
{
    BEGIN(h, slave);
    if (type == 0) return done(d, ST_NO_ACCESS, 1);
    if (type > 3 || !value || strlen(value) >= sizeof d->info[0]) return done(d, ST_OUT_OF_RANGE, 1);
    strcpy(d->info[type], value);
    return done(d, 0, 1 + (int)strlen(value));
}

API uint32_t GetProductSubType(uint32_t h, uint8_t slave, uint8_t *sub)
{
    BEGIN(h, slave);
    *sub = d->subtype;
    return done(d, 0, 1);
}

API uint32_t GetVersionNbr(uint32_t h, uint8_t slave, uint8_t *fwMaj, uint8_t *fwMin, uint8_t *debug,
                           uint8_t *hwMaj, uint8_t *hwMin, uint8_t *prMaj, uint8_t *prMin)
{
    BEGIN(h, slave);
    *fwMaj = d->fw[0]; *fwMin = d->fw[1]; *debug = 0;
    *hwMaj = d->hw[0]; *hwMin = d->hw[1]; *prMaj = d->proto[0]; *prMin = d->proto[1];
    return done(d, 0, 7);
}

API uint32_t GetSystemUpTime(uint32_t h, uint8_t slave, uint32_t *seconds)
{
    BEGIN(h, slave);
    *seconds = (uint32_t)((sim_now() - d->t_power) / 1000000000LL);
    return done(d, 0, 4);
}

API uint32_t GetReplyDelay(uint32_t h, uint8_t slave, uint16_t *delay)
{
    BEGIN(h, slave);
    *delay = d->reply_delay;
    return done(d, 0, 2);
}

API uint32_t SetReplyDelay(uint32_t h, uint8_t slave, uint16_t delay)
{
    BEGIN(h, slave);
    d->reply_delay = delay;
    return done(d, 0, 2);
}

API uint32_t GetDeviceErrorState(uint32_t h, uint8_t slave, uint8_t clear, uint32_t *state, uint8_t *lastError)
{
    BEGIN(h, slave);
    *state = d->last_error ? 1u : 0u;   /* bit 0: a command was refused since the last clear */
    *lastError = d->last_error;
    if (clear) d->last_error = 0;
    return done(d, 0, 6);
}

/* A reset restarts the device: measurements stop, buffers empty, the clock starts again. */
static void restart(sim_dev *d)
{
    d->t_power = sim_now();
    d->bc_valid = 0;
    if (d->kind == DEV_CABLE) {
        sim_stop_measurement(d);
        d->cable.cont.count = d->cable.cont.lost = 0;
        d->cable.cont.n_gen = d->cable.cont.last_read = 0;
        d->cable.cont.auto_complete = 0;
    } else {
        gm_init(d, 1);
    }
}

API uint32_t DeviceReset(uint32_t h, uint8_t slave)
{
    BEGIN(h, slave);
    restart(d);
    return done(d, 0, 0);
}

API uint32_t FactoryReset(uint32_t h, uint8_t slave)
{
    BEGIN(h, slave);
    restart(d);
    uint32_t baud = d->baud;
    dev_defaults(d);
    d->baud = baud;         /* the new baud rate would only apply after the answer */
    if (d->kind == DEV_CABLE) d->cable.init = 0;
    else gm_init(d, 0);
    return done(d, 0, 0);
}

API uint32_t SetDeviceAddress(uint32_t h, uint8_t adrType, uint8_t slave, uint8_t newSlave)
{
    BEGIN(h, slave);
    if (adrType != 0 || newSlave > 254 || (newSlave != slave && d->bus->dev[newSlave])) return done(d, ST_OUT_OF_RANGE, 1);
    d->bus->dev[slave] = NULL;
    d->bus->dev[newSlave] = d;
    d->adr = newSlave;
    return done(d, 0, 1);
}

API uint32_t GetDeviceAddress(uint32_t h, uint8_t slave, uint8_t *adr)
{
    BEGIN(h, slave);
    *adr = d->adr;
    return done(d, 0, 1);
}

API uint32_t GetBaudrate(uint32_t h, uint8_t slave, uint32_t *baud)
{
    BEGIN(h, slave);
    *baud = d->baud;
    return done(d, 0, 4);
}

static int valid_baud(uint32_t b)
{
    static const uint32_t ok[] = { 9600, 19200, 38400, 57600, 115200, 230400, 460800 };
    for (unsigned i = 0; i < sizeof ok / sizeof ok[0]; i++)
        if (ok[i] == b) return 1;
    return 0;
}

static void set_port_baud(uint32_t h, uint32_t baud)
{
    pthread_mutex_lock(&g_lock);
    sim_port *p = find_port(h);
    if (p) p->baud = baud;
    pthread_mutex_unlock(&g_lock);
}

/* adrType 0: one device with answer; 1: broadcast to all (no answer); 2: answer of one device to
 * the preceding broadcast. */
API uint32_t SetBaudrate(uint32_t h, uint8_t adrType, uint8_t slave, uint32_t baud, uint8_t updateDriver)
{
    if (adrType == 1) {
        sim_bus *b;
        uint32_t e = sim_begin_bus(h, &b);
        if (e) return e;
        for (int i = 0; i < 255; i++) {
            sim_dev *d = b->dev[i];
            if (!d || d->baud != b->baud) continue;
            d->bc.err = valid_baud(baud) ? 0 : ST_OUT_OF_RANGE;
            if (!d->bc.err) d->baud = baud;
        }
        sim_end(b, 0, 4);
        if (updateDriver && valid_baud(baud)) set_port_baud(h, baud);
        return 0;
    }
    if (adrType > 2) return ERR_PARAMETER;
    BEGIN(h, slave);
    if (adrType == 2) return done(d, d->bc.err, 0);
    if (!valid_baud(baud)) return done(d, ST_OUT_OF_RANGE, 4);
    uint32_t r = done(d, 0, 4);   /* answers at the old rate, then switches */
    d->baud = baud;
    if (updateDriver) set_port_baud(h, baud);
    return r;
}

API uint32_t GetAccessLevel(uint32_t h, uint8_t slave, uint8_t *level)
{
    BEGIN(h, slave);
    *level = d->access;
    return done(d, 0, 1);
}

API uint32_t GetAccessLevelAdv(uint32_t h, uint8_t slave, uint8_t *level, uint8_t *isVolatile)
{
    BEGIN(h, slave);
    *level = d->access; *isVolatile = d->access_volatile;
    return done(d, 0, 2);
}

API uint32_t SetAccessLevelAdv(uint32_t h, uint8_t slave, uint8_t level, uint8_t isVolatile, uint64_t password)
{
    (void)password;
    BEGIN(h, slave);
    if (level > 3) return done(d, ST_OUT_OF_RANGE, 10);
    d->access = level; d->access_volatile = isVolatile ? 1 : 0;
    return done(d, 0, 10);
}

API uint32_t SetAccessLevel(uint32_t h, uint8_t slave, uint8_t level, uint64_t password)
{
    return SetAccessLevelAdv(h, slave, level, 0, password);
}

typedef uint32_t (*fw_callback)(uint32_t percent);

API uint32_t UpdateFirmware(uint32_t h, uint8_t slave, const char *path, uint32_t mcu, fw_callback cb, uint8_t emergency)
{
    (void)emergency;
    if (!path || mcu > 2) return ERR_PARAMETER;
    char p[1024];
    snprintf(p, sizeof p, "%s", path);
    FILE *f = fopen(p, "r");
    if (!f) {   /* a Windows path: try it with slashes */
        for (char *c = p; *c; c++) if (*c == '\\') *c = '/';
        f = fopen(p, "r");
    }
    if (!f) return ERR_FW_FILE;
    long lines = 0;
    int ok = 1;
    char line[600];
    while (fgets(line, sizeof line, f)) {
        if (line[0] == '\r' || line[0] == '\n') continue;
        if (line[0] != ':') ok = 0;
        lines++;
    }
    fclose(f);
    if (!ok || lines == 0) return ERR_FW_FILE;
    BEGIN(h, slave);
    sim_end(d->bus, 0, 0);
    /* the image goes over the bus in blocks; progress is reported per tenth */
    for (uint32_t pc = 0; pc <= 100; pc += 10) {
        if (cb && cb(pc) != 0) return ERR_FW_ABORTED;
        if (pc < 100) {
            sim_dev *d2;
            uint32_t e = sim_begin(h, slave, 100, &d2);
            if (e) return e;
            sim_end(d2->bus, 0, (int)(lines * 16 / 10));
        }
    }
    sim_dev *d3;
    uint32_t e = sim_begin(h, slave, 100, &d3);
    if (e) return e;
    restart(d3);
    return done(d3, 0, 0);
}
