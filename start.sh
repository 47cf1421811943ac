#!/bin/sh
# Builds the program and starts it under Mono. Mono runs as a copy of its runtime named after the
# assembly, so that Program.Main finds a second copy by its process name.
set -e
cd "$(dirname "$0")"
dotnet build src/WindowsFormsApp1 -o out -v q -nologo
[ -x out/WindowsFormsApp1 ] || cp "$(readlink -f "$(command -v mono)")" out/WindowsFormsApp1
cd out
exec env MONO_IOMAP=all ./WindowsFormsApp1 WindowsFormsApp1.exe
