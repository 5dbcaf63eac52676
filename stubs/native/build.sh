#!/bin/sh
# Builds the native stand-ins into OUTDIR under the names .NET's DllImport looks for on Linux
# (lib<name>.so): libNativePlugin.so, libsdlib_android.so, liblog.so.
#   stubs/native/build.sh OUTDIR
set -e
if [ -z "$1" ]; then echo "usage: $0 OUTDIR" >&2; exit 2; fi
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1"
for name in NativePlugin sdlib_android log; do
  gcc -shared -fPIC -O2 -std=c99 -Wall -o "$1/lib$name.so" "$here/$name.c"
done
