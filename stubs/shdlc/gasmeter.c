/* Stand-in (part of ShdlcDriver.so): the gas-meter reference-design board on the simulated bus,
 * answering the commands GasmeterDevice (Melmevan.SHDLC.GasmeterRefDesign) sends through Transceive. All values are big-endian.
 * Its clock runs from power-up; the volume and flow timestamps (100 us units) advance once per
 * measure interval, the volume is the integral of a slowly varying flow of about 12 slm, and a gas
 * recognition completes every recognition cycle, at once when the cycle is set to 0, and 2 s after
 * a trigger. Settings, correction tables and mode keep what was written. */
#include "sim.h"
#include <math.h>
#include <string.h>

#define NS 1000000000LL

static double noise(uint64_t k)      /* repeatable noise in [-1, 1] for sample k */
{
    k = (k ^ 0x9E3779B97F4A7C15ULL) * 0xBF58476D1CE4E5B9ULL;
    k = (k ^ (k >> 31)) * 0x94D049BB133111EBULL;
    return (double)((k ^ (k >> 29)) & 0xFFFFFF) / 0x7FFFFF - 1.0;
}

static double flow_slm(double s) { return 12.0 + 2.0 * sin(2 * M_PI * s / 60.0); }

static double volume_m3(double s)    /* integral of flow_slm over [0, s], in m3 */
{
    double litres = 12.0 * s / 60.0 + 2.0 * (60.0 / (2 * M_PI)) * (1 - cos(2 * M_PI * s / 60.0)) / 60.0;
    return litres / 1000.0;
}

static void put(uint8_t *p, uint64_t v, int n) { for (int i = n - 1; i >= 0; i--) { p[i] = (uint8_t)v; v >>= 8; } }
static uint64_t get(const uint8_t *p, int n) { uint64_t v = 0; for (int i = 0; i < n; i++) v = v << 8 | p[i]; return v; }
static void put_f32(uint8_t *p, float f) { uint32_t u; memcpy(&u, &f, 4); put(p, u, 4); }
static void put_f64(uint8_t *p, double f) { uint64_t u; memcpy(&u, &f, 8); put(p, u, 8); }

void gm_init(sim_dev *d, int keep_settings)
{
    sim_gasmeter *g = &d->gm;
    if (!keep_settings) {
        g->cycle_s = 86400; g->interval_ms = 2000; g->accurate_ms = 20000; g->mode = 0; g->gas_type = 1;
        for (int l = 0; l < 8; l++) {     /* factory tables: 5 points, a small correction per table */
            g->lut_n[l] = 5;
            for (int i = 0; i < 5; i++) { g->lut_x[l][i] = (uint16_t)(i * 1500); g->lut_y[l][i] = (int16_t)((l + 1) * (i - 2) * 4); }
        }
    }
    g->rec_time = -1;
    g->trigger_done = 0;
    g->next_cyclic = g->cycle_s ? (int64_t)g->cycle_s * NS : 0;
}

/* Completes the recognitions that are due at clock time t. */
static void update(sim_gasmeter *g, int64_t t)
{
    if (g->trigger_done && t >= g->trigger_done) {
        if (g->trigger_done > g->rec_time) g->rec_time = g->trigger_done;
        g->trigger_done = 0;
    }
    if (g->cycle_s && t >= g->next_cyclic) {
        int64_t c = (int64_t)g->cycle_s * NS, k = (t - g->next_cyclic) / c;
        int64_t last = g->next_cyclic + k * c;
        if (last > g->rec_time) g->rec_time = last;
        g->next_cyclic = last + c;
    }
}

uint8_t gm_command(sim_dev *d, uint8_t cmd, const uint8_t *tx, int ntx, uint8_t *rx, uint8_t *nrx)
{
    sim_gasmeter *g = &d->gm;
    int64_t t = sim_now() - d->t_power;
    update(g, t);
    /* the measurement tick: the last multiple of the measure interval (none while it is 0) */
    int64_t tick = g->interval_ms ? t / (g->interval_ms * 1000000LL) * (g->interval_ms * 1000000LL) : 0;
    uint64_t ts = (uint64_t)(tick / 100000), k = (uint64_t)(tick / 1000000);
    double s = tick / 1e9;
    *nrx = 0;
    switch (cmd) {
    case 0x01: case 0x02: case 0x03: {
        uint32_t *v = cmd == 0x01 ? &g->cycle_s : cmd == 0x02 ? &g->interval_ms : &g->accurate_ms;
        if (ntx == 0) { put(rx, *v, 4); *nrx = 4; return 0; }
        if (ntx != 4) return ST_WRONG_LENGTH;
        *v = (uint32_t)get(tx, 4);
        if (cmd == 0x01) {
            if (*v == 0) g->rec_time = t;          /* cycle 0: recognise at once */
            g->next_cyclic = t + (int64_t)*v * NS;
        }
        return 0;
    }
    case 0x04:
        if (ntx) return ST_WRONG_LENGTH;
        put(rx, ts, 8); put_f64(rx + 8, volume_m3(s)); *nrx = 16;
        return 0;
    case 0x05: case 0x08: case 0x0A: case 0x0B: {
        if (ntx) return ST_WRONG_LENGTH;
        double v;
        if (cmd == 0x05) v = flow_slm(s) + 0.05 * noise(k);
        else if (cmd == 0x0A) v = flow_slm(s) + 0.04 + 0.05 * noise(k + 7);       /* zero offset kept */
        else if (cmd == 0x08) v = 1.0 + 0.01 * sin(s / 30.0) + 0.002 * noise(k + 11); /* short/long ratio check */
        else v = 1.02 + 0.01 * cos(s / 90.0) + 0.002 * noise(k + 13);
        put(rx, ts, 8); put_f32(rx + 8, (float)v); *nrx = 12;
        return 0;
    }
    case 0x06:
        if (ntx) return ST_WRONG_LENGTH;
        if (!g->trigger_done) g->trigger_done = t + 2 * NS;
        return 0;
    case 0x07: {
        if (ntx) return ST_WRONG_LENGTH;
        int valid = g->rec_time >= 0;
        double r = valid ? g->rec_time / 1e9 : 0;
        put(rx, valid ? (uint64_t)(g->rec_time / 100000) : 0, 8);
        put_f32(rx + 8, valid ? (float)(1.0 + 0.05 * sin(r / 600.0) + 0.005 * noise((uint64_t)r)) : 0.0f);
        put_f32(rx + 12, valid ? (float)(0.95 + 0.03 * cos(r / 900.0)) : 0.0f);
        put_f32(rx + 16, valid ? (float)(0.97 + 0.03 * cos(r / 900.0)) : 0.0f);
        rx[20] = valid ? g->gas_type : 0;         /* table chosen for the recognised gas */
        rx[21] = (uint8_t)valid;
        *nrx = 22;
        return 0;
    }
    case 0x09:
        if (ntx) return ST_WRONG_LENGTH;
        rx[0] = g->gas_type; *nrx = 1;
        return 0;
    case 0x50: {
        if (ntx < 1) return ST_WRONG_LENGTH;
        uint8_t l = tx[0];
        if (l >= 8) return ST_OUT_OF_RANGE;
        if (ntx == 1) {
            rx[0] = g->lut_n[l];
            for (int i = 0; i < g->lut_n[l]; i++) { put(rx + 1 + i * 4, g->lut_x[l][i], 2); put(rx + 3 + i * 4, (uint16_t)g->lut_y[l][i], 2); }
            *nrx = (uint8_t)(1 + 4 * g->lut_n[l]);
            return 0;
        }
        int n = tx[1];
        if (ntx != 2 + 4 * n) return ST_WRONG_LENGTH;
        if (n > 20) return ST_OUT_OF_RANGE;
        for (int i = 1; i < n; i++)                 /* the X points must rise */
            if (get(tx + 2 + i * 4, 2) <= get(tx + 2 + (i - 1) * 4, 2)) return ST_OUT_OF_RANGE;
        g->lut_n[l] = (uint8_t)n;
        for (int i = 0; i < n; i++) { g->lut_x[l][i] = (uint16_t)get(tx + 2 + i * 4, 2); g->lut_y[l][i] = (int16_t)get(tx + 4 + i * 4, 2); }
        return 0;
    }
    case 0x60:
        if (ntx != 1) return ST_WRONG_LENGTH;
        if (tx[0] > 1) return ST_OUT_OF_RANGE;
        g->mode = tx[0];
        return 0;
    default:
        return ST_UNKNOWN_CMD;
    }
}
