/* Stand-in for the maker's sensor-cable driver (SensorCableDriver.dll), built as
 * SensorCableDriver.so with soname SensorCableDriver.dll and linked against the ShdlcDriver
 * stand-in, whose simulated bus it shares. It exports the functions SensorCableDllAdapter (Melmevan.SHDLC.SensorCable)
 * declares and acts on a simulated cable with one simulated sensor on its I2C bus, chosen by
 * SHDLC_SIM_SENSOR when the port is opened:
 *   sf04|titan  Titan chip, I2C 0x40, 5 calibration fields in a 0x1000-word EEPROM, ml/min liquid
 *   sf05|atlas  Atlas chip, I2C 0x40, EEPROM 0x3000-0x31FF, unsigned data with offset, sl/min
 *   sf06|eris   Eris chip, I2C 0x08, 2048-word memory, flow / temperature / status words
 *   sdp3x       differential-pressure sensor, I2C 0x21, pressure / temperature / scale factor words
 * The cable's settings are stored and read back; measurements come from time-based signals (flow
 * about 10 ml/min or 12 sl/min, 25 Pa, 23.5 degC, each with a slow sine and noise), generated
 * lazily from the clock into a 512-row buffer; rows that do not fit are counted as lost. The
 * sensor answers only at its own I2C address (SetSensorAddress). */
#define _GNU_SOURCE
#include "sim.h"
#include <math.h>
#include <stdio.h>
#include <string.h>

#define NS 1000000000LL

static double noise(sim_cable *c)    /* xorshift noise in [-1, 1] */
{
    c->noise ^= c->noise << 13; c->noise ^= c->noise >> 7; c->noise ^= c->noise << 17;
    return (double)(c->noise & 0xFFFFFF) / 0x7FFFFF - 1.0;
}

static uint8_t phy_adr(int phy) { return phy == PHY_ERIS ? 0x08 : phy == PHY_SDP3X ? 0x21 : 0x40; }

static void put_text(uint16_t *w, const char *s, int words)    /* two characters per word */
{
    for (int i = 0; i < words; i++) {
        size_t n = strlen(s);
        w[i] = (uint16_t)(((size_t)2 * i < n ? (uint8_t)s[2 * i] : 0) << 8 | ((size_t)2 * i + 1 < n ? (uint8_t)s[2 * i + 1] : 0));
    }
}

/* Titan registers as the project reads them: user register bits 4-6 calibration field, advanced
 * user register bit 1 master hold disabled and bits 9-11 resolution (flow from 9 bit, temperature
 * from 6 bit). The cable's settings follow what is written there and vice versa. */
static void titan_from_regs(sim_cable *c)
{
    c->calib_field = (uint8_t)(c->regs[0] >> 4 & 7);
    c->bus_mode = (uint8_t)(c->regs[1] >> 1 & 1);
    c->resolution = (uint8_t)((c->regs[1] >> 9 & 7) + (c->meas_type == 1 ? 6 : 9));
}

static void titan_to_regs(sim_cable *c)
{
    int r = c->resolution - (c->meas_type == 1 ? 6 : 9);
    c->regs[0] = (uint16_t)((c->regs[0] & ~0x0070) | c->calib_field << 4);
    c->regs[1] = (uint16_t)((c->regs[1] & ~0x0E02) | c->bus_mode << 1 | (r >= 0 && r <= 7 ? r << 9 : c->regs[1] & 0x0E00));
}

/* Power-up state of the cable and its sensor's memory. */
static void setup(sim_dev *d)
{
    sim_cable *c = &d->cable;
    int phy = c->phy;
    memset(c, 0, sizeof *c);
    c->init = 1; c->phy = phy;
    c->sensor_type = (uint8_t)phy; c->resolution = 14; c->sensor_adr = 0x40; c->linearization = 1;
    c->heater_mode = 2;
    c->noise = 0x2545F4914F6CDD1DULL ^ d->adr;
    for (int i = 0; i < 0x1000; i++) c->eeprom[i] = 0xFFFF;
    uint32_t serial = 1234567u + d->adr;
    if (phy == PHY_TITAN) {
        static const uint16_t scale[5] = { 500, 200, 1000, 100, 50 };
        for (int f = 0; f < 5; f++) {
            uint16_t *e = c->eeprom + f * 0x300;
            e[0x2B6] = scale[f]; e[0x2B7] = 0x0845; e[0x2B8] = 0; e[0x2B9] = 0x0A32;
            e[0x2BD] = 10; e[0x2BE] = 0;
            e[0x2C0] = 0x0200; e[0x2C1] = 0x0A00; e[0x2C2] = 0x0000;   /* default user / adv. user registers */
            e[0x2E0] = 0x0000; e[0x2E1] = 0x0000; e[0x2E2] = 0x0000;
            e[0x2E4] = 0; e[0x2E5] = 0; e[0x2E6] = (uint16_t)(serial >> 16); e[0x2E7] = (uint16_t)serial;
            put_text(e + 0x2E8, "SIM-LF-04", 10);
            e[0x2F2] = (uint16_t)(40000 + f); e[0x2F8] = (uint16_t)(f + 1); e[0x2FA] = 0x0000; e[0x2FF] = 0xA5A5;
            for (int s = 0; s < 4; s++) { e[0x2A0 + s * 4] = (uint16_t)(0x1000 + s); e[0x2A1 + s * 4] = (uint16_t)(0x2000 + s); e[0x2A2 + s * 4] = (uint16_t)(0x3000 + s); }
        }
        uint16_t r[7] = { c->eeprom[0x2C0], c->eeprom[0x2C1], c->eeprom[0x2C2], c->eeprom[0x2E0], 0x0A04, c->eeprom[0x2E1], c->eeprom[0x2E2] };
        memcpy(c->regs, r, sizeof r);
        titan_from_regs(c);
    } else if (phy == PHY_ATLAS) {
        uint16_t *e = c->eeprom;   /* index = address - 0x3000 */
        e[0x1E1] = 140; e[0x1E2] = 32000; e[0x1E3] = 0x0148;
        e[0x1FD] = (uint16_t)(serial >> 14 & 0x3FFF); e[0x1FE] = (uint16_t)(serial & 0x3FFF);
        for (int i = 0; i < 20; i++) c->regs[i] = (uint16_t)(0x0100 * i);
        c->regs[19] = 0x0A71;
    } else {
        /* part name: 4 bytes product code, 8 bytes calibration code */
        uint16_t *e = c->eeprom;
        e[0] = phy == PHY_ERIS ? 0x0703 : 0x0301; e[1] = phy == PHY_ERIS ? 0x0200 : 0x0101;
        e[2] = 0x0000; e[3] = 0x1F00; e[4] = (uint16_t)(serial >> 16); e[5] = (uint16_t)serial;
        e[6] = phy == PHY_ERIS ? 500 : 60; e[7] = phy == PHY_ERIS ? 0x0845 : 0x0000;
    }
}

static uint16_t scale_factor(sim_cable *c)
{
    if (c->phy == PHY_TITAN) return c->eeprom[c->calib_field * 0x300 + 0x2B6];
    if (c->phy == PHY_ATLAS) return c->eeprom[0x1E1];
    return c->eeprom[6];
}

static uint16_t flow_unit(sim_cable *c)
{
    if (c->phy == PHY_TITAN) return c->eeprom[c->calib_field * 0x300 + 0x2B7];
    if (c->phy == PHY_ATLAS) return c->eeprom[0x1E3];
    return c->eeprom[7];
}

static uint16_t offset(sim_cable *c)
{
    if (c->phy == PHY_TITAN) return c->eeprom[c->calib_field * 0x300 + 0x2BE];
    return c->phy == PHY_ATLAS ? c->eeprom[0x1E2] : 0;
}

static int64_t conv_ns(sim_cable *c)    /* conversion time of one measurement */
{
    if (c->phy == PHY_ERIS || c->phy == PHY_SDP3X) return 2000000;
    int r = c->resolution < 9 ? 9 : c->resolution > 16 ? 16 : c->resolution;
    return 500000 + 70000LL * (1 << (r - 9));
}

static int16_t clamp16(double v) { return (int16_t)(v > 32767 ? 32767 : v < -32768 ? -32768 : lround(v)); }

/* The three words the sensor delivers at time t (ns, monotonic). */
static void sample(sim_dev *d, int64_t t, int16_t row[3])
{
    sim_cable *c = &d->cable;
    double s = (t - d->t_power) / 1e9, na = c->averaging ? 0.25 : 1.0;
    double temp = 23.5 + 0.3 * sin(2 * M_PI * s / 300) + 0.02 * na * noise(c);
    double flow = (c->phy == PHY_ATLAS ? 12.0 : c->phy == PHY_SDP3X ? 25.0 : 10.0)
                  * (1 + 0.2 * sin(2 * M_PI * s / 20)) + (c->phy == PHY_SDP3X ? 0.1 : 0.05) * na * noise(c);
    if (c->phy == PHY_TITAN && c->heater_mode == 0) flow = 0.05 * noise(c);  /* no heater, no flow signal */
    double value;
    if (c->meas_type == 1 && c->phy == PHY_TITAN)      /* linearized: the field's temperature scale */
        value = c->linearization ? temp * c->eeprom[c->calib_field * 0x300 + 0x2BD] : 8000 + 50 * temp;
    else if (c->meas_type == 1) value = temp * 200;
    else if (c->meas_type == 2) value = (c->voltage ? 2500 : 1650) + 3 * noise(c);   /* ADC0 input, mV */
    else if (!c->linearization && (c->phy == PHY_TITAN || c->phy == PHY_ATLAS))
        value = 16384 + 2000 * sqrt(fabs(flow)) * (flow < 0 ? -1 : 1);             /* raw sensor ticks */
    else value = flow * scale_factor(c);
    if (c->phy == PHY_ATLAS && c->meas_type == 0 && c->linearization) value += offset(c);
    uint16_t v = (uint16_t)(value >= 65535 ? 65535 : value <= -32768 ? -32768 : lround(value));
    if (c->phy == PHY_TITAN && c->meas_type == 0 && c->resolution >= 9)
        v &= (uint16_t)(0xFFFF << (16 - c->resolution));                          /* flow resolution in bits */
    row[0] = (int16_t)v;
    row[1] = clamp16(temp * 200);
    row[2] = c->phy == PHY_SDP3X ? (int16_t)scale_factor(c) : 0;   /* SDP: scale factor word, else status */
}

/* Generates the continuous samples that are due by now. */
static void advance(sim_dev *d, int64_t now)
{
    sim_cable *c = &d->cable;
    if (!c->cont.running) return;
    int64_t end = c->cont.stop_at && c->cont.stop_at < now ? c->cont.stop_at : now;
    uint64_t due = end > c->cont.t_start ? (uint64_t)((end - c->cont.t_start) / c->cont.period_ns) : 0;
    if (due > c->cont.n_gen + RING_ROWS) {      /* more than the buffer holds: the oldest are lost */
        c->cont.lost += (uint32_t)(due - RING_ROWS - c->cont.n_gen);
        c->cont.n_gen = due - RING_ROWS;
    }
    for (; c->cont.n_gen < due; c->cont.n_gen++) {
        int16_t row[3];
        sample(d, c->cont.t_start + (int64_t)(c->cont.n_gen + 1) * c->cont.period_ns, row);
        if (c->cont.count == RING_ROWS) { c->cont.head = (c->cont.head + 1) % RING_ROWS; c->cont.count--; c->cont.lost++; }
        memcpy(c->cont.ring[(c->cont.head + c->cont.count++) % RING_ROWS], row, sizeof row);
        memcpy(c->cont.last, row, sizeof row);
        if (c->tot_on && c->meas_type == 0)
            c->tot_value += (c->phy == PHY_ATLAS ? (uint16_t)row[0] : row[0]) - offset(c);
    }
    if (c->cont.stop_at && now >= c->cont.stop_at) { c->cont.running = 0; c->cont.stop_at = 0; c->cont.auto_complete = 1; }
}

static uint32_t sensor_ok(sim_cable *c) { return c->sensor_adr == phy_adr(c->phy) ? 0 : ERR_SENSOR_NACK; }

static int busy(sim_cable *c, int64_t now) { return c->cont.running || (c->single.started && now < c->single.ready_at); }

static uint32_t fin(sim_dev *d, uint32_t err, int nbytes)
{
    if (err && err < 0x100) d->last_error = (uint8_t)err;
    sim_end(d->bus, d->reply_delay, nbytes);
    return err;
}

/* Opens a call to one cable: devices that are no cable refuse the command. */
static uint32_t open_cable(uint32_t h, uint8_t a, sim_dev **dp, sim_cable **cp)
{
    uint32_t e = sim_begin(h, a, 100, dp);
    if (e) return e;
    if ((*dp)->kind != DEV_CABLE) return fin(*dp, ST_UNKNOWN_CMD, 0);
    if (!(*dp)->cable.init) setup(*dp);
    advance(*dp, sim_now());
    *cp = &(*dp)->cable;
    return 0;
}

#define CABLE(h, a) sim_dev *d; sim_cable *c; { uint32_t e_ = open_cable(h, a, &d, &c); if (e_) return e_; }

/* Calls with an address type: 0 one cable, 1 broadcast to all cables (no answer, the result of
 * each is kept), 2 fetch that kept result from one cable. */
typedef struct { uint32_t a[3]; sim_reply r; } op_t;
typedef uint32_t (*op_fn)(sim_dev *d, sim_cable *c, op_t *o);

static uint32_t run(uint32_t h, uint8_t at, uint8_t slave, op_fn fn, op_t *o, int nbytes)
{
    if (at == 1) {
        sim_bus *b;
        uint32_t e = sim_begin_bus(h, &b);
        if (e) return e;
        for (int i = 0; i < 255; i++) {
            sim_dev *d = b->dev[i];
            if (!d || d->kind != DEV_CABLE || d->baud != b->baud) continue;
            if (!d->cable.init) setup(d);
            advance(d, sim_now());
            op_t oc = *o;
            memset(&oc.r, 0, sizeof oc.r);
            oc.r.err = fn(d, &d->cable, &oc);
            d->bc = oc.r;
        }
        sim_end(b, 0, nbytes);
        return 0;
    }
    if (at > 2) return ERR_PARAMETER;
    CABLE(h, slave);
    if (at == 2) o->r = d->bc;
    else o->r.err = fn(d, c, o);
    (void)c;
    return fin(d, o->r.err, nbytes + 2 * o->r.n);
}

/* ---- cable settings ------------------------------------------------------------------------ */

#define GET8(name, field) API uint32_t name(uint32_t h, uint8_t a, uint8_t *v) { CABLE(h, a); *v = c->field; return fin(d, 0, 1); }
#define SET8(name, field, max) API uint32_t name(uint32_t h, uint8_t a, uint8_t v) { CABLE(h, a); \
        if (v > (max)) return fin(d, ST_OUT_OF_RANGE, 1); \
        c->field = v; return fin(d, 0, 1); }

GET8(GetSensorType, sensor_type)
API uint32_t SetSensorType(uint32_t h, uint8_t a, uint8_t v) { CABLE(h, a); c->sensor_type = v; return fin(d, 0, 1); }
GET8(GetTermination, termination)
SET8(SetTermination, termination, 1)
GET8(GetSensorVoltage, voltage)
SET8(SetSensorVoltage, voltage, 1)
GET8(GetResolution, resolution)
GET8(GetSensorAddress, sensor_adr)
SET8(SetSensorAddress, sensor_adr, 127)
GET8(GetMeasurementType, meas_type)
SET8(SetMeasurementType, meas_type, 2)
GET8(GetLinearization, linearization)
SET8(SetLinearization, linearization, 1)
GET8(GetTotalizatorStatus, tot_on)
GET8(GetAveraging, averaging)
SET8(SetAveraging, averaging, 1)
GET8(GetFactorySettings, factory_settings)
SET8(SetFactorySettings, factory_settings, 3)
GET8(GetHeaterMode, heater_mode)
SET8(SetHeaterMode, heater_mode, 2)
GET8(GetBusMode, bus_mode)
API uint32_t SetBusMode(uint32_t h, uint8_t a, uint8_t v)
{
    CABLE(h, a);
    if (v > 1) return fin(d, ST_OUT_OF_RANGE, 1);
    c->bus_mode = v;
    if (c->phy == PHY_TITAN) titan_to_regs(c);
    return fin(d, 0, 1);
}
GET8(GetCalibField, calib_field)

API uint32_t SetCalibField(uint32_t h, uint8_t a, uint8_t v)
{
    CABLE(h, a);
    if (v > 4 || (c->phy == PHY_TITAN && c->eeprom[v * 0x300 + 0x2F8] == 0xFFFF)) return fin(d, ST_OUT_OF_RANGE, 1);
    c->calib_field = v;
    if (c->phy == PHY_TITAN) titan_to_regs(c);
    return fin(d, 0, 1);
}

API uint32_t SetResolution(uint32_t h, uint8_t a, uint8_t v)
{
    CABLE(h, a);
    if (v < 6 || v > 16) return fin(d, ST_OUT_OF_RANGE, 1);
    c->resolution = v;
    if (c->phy == PHY_TITAN) titan_to_regs(c);
    return fin(d, 0, 1);
}

API uint32_t MeasureSensorVoltage(uint32_t h, uint8_t a, float *v)
{
    CABLE(h, a);
    *v = (float)((c->voltage ? 5.0 : 3.3) + 0.01 * noise(c));
    return fin(d, 0, 4);
}

API uint32_t GetReplyDelay(uint32_t h, uint8_t a, uint16_t *v) { CABLE(h, a); (void)c; *v = d->reply_delay; return fin(d, 0, 2); }
API uint32_t SetReplyDelay(uint32_t h, uint8_t a, uint16_t v) { CABLE(h, a); (void)c; d->reply_delay = v; return fin(d, 0, 2); }
API uint32_t GetI2cDelay(uint32_t h, uint8_t a, int16_t *v) { CABLE(h, a); *v = c->i2c_delay; return fin(d, 0, 2); }
API uint32_t SetI2cDelay(uint32_t h, uint8_t a, int16_t v) { CABLE(h, a); c->i2c_delay = v; return fin(d, 0, 2); }

API uint32_t GetSensorStatus(uint32_t h, uint8_t a, uint8_t *v)
{
    CABLE(h, a);
    int64_t now = sim_now();
    *v = (uint8_t)((busy(c, now) ? 1 : 0) | (c->cont.running ? 2 : 0) | (c->cont.running && c->cont.stop_at ? 4 : 0)
                   | (c->cont.auto_complete ? 8 : 0));
    return fin(d, 0, 1);
}

API const char *TranslateErrorCode(uint32_t code) { return sim_error_text(code); }

API uint32_t ReadUserData(uint32_t h, uint8_t a, uint8_t block, uint8_t *data)
{
    CABLE(h, a);
    if (block >= 16) return fin(d, ST_OUT_OF_RANGE, 1);
    memcpy(data, c->user_data[block], 20);
    return fin(d, 0, 21);
}

API uint32_t WriteUserData(uint32_t h, uint8_t a, uint8_t block, const uint8_t *data)
{
    CABLE(h, a);
    if (block >= 16) return fin(d, ST_OUT_OF_RANGE, 21);
    memcpy(c->user_data[block], data, 20);
    return fin(d, 0, 21);
}

API uint32_t DeviceSelftest(uint32_t h, uint8_t a, uint16_t *result)
{
    CABLE(h, a);
    *result = sensor_ok(c) ? 1 : 0;     /* bit 0: sensor does not answer */
    return fin(d, 0, 2);
}

API uint32_t GetAutoStart(uint32_t h, uint8_t a, uint8_t *n, uint8_t *data)
{
    CABLE(h, a);
    *n = c->autostart_n;
    memcpy(data, c->autostart, 100);
    return fin(d, 0, 101);
}

API uint32_t SetAutoStart(uint32_t h, uint8_t a, uint8_t n, const uint8_t *data, uint8_t len)
{
    CABLE(h, a);
    if (len > 100) return fin(d, ST_OUT_OF_RANGE, 2);
    c->autostart_n = n;
    memset(c->autostart, 0, 100);
    memcpy(c->autostart, data, len);
    return fin(d, 0, 2 + len);
}

API uint32_t ScanI2cAddress(uint32_t h, uint8_t a, uint8_t mode, uint8_t *adrs, uint8_t *count)
{
    CABLE(h, a);
    if (mode > 2) return fin(d, ST_OUT_OF_RANGE, 1);
    int lo = mode ? 8 : 0, hi = mode ? 119 : 127;
    *count = 0;
    for (int i = lo; i <= hi; i++)          /* one sensor on the bus */
        if (i == phy_adr(c->phy)) { adrs[(*count)++] = (uint8_t)i; if (mode == 2) break; }
    return fin(d, 0, 2 + *count + (hi - lo) / 4);
}

static uint8_t crc8(const uint8_t *p, int n)   /* CRC-8, polynomial 0x31, init 0xFF */
{
    uint8_t crc = 0xFF;
    for (int i = 0; i < n; i++) {
        crc ^= p[i];
        for (int b = 0; b < 8; b++) crc = (uint8_t)(crc & 0x80 ? crc << 1 ^ 0x31 : crc << 1);
    }
    return crc;
}

/* Raw I2C: the sensor answers with its current words, each followed by its CRC. */
API uint32_t I2cTransceive(uint32_t h, uint8_t a, uint8_t i2cAdr, uint8_t ntx, uint8_t nrx, uint16_t timeout,
                           const uint8_t *tx, uint8_t *rx)
{
    (void)tx; (void)timeout;
    CABLE(h, a);
    if (nrx > 200) return fin(d, ST_OUT_OF_RANGE, ntx);
    if (i2cAdr != phy_adr(c->phy)) return fin(d, ERR_SENSOR_NACK, ntx);
    int16_t row[3];
    sample(d, sim_now(), row);
    for (int i = 0; i < nrx; i++) {
        int w = (i / 3) % 3;
        uint8_t b[2] = { (uint8_t)((uint16_t)row[w] >> 8), (uint8_t)row[w] };
        rx[i] = i % 3 < 2 ? b[i % 3] : crc8(b, 2);
    }
    return fin(d, 0, ntx + nrx);
}

/* ---- sensor identity and memory ------------------------------------------------------------ */

API uint32_t GetFlowUnitString(uint32_t h, uint8_t a, char *s, uint32_t size)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (e) return fin(d, e, 0);
    static const char *vol[16] = { "", "", "", "nl", "ul", "ml", "cl", "dl", "l", "", "hl", "kl", "Ml", "Gl", "", "" };
    static const char *tim[16] = { "", "us", "ms", "s", "min", "h", "day", "", "", "", "", "", "", "", "", "" };
    uint16_t u = flow_unit(c);
    int cond = u >> 8 & 0x1F;
    if (c->phy == PHY_SDP3X) snprintf(s, size, "Pa");
    else snprintf(s, size, "%s%s/%s", cond >= 1 && cond <= 3 ? "s" : cond == 0 ? "n" : "", vol[u & 15], tim[u >> 4 & 15]);
    return fin(d, 0, (int)strlen(s));
}

API uint32_t GetScaleFactor(uint32_t h, uint8_t a, uint16_t *v)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e) *v = scale_factor(c);
    return fin(d, e, 2);
}

API uint32_t GetScaleFactorAndUnit(uint32_t h, uint8_t a, uint16_t cmd, uint16_t *scale, uint16_t *unit, uint16_t *crc)
{
    (void)cmd;
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e) { *scale = scale_factor(c); *unit = flow_unit(c); *crc = 0; }
    return fin(d, e, 8);
}

API uint32_t GetFlowUnit(uint32_t h, uint8_t a, uint16_t *v)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e) *v = flow_unit(c);
    return fin(d, e, 2);
}

API uint32_t GetOffset(uint32_t h, uint8_t a, uint16_t *v)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e) *v = offset(c);
    return fin(d, e, 2);
}

API uint32_t GetMeasurementDataType(uint32_t h, uint8_t a, uint8_t *v)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e) *v = c->phy == PHY_ATLAS ? 1 : c->phy == PHY_TITAN ? (c->eeprom[c->calib_field * 0x300 + 0x2B8] != 0) : 0;
    return fin(d, e, 1);
}

static void part_name(sim_cable *c, char *s, size_t size)
{
    if (c->phy == PHY_TITAN) {          /* article code from the active field */
        char t[21] = "";
        for (int i = 0; i < 10; i++) { t[2 * i] = (char)(c->eeprom[c->calib_field * 0x300 + 0x2E8 + i] >> 8); t[2 * i + 1] = (char)c->eeprom[c->calib_field * 0x300 + 0x2E8 + i]; }
        snprintf(s, size, "%s", t);
    } else if (c->phy == PHY_ATLAS) snprintf(s, size, "SIM-GF-05");
    else snprintf(s, size, "%04X%04X%04X%04X%04X%04X", c->eeprom[0], c->eeprom[1], c->eeprom[2], c->eeprom[3], c->eeprom[4], c->eeprom[5]);
}

API uint32_t GetSensorPartName(uint32_t h, uint8_t a, char *s, uint32_t size)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e) part_name(c, s, size);
    return fin(d, e, e ? 0 : (int)strlen(s));
}

API uint32_t GetSensorItemNumber(uint32_t h, uint8_t a, char *s, uint32_t size)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e) {
        if (c->phy == PHY_ERIS || c->phy == PHY_SDP3X) snprintf(s, size, c->phy == PHY_ERIS ? "SIM-LF-06" : "SIM-DP-3X");
        else part_name(c, s, size);
    }
    return fin(d, e, e ? 0 : (int)strlen(s));
}

API uint32_t GetSensorSerialNumber(uint32_t h, uint8_t a, uint32_t *v)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e) {
        if (c->phy == PHY_TITAN) *v = (uint32_t)c->eeprom[0x2E6] << 16 | c->eeprom[0x2E7];
        else if (c->phy == PHY_ATLAS) *v = (uint32_t)(c->eeprom[0x1FD] & 0x3FFF) << 14 | (c->eeprom[0x1FE] & 0x3FFF);
        else *v = (uint32_t)c->eeprom[4] << 16 | c->eeprom[5];
    }
    return fin(d, e, 4);
}

/* Word index of a sensor memory address, -1 outside the chip's memory. */
static int mem_index(sim_cable *c, uint32_t adr)
{
    if (c->phy == PHY_TITAN) return adr < 0x1000 ? (int)adr : -1;
    if (c->phy == PHY_ATLAS) return adr >= 0x3000 && adr < 0x3200 ? (int)(adr - 0x3000) : -1;
    return adr < 2048 ? (int)adr : -1;
}

API uint32_t ReadSensorEeprom(uint32_t h, uint8_t a, uint16_t adr, uint16_t *v)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    int i = mem_index(c, adr);
    if (!e && i < 0) e = ST_OUT_OF_RANGE;
    if (!e) *v = c->eeprom[i];
    return fin(d, e, 4);
}

API uint32_t WriteSensorEeprom(uint32_t h, uint8_t a, uint16_t adr, uint16_t v)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    int i = mem_index(c, adr);
    if (!e && i < 0) e = ST_OUT_OF_RANGE;
    if (!e) c->eeprom[i] = v;
    return fin(d, e, 4);
}

API uint32_t MemReadData16(uint32_t h, uint8_t a, uint8_t memType, uint16_t start, uint16_t n, uint16_t *data)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e && (memType != 2 || mem_index(c, start) < 0 || (n && mem_index(c, (uint32_t)start + n - 1) < 0))) e = ST_OUT_OF_RANGE;
    if (!e) memcpy(data, c->eeprom + mem_index(c, start), (size_t)n * 2);
    return fin(d, e, 5 + (e ? 0 : 2 * n));
}

API uint32_t ReadSensorRegister(uint32_t h, uint8_t a, uint8_t reg, uint16_t *v)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    int n = c->phy == PHY_TITAN ? 7 : c->phy == PHY_ATLAS ? 20 : 0;
    if (!e && reg >= n) e = ST_OUT_OF_RANGE;
    if (!e) {
        *v = c->regs[reg];
        if (c->phy == PHY_ATLAS && (reg == 14 || reg == 15)) {   /* flow and temperature registers: live */
            int16_t row[3];
            sample(d, sim_now(), row);
            *v = reg == 14 ? (uint16_t)row[0] : (uint16_t)row[1];
        }
    }
    return fin(d, e, 3);
}

API uint32_t WriteSensorRegister(uint32_t h, uint8_t a, uint8_t reg, uint16_t v)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    int n = c->phy == PHY_TITAN ? 7 : c->phy == PHY_ATLAS ? 20 : 0;
    if (!e && reg >= n) e = ST_OUT_OF_RANGE;
    if (!e) c->regs[reg] = v;
    if (!e && c->phy == PHY_TITAN) titan_from_regs(c);
    return fin(d, e, 3);
}

API uint32_t SensorSoftReset(uint32_t h, uint8_t a)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e) {
        sim_stop_measurement(d);
        c->backdoor = 0;
        if (c->phy == PHY_TITAN) {      /* registers reload their defaults from the EEPROM */
            uint16_t *f = c->eeprom;     /* default registers at 0x2C0-0x2C2 / 0x2E0-0x2E2 */
            c->regs[0] = f[0x2C0]; c->regs[1] = f[0x2C1]; c->regs[2] = f[0x2C2];
            c->regs[3] = f[0x2E0]; c->regs[5] = f[0x2E1]; c->regs[6] = f[0x2E2];
            titan_from_regs(c);
        }
    }
    return fin(d, e, 0);
}

API uint32_t EnterSensorBackdoor(uint32_t h, uint8_t a)
{
    CABLE(h, a);
    uint32_t e = sensor_ok(c);
    if (!e) c->backdoor = 1;
    return fin(d, e, 0);
}

API uint32_t GetAdvancedMeasurementConfigurations(uint32_t h, uint8_t a, uint16_t *cfg)
{
    CABLE(h, a);
    memcpy(cfg, c->adv_cfg, sizeof c->adv_cfg);
    return fin(d, 0, 38);
}

API uint32_t SetAdvancedMeasurementConfigurations(uint32_t h, uint8_t a, const uint16_t *cfg)
{
    CABLE(h, a);
    memcpy(c->adv_cfg, cfg, sizeof c->adv_cfg);
    return fin(d, 0, 38);
}

/* ---- measurements -------------------------------------------------------------------------- */

static uint32_t start_cont(sim_dev *d, sim_cable *c, uint16_t interval, uint16_t command, int64_t duration_ns)
{
    uint32_t e = sensor_ok(c);
    if (e) return e;
    int64_t now = sim_now(), p = (int64_t)interval * 1000000LL, conv = conv_ns(c);
    c->cont.running = 1; c->cont.interval = interval; c->cont.command = command;
    c->cont.t_start = now; c->cont.period_ns = p > conv ? p : conv;
    c->cont.stop_at = duration_ns ? now + duration_ns : 0;
    c->cont.n_gen = c->cont.last_read = 0;
    c->cont.count = c->cont.lost = 0;
    c->cont.auto_complete = 0;
    c->single.started = 0;
    (void)d;
    return 0;
}

static uint32_t op_start(sim_dev *d, sim_cable *c, op_t *o)
{
    if (o->a[1] != 0xFFFF) {    /* with resolution */
        if (o->a[1] < 6 || o->a[1] > 16) return ST_OUT_OF_RANGE;
        c->resolution = (uint8_t)o->a[1];
        if (c->phy == PHY_TITAN) titan_to_regs(c);
    }
    return start_cont(d, c, (uint16_t)o->a[0], (uint16_t)o->a[2], 0);
}

static uint32_t op_trigger(sim_dev *d, sim_cable *c, op_t *o) { (void)o; return start_cont(d, c, c->cont.interval, c->cont.command, 0); }

#define START(h, at, a, interval, res, cmd) do { op_t o = { { interval, res, cmd } }; return run(h, at, a, op_start, &o, 6); } while (0)

API uint32_t StartContinuousMeasurement(uint32_t h, uint8_t at, uint8_t a, uint16_t iv) { START(h, at, a, iv, 0xFFFF, 0); }
API uint32_t StartContMeasurementWithResolution(uint32_t h, uint8_t at, uint8_t a, uint16_t iv, uint8_t res) { START(h, at, a, iv, res, 0); }
API uint32_t StartContMeasurementWithCommand(uint32_t h, uint8_t at, uint8_t a, uint16_t iv, uint16_t cmd) { START(h, at, a, iv, 0xFFFF, cmd); }
API uint32_t StartContMeasurementWithCommandAdv(uint32_t h, uint8_t at, uint8_t a, uint16_t iv, uint16_t cmd, uint16_t pw) { (void)pw; START(h, at, a, iv, 0xFFFF, cmd); }
API uint32_t StartContMeasurementWithParameter(uint32_t h, uint8_t at, uint8_t a, uint16_t iv, uint16_t cmd, const uint8_t *p, uint8_t n) { (void)p; (void)n; START(h, at, a, iv, 0xFFFF, cmd); }
API uint32_t StartContMeasurementWithParameterAdv(uint32_t h, uint8_t at, uint8_t a, uint16_t iv, uint16_t cmd, const uint8_t *p, uint8_t n, uint16_t pw) { (void)p; (void)n; (void)pw; START(h, at, a, iv, 0xFFFF, cmd); }

API uint32_t TriggerContinuousMeasurement(uint32_t h, uint8_t at, uint8_t a)
{
    op_t o = { { 0 } };
    return run(h, at, a, op_trigger, &o, 0);
}

API uint32_t StartAutoDetectionMeasurement(uint32_t h, uint8_t a, uint16_t trigger, uint32_t durationMs, uint8_t powerMode,
                                           uint16_t searchIv, uint8_t searchRes, uint16_t measIv, uint8_t measRes, uint16_t confirmMs)
{
    (void)trigger; (void)powerMode; (void)searchIv; (void)searchRes; (void)confirmMs;
    CABLE(h, a);
    if (measRes < 9 || measRes > 16 || durationMs == 0) return fin(d, ST_OUT_OF_RANGE, 16);
    c->resolution = measRes;
    return fin(d, start_cont(d, c, measIv, 0, (int64_t)durationMs * 1000000LL), 16);
}

API uint32_t StartStandardAutoDetectionMeasurement(uint32_t h, uint8_t a, uint16_t trigger, uint32_t durationMs)
{
    (void)trigger;
    CABLE(h, a);
    if (durationMs == 0) return fin(d, ST_OUT_OF_RANGE, 6);
    return fin(d, start_cont(d, c, 10, 0, (int64_t)durationMs * 1000000LL), 6);
}

API uint32_t GetContinuousMeasurementStatus(uint32_t h, uint8_t a, uint8_t *running, uint16_t *interval)
{
    CABLE(h, a);
    *running = (uint8_t)c->cont.running; *interval = c->cont.interval;
    return fin(d, 0, 3);
}

static uint32_t op_stop(sim_dev *d, sim_cable *c, op_t *o) { (void)c; (void)o; sim_stop_measurement(d); return 0; }

API uint32_t StopContinuousMeasurement(uint32_t h, uint8_t at, uint8_t a)
{
    op_t o = { { 0 } };
    return run(h, at, a, op_stop, &o, 0);
}

API uint32_t StopContinuousMeasurementWithCommand(uint32_t h, uint8_t at, uint8_t a, uint16_t cmd)
{
    op_t o = { { cmd } };
    return run(h, at, a, op_stop, &o, 2);
}

static uint32_t op_single(sim_dev *d, sim_cable *c, op_t *o)
{
    (void)o; (void)d;
    uint32_t e = sensor_ok(c);
    if (e) return e;
    c->single.started = 1; c->single.have = 0;
    c->single.ready_at = sim_now() + conv_ns(c);
    return 0;
}

API uint32_t StartSingleMeasurement(uint32_t h, uint8_t at, uint8_t a)
{
    op_t o = { { 0 } };
    return run(h, at, a, op_single, &o, 0);
}

/* The result of a single measurement, taken when its conversion ends. */
static uint32_t single_row(sim_dev *d, sim_cable *c)
{
    if (!c->single.started) return ERR_NO_SINGLE;
    if (sim_now() < c->single.ready_at) return ERR_BUSY;
    if (!c->single.have) {
        double s = (c->single.ready_at - d->t_power) / 1e9;
        sample(d, c->single.ready_at, c->single.row);
        c->single.aux = (float)(c->sensor_type == 4 ? 1013.25 + 0.5 * sin(2 * M_PI * s / 600) + 0.05 * noise(c)   /* pressure, hPa */
                                                    : 45.0 + 5.0 * sin(2 * M_PI * s / 600) + 0.1 * noise(c));     /* humidity, % */
        c->single.have = 1;
    }
    return 0;
}

API uint32_t GetSingleMeasurementSigned(uint32_t h, uint8_t a, int16_t *v)
{
    CABLE(h, a);
    uint32_t e = single_row(d, c);
    if (!e) *v = c->single.row[0];
    return fin(d, e, 2);
}

API uint32_t GetSingleMeasurementUnsigned(uint32_t h, uint8_t a, uint16_t *v)
{
    return GetSingleMeasurementSigned(h, a, (int16_t *)v);
}

API uint32_t GetSingleTempAndHumi(uint32_t h, uint8_t a, float *t, float *rh)
{
    CABLE(h, a);
    uint32_t e = single_row(d, c);
    if (!e) { *t = (float)(c->single.row[1] / 200.0); *rh = c->single.aux; }
    return fin(d, e, 8);
}

/* last sample: o->a[0] 1 = mark it read, o->a[1] 1 = only a sample not read before */
static uint32_t op_last(sim_dev *d, sim_cable *c, op_t *o)
{
    (void)d;
    if (c->cont.n_gen == 0 || (o->a[1] && c->cont.n_gen == c->cont.last_read)) return ERR_BUSY;
    if (o->a[0]) c->cont.last_read = c->cont.n_gen;
    for (int i = 0; i < 3; i++) o->r.v[i] = c->cont.last[i];
    return 0;
}

static uint32_t last(uint32_t h, uint8_t at, uint8_t a, int consume, int64_t *v)
{
    op_t o = { { (uint32_t)consume, (uint32_t)consume } };
    uint32_t e = run(h, at, a, op_last, &o, 2);
    if (!e && at != 1) memcpy(v, o.r.v, sizeof o.r.v[0] * 3);
    return e;
}

API uint32_t GetLastMeasurementSigned(uint32_t h, uint8_t at, uint8_t a, int16_t *v) { int64_t r[3] = { 0 }; uint32_t e = last(h, at, a, 1, r); *v = (int16_t)r[0]; return e; }
API uint32_t GetLastMeasurementUnsigned(uint32_t h, uint8_t at, uint8_t a, uint16_t *v) { int64_t r[3] = { 0 }; uint32_t e = last(h, at, a, 1, r); *v = (uint16_t)r[0]; return e; }
API uint32_t GetLastMeasurementWithoutClearSigned(uint32_t h, uint8_t at, uint8_t a, int16_t *v) { int64_t r[3] = { 0 }; uint32_t e = last(h, at, a, 0, r); *v = (int16_t)r[0]; return e; }
API uint32_t GetLastMeasurementWithoutClearUnsigned(uint32_t h, uint8_t at, uint8_t a, uint16_t *v) { int64_t r[3] = { 0 }; uint32_t e = last(h, at, a, 0, r); *v = (uint16_t)r[0]; return e; }

API uint32_t GetLastMeasurementAllChannels(uint32_t h, uint8_t at, uint8_t a, uint8_t option, int16_t *values)
{
    (void)option;
    int64_t r[3] = { 0 };
    uint32_t e = last(h, at, a, 1, r);
    for (int i = 0; i < 3; i++) values[i] = (int16_t)r[i];
    return e;
}

/* rows of the buffer: o->a[0] 1 = all three words of each row (interlaced), 0 = first word only */
static uint32_t op_buffer(sim_dev *d, sim_cable *c, op_t *o)
{
    (void)d;
    int words = o->a[0] ? 3 : 1, rows = (int)c->cont.count < 127 / words ? (int)c->cont.count : 127 / words;
    for (int i = 0; i < rows; i++, c->cont.head = (c->cont.head + 1) % RING_ROWS, c->cont.count--)
        memcpy(o->r.buf + i * words, c->cont.ring[c->cont.head], sizeof(int16_t) * words);
    o->r.n = (uint8_t)(rows * words);
    o->r.v[0] = c->cont.lost; o->r.v[1] = c->cont.count * words; o->r.v[2] = words;
    c->cont.lost = 0;
    return 0;
}

static uint32_t buffer(uint32_t h, uint8_t at, uint8_t a, int interlaced, int16_t *buf, uint8_t *count, int64_t *info)
{
    op_t o = { { (uint32_t)interlaced } };
    uint32_t e = run(h, at, a, op_buffer, &o, 1);
    *count = at == 1 ? 0 : o.r.n;
    if (at != 1) { memcpy(buf, o.r.buf, sizeof(int16_t) * o.r.n); memcpy(info, o.r.v, sizeof o.r.v[0] * 3); }
    return e;
}

API uint32_t GetMeasurementBufferSigned(uint32_t h, uint8_t at, uint8_t a, int16_t *buf, uint8_t *n) { int64_t i[3]; return buffer(h, at, a, 0, buf, n, i); }
API uint32_t GetMeasurementBufferUnsigned(uint32_t h, uint8_t at, uint8_t a, uint16_t *buf, uint8_t *n) { int64_t i[3]; return buffer(h, at, a, 0, (int16_t *)buf, n, i); }
API uint32_t GetExtendedBufferSigned(uint32_t h, uint8_t at, uint8_t a, int16_t *buf, uint8_t *n) { int64_t i[3]; return buffer(h, at, a, 0, buf, n, i); }
API uint32_t GetExtendedBufferUnsigned(uint32_t h, uint8_t at, uint8_t a, uint16_t *buf, uint8_t *n) { int64_t i[3]; return buffer(h, at, a, 0, (int16_t *)buf, n, i); }

API uint32_t GetInterlacedBufferSigned(uint32_t h, uint8_t at, uint8_t a, int16_t *buf, uint8_t *n, uint32_t *lost,
                                       uint16_t *remaining, uint16_t *channels)
{
    int64_t i[3] = { 0 };
    uint32_t e = buffer(h, at, a, 1, buf, n, i);
    *lost = (uint32_t)i[0]; *remaining = (uint16_t)i[1]; *channels = (uint16_t)i[2];
    return e;
}

static uint32_t op_size(sim_dev *d, sim_cable *c, op_t *o) { (void)d; o->r.v[0] = c->cont.count; return 0; }

API uint32_t GetExtendedBufferSize(uint32_t h, uint8_t at, uint8_t a, uint32_t *size)
{
    op_t o = { { 0 } };
    uint32_t e = run(h, at, a, op_size, &o, 4);
    *size = at == 1 ? 0 : (uint32_t)o.r.v[0];
    return e;
}

static uint32_t op_clear(sim_dev *d, sim_cable *c, op_t *o) { (void)d; (void)o; c->cont.count = c->cont.lost = 0; return 0; }

API uint32_t ClearBuffer(uint32_t h, uint8_t at, uint8_t a)
{
    op_t o = { { 0 } };
    return run(h, at, a, op_clear, &o, 0);
}

/* ---- totalizer ----------------------------------------------------------------------------- */

static uint32_t op_tot(sim_dev *d, sim_cable *c, op_t *o)
{
    (void)d;
    if (o->a[0] == 0) c->tot_on = o->a[1] ? 1 : 0;          /* set status */
    else if (o->a[0] == 1) c->tot_value = 0;                 /* reset */
    else o->r.v[0] = c->tot_value;                           /* read */
    return 0;
}

API uint32_t SetTotalizatorStatus(uint32_t h, uint8_t at, uint8_t a, uint8_t on)
{
    op_t o = { { 0, on } };
    return run(h, at, a, op_tot, &o, 1);
}

API uint32_t ResetTotalizator(uint32_t h, uint8_t at, uint8_t a)
{
    op_t o = { { 1 } };
    return run(h, at, a, op_tot, &o, 0);
}

API uint32_t GetTotalizatorValue(uint32_t h, uint8_t at, uint8_t a, int64_t *v)
{
    op_t o = { { 2 } };
    uint32_t e = run(h, at, a, op_tot, &o, 8);
    *v = at == 1 ? 0 : o.r.v[0];
    return e;
}
