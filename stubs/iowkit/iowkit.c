/*
 * Stand-in for iowkit.dll, the library of the IO-Warrior USB I2C stick, built as libiowkit.so.
 * Neither the library nor the stick nor the sensors exist here, so this file plays the stick and one
 * sensor plugged into it. It works at the level of the 8-byte reports that
 * SensorViewer/src/ComHwIoWarrior.cs exchanges on pipe 1: mode enable (01), I2C write (02) and
 * read (03) reports with ACK/NAK, and Sensibus mode. It exports exactly the functions that file
 * imports, with uint32_t handles, uint64_t lengths and int for the marshalled bool results.
 *
 * IOWKIT_SENSOR is read when the device is opened. It names the plugged-in sensor by its
 * AppProductType name (Sdp600Series, Sfm4100Series, LiquidFlowSensor_SF04, Atlas, Sht2x, Sts21,
 * Sht1x7x, Sht3x, Sts3x, Shtc1, Stsc1, AdcAds1100, CO2SensorModule) or by Ariel. Unset or unknown,
 * no sensor answers and every address is NAKed. NoStick means no stick is plugged in, so
 * IowKitOpenDevice returns 0. A sensor keeps its registers, EEPROM and limits while it stays
 * plugged in, that is until a device is opened with another name.
 * Each sensor answers its datasheet address with its family's commands, from its own state, and
 * adds its family's CRC. Measured values follow slowly varying physical values (about 23 °C,
 * 45 %RH, 10 Pa, 5 slm, 50 ul/min, 450 ppm CO2).
 */
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))
#define HANDLE 0x10u

enum { TITAN = 1, ATLAS, ELARA, PLUTO, MONSUN, TAIFUN, ADS, ZIMBA, ARIEL };

typedef struct {
    const char *name;
    int fam, addr, humi;    /* humi: the sensor also measures humidity */
    uint16_t scale, unit;   /* flow scale factor and unit word (Titan EEPROM, Atlas) */
    double flow, swing;     /* flow or pressure around which the measurement varies */
    const char *article;
} Model;

static const Model models[] = {
    { "Sdp600Series", TITAN, 0x40, 0, 60, 0x1008, 10.0, 0.5, "SDP6xx-500Pa" },
    { "Sfm4100Series", TITAN, 0x01, 0, 1000, 0x0148, 5.0, 0.1, "SFM4100" },
    { "LiquidFlowSensor_SF04", TITAN, 0x40, 0, 13, 0x0844, 50.0, 1.0, "SF04-LIQUID" },
    { "Atlas", ATLAS, 0x40, 0, 140, 0x0148, 10.0, 0.2, 0 },
    { "Sht2x", ELARA, 0x40, 1 }, { "Sts21", ELARA, 0x4A, 0 },
    { "Sht1x7x", PLUTO, 0, 1 },
    { "Sht3x", MONSUN, 0x44, 1 }, { "Sts3x", MONSUN, 0x4A, 0 },
    { "Shtc1", TAIFUN, 0x70, 1 }, { "Stsc1", TAIFUN, 0x70, 0 },
    { "AdcAds1100", ADS, 0x48, 0 },
    { "CO2SensorModule", ZIMBA, 0x61, 1 },
    { "Ariel", ARIEL, 0x40, 0, 0, 0, 25.0, 1.0 },
};

static pthread_mutex_t mtx = PTHREAD_MUTEX_INITIALIZER;
static int opened, mode;            /* mode: 0 off, 1 I2C, 2 Sensibus */
static uint32_t pins, rtimeout, wtimeout;
static uint8_t fifo[64][8];
static int fhead, fcount;
static struct { int addr, n, nak; uint8_t buf[256]; } tx;   /* I2C write in progress */
static const Model *m;               /* plugged-in sensor, NULL for none */
static char plugged[64] = "\1";

/* The sensor's state. Pointer devices keep their registers in reg[]. */
static struct {
    uint16_t user, adv, status, lim[4], ptr, cmd, otpadr;
    uint16_t ee[4096];              /* Titan EEPROM, Taifun OTP */
    struct { uint16_t ptr, val; int rw; } reg[40];
    int nreg, cont, fresh, last;
    double t0, rate;                /* periodic mode: start time and samples per second */
    long fetched;
    int have, once, on;             /* answer prepared, read only once, its length */
    uint8_t out[320];
} s;

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec * 1e-9;
}
static double temp(void) { return 23.0 + 0.3 * sin(now() / 10.0); }
static double humi(void) { return 45.0 + 1.0 * sin(now() / 15.0); }
static double flow(void) { return m->flow + m->swing * sin(now() / 5.0); }

static uint16_t clamp16(double v, double lo, double hi)
{
    v = floor(v + 0.5);
    return (uint16_t)(int32_t)(v < lo ? lo : v > hi ? hi : v);
}

static uint8_t crc8(const uint8_t *d, int n, uint8_t crc)
{
    for (int i = 0; i < n; i++) {
        crc ^= d[i];
        for (int b = 0; b < 8; b++)
            crc = (crc & 0x80) ? (uint8_t)((crc << 1) ^ 0x31) : (uint8_t)(crc << 1);
    }
    return crc;
}

static uint8_t crcinit(void) { return m->fam == MONSUN || m->fam == TAIFUN || m->fam == ZIMBA ? 0xFF : 0x00; }

/* Answers: the words a sensor sends, each followed by its CRC (none for the ADS1100). */
static void answer(int once) { s.on = 0; s.have = 1; s.once = once; }
static void put_byte(uint8_t b) { if (s.on < (int)sizeof s.out) s.out[s.on++] = b; }
static void put_word(uint16_t w)
{
    uint8_t b[2] = { (uint8_t)(w >> 8), (uint8_t)w };
    put_byte(b[0]);
    put_byte(b[1]);
    if (m->fam != ADS)
        put_byte(crc8(b, 2, crcinit()));
}

/* Incoming data word with CRC (Monsun, Taifun, Zimba writes): -1 when the CRC is wrong. */
static int data_word(const uint8_t *d)
{
    return crc8(d, 2, 0xFF) == d[2] ? (d[0] << 8 | d[1]) : -1;
}

static void reg_add(uint16_t ptr, uint16_t val, int rw)
{
    s.reg[s.nreg].ptr = ptr;
    s.reg[s.nreg].val = val;
    s.reg[s.nreg++].rw = rw;
}
static int reg_find(uint16_t ptr)
{
    for (int i = 0; i < s.nreg; i++)
        if (s.reg[i].ptr == ptr)
            return i;
    return -1;
}

/* ---- SF04 (Titan): Sdp600Series, Sfm4100Series, LiquidFlowSensor_SF04 ---- */
static void titan_reset(void) { s.user = 0x0000; s.adv = 0x0600; s.cont = 0; }

static void titan_power_on(void)
{
    titan_reset();
    for (int f = 0; f < 5; f++) {
        s.ee[694 + 768 * f] = m->scale;
        s.ee[695 + 768 * f] = m->unit;
    }
    for (int i = 0; m->article[i]; i++)
        s.ee[744 + i / 2] |= (uint16_t)((uint8_t)m->article[i] << (i % 2 ? 0 : 8));
    s.ee[760] = 0x0012;
    s.ee[761] = 0x3456;
}

static uint16_t titan_sample(void)
{
    int field = (s.user >> 4) & 7;
    double v;
    if (field > 4)
        field = 4;
    switch (s.cmd) {
    case 0xF1:
        v = flow() * s.ee[694 + 768 * field];
        return (s.user & 0x0200) ? clamp16(v, -32768, 32767) : clamp16(0x8000 + v / 4, 0, 65535);
    case 0xF3:
        return (s.user & 0x0400) ? clamp16(temp() * 10, -32768, 32767) : clamp16(0x8000 + temp() * 40, 0, 65535);
    default:
        return (s.user & 0x0400) ? clamp16(3300 + 5 * sin(now()), 0, 65535) : clamp16(0x6000 + 3.3 * 1000, 0, 65535);
    }
}

static int titan_write(const uint8_t *d, int n)
{
    int a = n >= 3 ? (d[1] << 4 | d[2] >> 4) : 0;
    s.cont = 0;
    s.have = 0;
    if (n == 1 && (d[0] == 0xF1 || d[0] == 0xF3 || d[0] == 0xF5)) {
        s.cmd = d[0];
        s.cont = 1;
    } else if (n == 1 && d[0] == 0xE3) {
        answer(0), put_word(s.user);
    } else if (n == 1 && d[0] == 0xE5) {
        answer(0), put_word(s.adv);
    } else if (n == 1 && d[0] == 0xE7) {
        answer(0), put_word(0x0000);
    } else if (n == 1 && d[0] == 0xE9) {
        answer(0), put_word(0x7000);   /* both user registers are backed up */
    } else if (n == 1 && d[0] == 0xEF) {
        answer(0), put_word(0x0401);
    } else if (n == 2 && d[0] == 0xFC && (d[1] == 0x03 || d[1] == 0x05)) {
        answer(0), put_word(d[1] == 0x03 ? 0x00A5 : 0x0000);
    } else if (n == 3 && d[0] == 0xE2) {
        s.user = (uint16_t)(d[1] << 8 | d[2]);
    } else if (n == 3 && d[0] == 0xE4) {
        s.adv = (uint16_t)(d[1] << 8 | d[2]);
    } else if (n == 3 && d[0] == 0xFA) {
        answer(0), put_word(s.ee[a]);
    } else if (n == 5 && d[0] == 0xFA) {
        s.ee[a] = (uint16_t)(d[3] << 8 | d[4]);
    } else if (n == 1 && d[0] == 0xFE) {
        titan_reset();
    } else {
        return -1;
    }
    return 0;
}

/* ---- SF05 (Atlas) and Ariel: 16-bit pointer devices ---- */
static void atlas_reset(void)
{
    static const uint16_t rw[] = { 0x0000, 0x0001, 0x0010, 0x0011 };
    for (int i = 0; i < 4; i++)
        s.reg[reg_find(rw[i])].val = rw[i] == 0x0000 ? 0x0002 : 0;   /* flow linearisation on */
    s.ptr = 0;
}

static void atlas_power_on(void)
{
    static const uint16_t ro[][2] = {
        { 0x0020, 0x0000 }, { 0x0021, 0x0070 }, { 0x0030, 0x00A5 }, { 0x0031, 0 }, { 0x0040, 0 },
        { 0x0041, 0 }, { 0x0042, 0 }, { 0x0043, 0 }, { 0x0060, 0 }, { 0x0061, 0 }, { 0x0072, 0 },
        { 0x0080, 0 }, { 0x7700, 0x0501 }, { 0x30DF, 32000 }, { 0x31AC, 100 }, { 0x31AD, 20000 },
        { 0x31AE, 0x0012 }, { 0x31AF, 0x3456 },
    };
    for (int i = 0; i < 4; i++)
        reg_add((uint16_t)(i / 2 * 0x10 + i % 2), 0, 1);
    for (unsigned i = 0; i < sizeof ro / sizeof ro[0]; i++)
        reg_add(ro[i][0], ro[i][1], 0);
    reg_add(0x30DE, m->scale, 0);
    reg_add(0x31E1, m->unit, 0);
    atlas_reset();
}

static uint16_t atlas_sample(void)
{
    uint16_t u1 = s.reg[reg_find(0x0000)].val;
    if (s.ptr == 0x1000)
        return (u1 & 2) ? clamp16(s.reg[reg_find(0x30DF)].val + flow() * s.reg[reg_find(0x30DE)].val, 0, 65535)
                        : clamp16(0x8000 + flow() * 500, 0, 65535);
    return (u1 & 1) ? clamp16(s.reg[reg_find(0x31AD)].val + temp() * s.reg[reg_find(0x31AC)].val, 0, 65535)
                    : clamp16(0x4000 + temp() * 160, 0, 65535);
}

static void ariel_power_on(void)
{
    reg_add(0x0000, 0x0000, 1);
    reg_add(0xE000, 0x0000, 1);
    reg_add(0xE001, 0x0000, 0);
    reg_add(0xEF00, 0x0601, 0);
}

static uint16_t ariel_sample(void)
{
    switch (s.ptr) {
    case 0x3000: return clamp16(0x6000 + temp() * 160, 0, 65535);
    case 0x3001: return clamp16(0x8000 + flow() * 60, 0, 65535);
    case 0x3002: return clamp16(32768 + temp() * 100, 0, 65535);
    default: return clamp16(8800 + flow() * 10, 0, 65535);
    }
}

static int pointer_write(const uint8_t *d, int n)
{
    uint16_t p = (uint16_t)(d[0] << 8 | d[1]);
    int i = n >= 2 ? reg_find(p) : -1;
    s.have = 0;
    if (n == 2 && m->fam == ATLAS && p == 0x2000) {
        atlas_reset();
        return 0;
    }
    if (n == 2 && ((m->fam == ATLAS && (p == 0x1000 || p == 0x1001)) || (m->fam == ARIEL && p >= 0x3000 && p <= 0x3004) || i >= 0)) {
        s.ptr = p;
        s.fresh = 1;
        return 0;
    }
    if (n == 4 && i >= 0 && s.reg[i].rw) {
        s.reg[i].val = (uint16_t)(d[2] << 8 | d[3]);
        s.ptr = p;
        return 0;
    }
    return -1;
}

/* A read without pointer gives the register the pointer selects, or a measurement. */
static int pointer_read(void)
{
    int i = reg_find(s.ptr);
    if (i >= 0) {
        answer(0), put_word(s.reg[i].val);
    } else if (m->fam == ATLAS) {
        answer(0), put_word(atlas_sample());
    } else if ((s.reg[reg_find(0x0000)].val & 0x0010) || s.fresh) {   /* continuous or new */
        s.last = ariel_sample();
        s.fresh = 0;
        answer(0), put_word((uint16_t)s.last);
    } else if (s.reg[reg_find(0x0000)].val & 0x0800) {                 /* read once only */
        return -1;
    } else {
        answer(0), put_word((uint16_t)s.last);
    }
    return 0;
}

/* ---- SHT2x / STS21 (Elara) ---- */
static uint16_t elara_tick(int t)
{
    static const int tbits[] = { 14, 12, 13, 11 }, rbits[] = { 12, 8, 10, 11 };
    int res = (s.user >> 6 & 2) | (s.user & 1);
    int bits = t ? tbits[res] : rbits[res];
    uint16_t v = t ? clamp16((temp() + 46.85) * 65536 / 175.72, 0, 65535) : clamp16((humi() + 6) * 65536 / 125, 0, 65535);
    return (uint16_t)((v & ~((1 << (16 - bits)) - 1) & 0xFFFC) | (t ? 0 : 2));
}

static int elara_write(const uint8_t *d, int n)
{
    int c = d[0] & 0x1F;
    uint8_t u = (uint8_t)s.user;
    s.have = 0;
    if (d[0] >> 5 != 7)
        return -1;
    if (n == 1 && c == 7) {
        answer(0), put_byte(u), put_byte(crc8(&u, 1, 0));
    } else if (n == 2 && c == 6) {
        s.user = d[1];
    } else if (n == 1 && (c == 3 || (c == 5 && m->humi))) {
        answer(1), put_word(elara_tick(c == 3));
    } else if (n == 1 && (c == 9 || c == 15)) {
        answer(0), put_word(c == 9 ? 0x0000 : 0x0C01);
    } else if (n == 2 && c == 28 && (d[1] == 3 || d[1] == 5)) {
        answer(0), put_word(d[1] == 3 ? 0x00A5 : 0x0000);
    } else if (n == 2 && c == 26 && d[1] == 0x0F) {         /* serial SNB3..SNB0, CRC per byte */
        static const uint8_t snb[] = { 0x11, 0x22, 0x33, 0x44 };
        answer(0);
        for (int i = 0; i < 4; i++)
            put_byte(snb[i]), put_byte(crc8(&snb[i], 1, 0));
    } else if (n == 2 && c == 28 && d[1] == 0xC9) {         /* serial SNC1 SNC0, SNA1 SNA0 */
        answer(0), put_word(0xAABB), put_word(0x0080);
    } else if (n == 1 && c == 30) {
        s.user = 0x3A;
    } else {
        return -1;
    }
    return 0;
}

/* ---- SHT1x/7x (Pluto) over Sensibus ---- */
static uint8_t rev8(uint8_t b)
{
    uint8_t r = 0;
    for (int i = 0; i < 8; i++)
        r = (uint8_t)(r << 1 | (b >> i & 1));
    return r;
}

static int pluto_read(uint8_t h, uint8_t *out, int n)
{
    int c = h & 0x1F, t14 = !(s.status & 1);
    uint8_t b[3] = { h };
    int k;
    if (h >> 5 != 0)
        return -1;
    if (c == 3 || (c == 5 && m->humi)) {
        uint16_t v = clamp16((temp() + 39.66) / (t14 ? 0.01 : 0.04), 0, 16383);
        if (c == 5) {   /* the tick whose compensated RH comes closest */
            int max = t14 ? 4095 : 255;
            double best = 1e9, c2 = t14 ? 0.0367 : 0.5872, c3 = t14 ? -1.5955e-6 : -4.0845e-4, t2 = t14 ? 8e-5 : 1.28e-3;
            for (int so = 0; so <= max; so++) {
                double rh = (temp() - 25) * (0.01 + t2 * so) - 2.0468 + c2 * so + c3 * so * so;
                if (fabs(rh - humi()) < best)
                    best = fabs(rh - humi()), v = (uint16_t)so;
            }
        }
        b[0] = (uint8_t)(v >> 8), b[1] = (uint8_t)v, k = 2;
    } else if (c == 7) {
        b[0] = (uint8_t)s.status, k = 1;
    } else {
        return -1;
    }
    uint8_t all[3] = { h, b[0], b[1] };
    b[k] = rev8(crc8(all, k + 1, rev8((uint8_t)(s.status & 0x0F))));
    for (int i = 0; i < n; i++)
        out[i] = i <= k ? b[i] : 0xFF;
    return 0;
}

static int pluto_write(uint8_t h, const uint8_t *d, int n)
{
    if (h >> 5 != 0)
        return -1;
    if ((h & 0x1F) == 0x06 && n >= 1)
        s.status = d[0] & 0x07;
    else if ((h & 0x1F) == 0x1E)
        s.status = 0;
    else
        return -1;
    return 0;
}

/* ---- SHT3x / STS3x (Monsun) ---- */
enum { HS, HC, LC, LSET };
static void alert(int bit, uint16_t v, int shift, uint16_t mask)
{
    uint16_t l[4];
    for (int i = 0; i < 4; i++)
        l[i] = (uint16_t)(shift ? (s.lim[i] & 0x01FF) << 7 : s.lim[i] & mask);
    if (v > l[HS] || v < l[LSET])
        s.status |= (uint16_t)bit;
    else if (v <= l[HC] && v >= l[LC])
        s.status &= (uint16_t)~bit;
}

static void monsun_measure(void)
{
    uint16_t t = clamp16((temp() + 45) * 65535 / 175, 0, 65535), rh = clamp16(humi() * 655.35, 0, 65535);
    alert(0x0400, t, 1, 0);
    if (m->humi)
        alert(0x0800, rh, 0, 0xFE00);
    s.status = (uint16_t)((s.status & 0x0C00) ? s.status | 0x8000 : s.status & 0x7FFF);
    answer(1), put_word(t);
    if (m->humi)
        put_word(rh);
}

static void monsun_reset(void)
{
    static const uint16_t lim[] = { 0xCD33, 0xCB2D, 0x3869, 0x3266 };
    memcpy(s.lim, lim, sizeof lim);
    s.status = 0x0010;   /* reset detected */
    s.cont = 0;
}

static int monsun_cmd(const uint8_t *d, int n)
{
    static const uint16_t periodic[] = { 0x2032, 0x2024, 0x202F, 0x2130, 0x2126, 0x212D, 0x2236, 0x2220, 0x222B,
                                         0x2334, 0x2322, 0x2329, 0x2737, 0x2721, 0x272A, 0x2B32 };
    static const uint16_t limrd[] = { 0xE11F, 0xE114, 0xE109, 0xE102 }, limwr[] = { 0x611D, 0x6116, 0x610B, 0x6100 };
    uint16_t c = (uint16_t)(d[0] << 8 | d[1]);
    int w = n == 5 ? data_word(d + 2) : 0, i;
    if (n == 5 && w < 0) {
        s.status |= 1;
        return -1;
    }
    s.status &= (uint16_t)~1;
    s.have = 0;
    s.cmd = 0;
    for (i = 0; i < 4; i++) {
        if (n == 2 && c == limrd[i]) {
            answer(0), put_word(s.lim[i]);
            return 0;
        }
        if (n == 5 && c == limwr[i]) {
            s.lim[i] = (uint16_t)w;
            return 0;
        }
    }
    for (i = 0; n == 2 && i < (int)(sizeof periodic / sizeof periodic[0]); i++) {
        if (c == periodic[i]) {
            static const double rate[] = { 0.5, 1, 2, 4, 0, 0, 0, 10 };
            s.cont = 1;
            s.rate = c == 0x2B32 ? 4 : rate[d[0] - 0x20];
            s.t0 = now();
            s.fetched = 0;
            return 0;
        }
    }
    if (n == 2 && (c == 0x2C06 || c == 0x2C0D || c == 0x2C10 || c == 0x2400 || c == 0x240B || c == 0x2416)) {
        s.cont = 0;   /* a single shot in periodic mode leaves it */
        monsun_measure();
    } else if (n == 2 && c == 0xE000) {
        s.cmd = c;
    } else if (n == 2 && c == 0x3093) {
        s.cont = 0;
    } else if (n == 2 && (c == 0x306D || c == 0x3066)) {
        s.status = (uint16_t)(c == 0x306D ? s.status | 0x2000 : s.status & ~0x2000);
    } else if (n == 2 && c == 0x3041) {
        s.status &= (uint16_t)~0x8C13;
    } else if (n == 2 && c == 0x30A2) {
        monsun_reset();
    } else if (n == 2 && c == 0x3780) {
        answer(0), put_word(0x1234), put_word(0x5678);
    } else if (n == 2 && c == 0xF32D) {
        answer(0), put_word(s.status);
    } else if (n == 5 && c == 0xF32D) {
        s.status = (uint16_t)w;
    } else if ((c & 0xF000) == 0xF000 && (i = reg_find(c)) >= 0 && (n == 2 || s.reg[i].rw)) {
        if (n == 2)
            answer(0), put_word(s.reg[i].val);
        else
            s.reg[i].val = (uint16_t)w;
    } else {
        s.status |= 2;
        return -1;
    }
    s.status &= (uint16_t)~2;
    return 0;
}

/* Fetch in periodic mode: NAK until a sample not fetched yet is there. */
static int monsun_fetch(void)
{
    long avail = s.cont ? (long)((now() - s.t0) * s.rate) + 1 : 0;
    if (avail <= s.fetched)
        return -1;
    s.fetched = avail;
    s.cmd = 0;
    monsun_measure();
    return 0;
}

/* ---- SHTC1 / STSC1 (Taifun) ---- */
static int taifun_cmd(const uint8_t *d, int n)
{
    static const uint16_t tcmd[] = { 0x6458, 0x6CE1, 0x741B, 0x7CA2 }, rcmd[] = { 0x44DE, 0x4C67, 0x549D, 0x5C24 };
    uint16_t c = (uint16_t)(d[0] << 8 | d[1]);
    int w = n == 5 ? data_word(d + 2) : 0, i;
    s.have = 0;
    if (n == 5 && w < 0)
        return -1;
    for (i = 0; n == 2 && i < 4; i++) {
        if (c == tcmd[i] || (c == rcmd[i] && m->humi)) {
            int tb = 11 + i, rb = 9 + i;
            uint16_t t = clamp16((temp() + 45) * 65536 / 175, 0, 65535) & (uint16_t)~((1 << (16 - tb)) - 1);
            uint16_t rh = clamp16(humi() * 655.36, 0, 65535) & (uint16_t)~((1 << (16 - rb)) - 1);
            answer(1);
            if (c == tcmd[i])
                put_word(t);
            if (m->humi)
                put_word(rh);
            if (c == rcmd[i])
                put_word(t);
            return 0;
        }
    }
    if (n == 2 && c == 0xEFC8) {
        answer(0), put_word(m->humi ? 0x0887 : 0x0807);
    } else if (n == 2 && (c == 0xC7F7 || c == 0xCF4E)) {
        answer(0), put_word(s.ee[s.otpadr]);
        if (c == 0xC7F7)
            s.otpadr = (s.otpadr + 1) & 0x7F;
    } else if (n == 5 && c == 0xC595) {
        s.otpadr = (uint16_t)(w & 0x7F);
    } else if ((i = reg_find(c)) >= 0 && (n == 2 || n == 5)) {
        if (n == 2)
            answer(0), put_word(s.reg[i].val);
        else
            s.reg[i].val = (uint16_t)w;
    } else {
        return -1;
    }
    return 0;
}

/* ---- ADS1100 ---- */
static void ads_read(void)
{
    static const double fs[] = { 2048, 8192, 16384, 32768 };
    double f = fs[(s.user >> 2) & 3];
    answer(0), put_word(clamp16(f * (1 << (s.user & 3)) * (0.25 + 0.002 * sin(now())), -f, f - 1));
    put_byte((uint8_t)(s.user & 0x7F));   /* conversion done */
}

/* ---- CO2 module (Zimba) ---- */
static long zimba_sample(void) { return s.cont ? (long)((now() - s.t0) / s.rate) : 0; }

static void put_float(float f)
{
    uint32_t u;
    memcpy(&u, &f, 4);
    put_word((uint16_t)(u >> 16)), put_word((uint16_t)u);
}

static void put_text(const char *t, int len)
{
    for (int i = 0; i < len; i += 2)
        put_word((uint16_t)((i < (int)strlen(t) ? (uint8_t)t[i] << 8 : 0) | (i + 1 < (int)strlen(t) ? (uint8_t)t[i + 1] : 0)));
}

static int zimba_cmd(const uint8_t *d, int n)
{
    uint16_t c = (uint16_t)(d[0] << 8 | d[1]);
    int w = n == 5 ? data_word(d + 2) : 0;
    s.have = 0;
    if (n == 5 && w < 0)
        return -1;
    if (n == 2 && c == 0xD025) {
        answer(0), put_text("CO2 Sensor Module", 32);
    } else if (n == 2 && c == 0xD033) {
        answer(0), put_text("00123456", 32);
    } else if (n == 2 && c == 0xD100) {
        answer(0), put_word(0x0302), put_word(0), put_word(0), put_word(0);
    } else if (n == 2 && c == 0x0202) {
        answer(0), put_word(zimba_sample() > s.fetched);
    } else if (n == 2 && c == 0x0300 && s.cont) {
        double co2 = 450 + 10 * sin(now() / 20.0);
        s.fetched = zimba_sample();
        answer(1);
        put_float((float)co2), put_float((float)temp()), put_float((float)humi());
        put_float((float)(96500 + 50 * sin(now() / 30.0))), put_float((float)(co2 * 2.5)), put_float(1500.0f);
    } else if (n == 5 && c == 0x0010) {
        if (!s.cont)
            s.t0 = now(), s.fetched = 0;
        s.cont = 1;
        s.user = (uint16_t)w;   /* ambient pressure for compensation in mbar, 0 = none */
    } else if (n == 2 && c == 0x0104) {
        s.cont = 0;
    } else if (n == 2 && c == 0x4600) {
        answer(0), put_word((uint16_t)s.rate);
    } else if (n == 5 && c == 0x4600 && w >= 2) {
        s.rate = w;
        s.t0 = now(), s.fetched = 0;
    } else {
        return -1;
    }
    return 0;
}

/* ---- the bus ---- */
static void power_on(void)
{
    memset(&s, 0, sizeof s);
    if (!m)
        return;
    switch (m->fam) {
    case TITAN: titan_power_on(); break;
    case ATLAS: atlas_power_on(); break;
    case ARIEL: ariel_power_on(); break;
    case ELARA: s.user = 0x3A; break;
    case MONSUN: {
        static const uint16_t regs[] = { 0xF301, 0xF30A, 0xF317, 0xF31C, 0xF326, 0xF368, 0xF37E,
                                         0xF086, 0xF08D, 0xF090, 0xF09B, 0xF0A1, 0xF0AA };
        for (unsigned i = 0; i < sizeof regs / sizeof regs[0]; i++)
            reg_add(regs[i], 0, 1);
        reg_add(0xF375, 0x0A81, 0);
        monsun_reset();
        break;
    }
    case TAIFUN: {
        static const uint16_t regs[] = { 0xC333, 0xC8D9, 0xC151, 0xC202, 0xC6C6, 0xCC1D, 0xCB8A, 0xCE7F, 0xC4A4, 0xD023, 0xCD2C };
        for (unsigned i = 0; i < sizeof regs / sizeof regs[0]; i++)
            reg_add(regs[i], 0, 1);
        s.ee[0x7B] = 0x5678;
        s.ee[0x7C] = 0x1234;
        break;
    }
    case ADS: s.user = 0x8C; break;   /* continuous, 8 SPS, gain 1 */
    case ZIMBA:                        /* still measuring as it was left, every 2 s */
        s.cont = 1, s.rate = 2;
        s.t0 = now() - s.rate;
        break;
    }
}

static void plug(const char *name)
{
    if (!strcmp(name, plugged))
        return;
    strncpy(plugged, name, sizeof plugged - 1);
    m = NULL;
    for (unsigned i = 0; i < sizeof models / sizeof models[0]; i++)
        if (!strcasecmp(name, models[i].name))
            m = &models[i];
    power_on();
}

static void push(uint8_t id, uint8_t flags, const uint8_t *d, int n)
{
    uint8_t *r = fifo[(fhead + fcount) % 64];
    if (fcount == 64)
        return;
    memset(r, 0, 8);
    r[0] = id;
    r[1] = flags;
    if (n)
        memcpy(r + 2, d, (size_t)n);
    fcount++;
}

static int present(int addr) { return m && m->fam != PLUTO && m->addr == addr; }

static int dev_write(const uint8_t *d, int n)
{
    if (n == 0)
        return 0;
    switch (m->fam) {
    case TITAN: return titan_write(d, n);
    case ATLAS: case ARIEL: return n >= 2 ? pointer_write(d, n) : -1;
    case ELARA: return elara_write(d, n);
    case MONSUN: return n >= 2 ? monsun_cmd(d, n) : -1;
    case TAIFUN: return n >= 2 ? taifun_cmd(d, n) : -1;
    case ZIMBA: return n >= 2 ? zimba_cmd(d, n) : -1;
    case ADS:
        if (n != 1)
            return -1;
        s.user = d[0] & 0x9F;
        return 0;
    }
    return -1;
}

static int dev_read(uint8_t *out, int n)
{
    if (m->fam == TITAN && s.cont)
        answer(0), put_word(titan_sample());
    else if (m->fam == ATLAS || m->fam == ARIEL) {
        if (pointer_read() < 0)
            return -1;
    } else if (m->fam == MONSUN && s.cmd == 0xE000) {
        if (monsun_fetch() < 0)
            return -1;
    } else if (m->fam == ADS)
        ads_read();
    if (!s.have)
        return -1;
    while (s.on < n)   /* past the end: all ones, with CRC */
        put_word(0xFFFF);
    memcpy(out, s.out, (size_t)n);
    if (s.once)
        s.have = 0;
    return 0;
}

static void report(const uint8_t *r)
{
    uint8_t out[320];
    int cnt = r[1] & 7, n;
    if (r[0] == 1) {   /* mode enable: bit 0x40 of byte 2 selects Sensibus */
        mode = r[1] ? ((r[2] & 0x40) ? 2 : 1) : 0;
        fcount = 0;
        tx.n = 0;
    } else if (r[0] == 2 && mode == 2) {
        int nak = !m || m->fam != PLUTO || cnt < 1 || pluto_write(r[2], r + 3, cnt - 1) < 0;
        push(2, (uint8_t)(cnt | (nak ? 0x80 : 0)), 0, 0);
    } else if (r[0] == 3 && mode == 2) {
        n = r[1] > 6 ? 6 : r[1];
        if (m && m->fam == PLUTO && n > 0 && pluto_read(r[2], out, n) == 0)
            push(3, (uint8_t)n, out, n);
        else
            push(3, 0x80, 0, 0);
    } else if (r[0] == 2 && mode == 1) {
        const uint8_t *d = r + 2;
        int k = cnt;
        if (r[1] & 0x80) {   /* start: byte 2 is the address, counted in cnt */
            tx.addr = r[2] >> 1;
            tx.n = 0;
            tx.nak = !present(tx.addr);
            d = r + 3;
            k = cnt > 0 ? cnt - 1 : 0;
        }
        if (k > 5 + !(r[1] & 0x80))
            k = 5 + !(r[1] & 0x80);
        if (tx.n + k <= (int)sizeof tx.buf)
            memcpy(tx.buf + tx.n, d, (size_t)k), tx.n += k;
        if ((r[1] & 0x40) && !tx.nak && dev_write(tx.buf, tx.n) < 0)
            tx.nak = 1;
        push(2, (uint8_t)(cnt | (tx.nak ? 0x80 : 0)), 0, 0);
    } else if (r[0] == 3 && mode == 1) {
        n = r[1];
        if (n == 0 || !(r[2] & 1) || !present(r[2] >> 1) || dev_read(out, n) < 0) {
            push(3, 0x80, 0, 0);
            return;
        }
        for (int i = 0; i < n; i += 6)
            push(3, (uint8_t)(n - i < 6 ? n - i : 6), out + i, n - i < 6 ? n - i : 6);
    }
}

EXPORT uint32_t IowKitOpenDevice(void)
{
    const char *e = getenv("IOWKIT_SENSOR");
    pthread_mutex_lock(&mtx);
    opened = !(e && !strcasecmp(e, "NoStick"));
    if (opened) {
        plug(e ? e : "");
        fcount = 0;
        tx.n = 0;
    }
    pthread_mutex_unlock(&mtx);
    return opened ? HANDLE : 0;
}

EXPORT uint32_t IowKitGetProductId(uint32_t h) { return opened && h == HANDLE ? 0x1501 : 0; }   /* IOW24 */
EXPORT uint32_t IowKitGetNumDevs(void) { return opened ? 1 : 0; }

EXPORT int IowKitSetTimeout(uint32_t h, uint32_t ms)
{
    if (!opened || h != HANDLE)
        return 0;
    rtimeout = ms;
    return 1;
}

EXPORT int IowKitSetWriteTimeout(uint32_t h, uint32_t ms)
{
    if (!opened || h != HANDLE)
        return 0;
    wtimeout = ms;
    return 1;
}

EXPORT void IowKitCloseDevice(uint32_t h)
{
    pthread_mutex_lock(&mtx);
    if (h == HANDLE)
        opened = 0, mode = 0, fcount = 0;
    pthread_mutex_unlock(&mtx);
}

EXPORT uint32_t IowKitWrite(uint32_t h, uint32_t pipe, const uint8_t *buf, uint64_t len)
{
    uint32_t rc = 0;
    pthread_mutex_lock(&mtx);
    if (opened && h == HANDLE && buf) {
        if (pipe == 0 && len >= 3) {   /* IO pins: report ID, port 0, port 1 */
            pins = (uint32_t)(buf[1] | buf[2] << 8);
            rc = (uint32_t)len;
        } else if (pipe == 1 && len == 8) {
            report(buf);
            rc = 8;
        }
    }
    pthread_mutex_unlock(&mtx);
    return rc;
}

/* Answers are queued at once, so an empty queue means the read timeout has passed. Each input
 * report takes a USB frame (1 ms), which paces the measurement loops as the stick does. */
EXPORT uint32_t IowKitRead(uint32_t h, uint32_t pipe, uint8_t *buf, uint64_t len)
{
    uint32_t rc = 0;
    struct timespec frame = { 0, 1000000 };
    nanosleep(&frame, NULL);
    pthread_mutex_lock(&mtx);
    if (opened && h == HANDLE && pipe == 1 && buf && len >= 8 && fcount > 0) {
        memcpy(buf, fifo[fhead], 8);
        fhead = (fhead + 1) % 64;
        fcount--;
        rc = 8;
    }
    pthread_mutex_unlock(&mtx);
    return rc;
}

EXPORT int IowKitReadImmediate(uint32_t h, uint32_t *value)
{
    if (!opened || h != HANDLE || !value)
        return 0;
    *value = pins;
    return 1;
}
