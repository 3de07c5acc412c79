#!/bin/bash
# Stand-in build: compiles the native stand-ins of the SHDLC driver, the sensor-cable driver and Kernel32
# (C sources in this folder) into the folder given as $1, producing ShdlcDriver.so, SensorCableDriver.so
# and libKernel32.so there. 008 runs it before it compiles and embeds the two drivers as its and 007's
# resources; libKernel32.so is copied next to Melmevan.SHDLC.dll (dllmap in Melmevan.SHDLC.dll.config).
set -e
src="$(cd "$(dirname "$0")" && pwd)"
out="${1:?usage: build.sh OUTPUT_DIR}"
mkdir -p "$out"
cd "$out"
gcc -shared -fPIC -O2 -fvisibility=hidden -Wl,-soname,ShdlcDriver.dll -o ShdlcDriver.so \
    "$src/sim_core.c" "$src/shdlc_driver.c" -lm -lpthread
gcc -shared -fPIC -O2 -fvisibility=hidden -Wl,-soname,SensorCableDriver.dll -Wl,-rpath,'$ORIGIN' \
    -o SensorCableDriver.so "$src/sensorcable_driver.c" -L. -l:ShdlcDriver.so -lm
gcc -shared -fPIC -O2 -o libKernel32.so "$src/kernel32.c" -ldl
