#!/bin/sh
# Builds the native stand-ins into <outdir>: ShdlcDriver.so, SensorCableDriver.so (linked against
# ShdlcDriver.so, whose simulated bus it shares) and libKernel32.so.
set -e
out="${1:?usage: build.sh <outdir>}"
src="$(cd "$(dirname "$0")" && pwd)"
mkdir -p "$out"
cflags="-shared -fPIC -O2 -Wall -fvisibility=hidden -Wl,-Bsymbolic"
gcc $cflags -Wl,-soname,ShdlcDriver.dll -o "$out/ShdlcDriver.so" "$src/shdlc_driver.c" "$src/gasmeter.c" -lm -lpthread
gcc $cflags -Wl,-soname,SensorCableDriver.dll -Wl,-rpath,'$ORIGIN' -o "$out/SensorCableDriver.so" \
    "$src/sensor_cable.c" "$out/ShdlcDriver.so" -lm -lpthread
gcc $cflags -o "$out/libKernel32.so" "$src/kernel32.c" -ldl
