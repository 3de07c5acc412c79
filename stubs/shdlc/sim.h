/* Stand-in (not the maker's code): state of the simulated RS485 bus shared by the two stand-in
 * drivers ShdlcDriver.so and SensorCableDriver.so. ShdlcDriver.so owns the ports, the devices on
 * each bus and the sim_* helpers below; SensorCableDriver.so links against it and acts on the same
 * devices, so a DeviceReset sent through the SHDLC driver also stops the cable's measurement. */
#ifndef SIM_H
#define SIM_H

#include <stdint.h>
#include <pthread.h>

#define API __attribute__((visibility("default")))

/* Error codes returned by both drivers (0 = OK). Device refusals return the SHDLC state byte. */
enum {
    ST_WRONG_LENGTH = 0x01, ST_UNKNOWN_CMD = 0x02, ST_NO_ACCESS = 0x03, ST_OUT_OF_RANGE = 0x04,
    ST_DEVICE_ERROR = 0x7F,
    ERR_PORT_HANDLE = 0x101, ERR_NO_RESPONSE = 0x102, ERR_PARAMETER = 0x103, ERR_PORT_OPEN = 0x104,
    ERR_FW_ABORTED = 0x106, ERR_FW_FILE = 0x107,
    ERR_BUSY = 0x560, ERR_SENSOR_NACK = 0x561, ERR_NO_SINGLE = 0x562
};

enum { DEV_CABLE = 1, DEV_GASMETER = 2 };
enum { PHY_TITAN = 0, PHY_ATLAS = 2, PHY_ERIS = 3, PHY_SDP3X = 6 };  /* sensor on the cable */

#define RING_ROWS 512

/* Result of a broadcast kept per device until it is fetched (address type 2). */
typedef struct {
    uint32_t err;
    int64_t v[4];
    int16_t buf[127];
    uint8_t n;
} sim_reply;

typedef struct {
    int init;                       /* 0: cable settings not set up yet (done by SensorCableDriver) */
    int phy;                        /* PHY_*: which sensor sits on the cable */
    uint8_t sensor_type, voltage, termination, resolution, sensor_adr, meas_type, linearization;
    uint8_t calib_field, factory_settings, heater_mode, bus_mode, averaging, backdoor;
    int16_t i2c_delay;
    uint8_t user_data[16][20];
    uint8_t autostart_n, autostart[100];
    uint16_t regs[20], adv_cfg[19];
    uint16_t eeprom[0x1000];        /* Titan 0x000-0xFFF, Atlas 0x3000-0x31FF at 0, Eris/SDP 0-0x7FF */
    uint8_t tot_on; int64_t tot_value;
    uint64_t noise;                 /* random generator state */
    struct {                        /* continuous measurement, generated lazily from the clock */
        int running; uint16_t interval; uint16_t command;
        int64_t t_start, period_ns, stop_at;   /* stop_at: end of an auto-detection run, 0 = none */
        uint64_t n_gen, last_read;
        int16_t ring[RING_ROWS][3]; uint32_t head, count, lost;
        int16_t last[3];
        uint8_t auto_complete;
    } cont;
    struct { int started, have; int64_t ready_at; int16_t row[3]; float aux; } single;
} sim_cable;

typedef struct {
    uint32_t cycle_s, interval_ms, accurate_ms; uint8_t mode, gas_type;
    int64_t rec_time;               /* clock time (ns since power-up) of the last recognition, <0 none */
    int64_t trigger_done;           /* completion time of a triggered recognition, 0 none */
    int64_t next_cyclic;            /* time of the next cyclic recognition */
    uint8_t lut_n[8]; uint16_t lut_x[8][20]; int16_t lut_y[8][20];
} sim_gasmeter;

struct sim_bus;

typedef struct sim_dev {
    struct sim_bus *bus;
    int kind;
    uint8_t adr, subtype, access, access_volatile, last_error;
    char info[4][64];               /* product type (hex), name, article code, serial */
    uint8_t fw[2], hw[2], proto[2];
    uint32_t baud;
    uint16_t reply_delay;
    int64_t t_power;                /* power-up time (monotonic ns) */
    sim_reply bc;                   /* pending broadcast result */
    uint8_t bc_cmd, bc_state, bc_len, bc_rx[255]; int bc_valid;
    sim_cable cable;
    sim_gasmeter gm;
} sim_dev;

typedef struct sim_bus {
    pthread_mutex_t lock;
    char key[512];                  /* port name + environment it was built from */
    uint32_t baud;                  /* baud rate of the port currently driving the bus */
    sim_dev *dev[256];
} sim_bus;

/* Helpers exported by ShdlcDriver.so for SensorCableDriver.so. */
API int64_t sim_now(void);
/* Looks up the port, locks its bus and finds the device; on error the bus is left unlocked. */
API uint32_t sim_begin(uint32_t h, uint8_t slave, uint32_t timeout_ms, sim_dev **dev);
/* Locks the bus of a port (for broadcasts). */
API uint32_t sim_begin_bus(uint32_t h, sim_bus **bus);
/* Waits the time the frames of n payload bytes take on the wire, then unlocks the bus. */
API void sim_end(sim_bus *bus, uint16_t reply_delay, int nbytes);
API const char *sim_error_text(uint32_t code);
API void sim_stop_measurement(sim_dev *d);

/* Gas-meter board (gasmeter.c, inside ShdlcDriver.so). */
void gm_init(sim_dev *d, int keep_settings);
uint8_t gm_command(sim_dev *d, uint8_t cmd, const uint8_t *tx, int ntx, uint8_t *rx, uint8_t *nrx);

#endif
