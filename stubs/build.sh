#!/bin/bash
# Builds the Linux-only stand-in for the Win32 DLLs (win32.c) used to run the program under
# Mono; never part of the Windows build. Usage: bash stubs/build.sh OUTDIR
# Produces OUTDIR/libuser32.so and OUTDIR/libkernel32.so -> libuser32.so (one copy, shared state).
set -e
if [ $# -ne 1 ]; then
    echo "usage: bash $0 OUTDIR" >&2
    exit 2
fi
here=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
mkdir -p "$1"
gcc -shared -fPIC -O2 -Wall -o "$1/libuser32.so" "$here/win32.c" -lpthread
ln -sf libuser32.so "$1/libkernel32.so"
