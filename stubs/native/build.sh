#!/bin/sh
# Builds the stand-in for png-process.dll, user32.dll and msi.dll (see fenviviastub.c) into
# OUTDIR (default: this folder) as libfenviviastub.so, linked as lib<name>.so for each DLL name, which
# Mono's DllImport lookup tries beside the assembly. Needs gcc, libpng-dev and libjpeg-dev.
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=${1:-$here}
if ! command -v gcc >/dev/null || [ ! -f /usr/include/png.h ] || [ ! -f /usr/include/jpeglib.h ]; then
    apt-get install -y gcc libpng-dev libjpeg-dev >/dev/null || { apt-get update >/dev/null && apt-get install -y gcc libpng-dev libjpeg-dev >/dev/null; }
fi
mkdir -p "$out"
gcc -O2 -shared -fPIC -Wall -o "$out/libfenviviastub.so" "$here/fenviviastub.c" -lpng -ljpeg
for name in png-process user32 msi; do ln -sf libfenviviastub.so "$out/lib$name.so"; done
