#!/usr/bin/env bash
# Builds PDF Scanner, its stand-ins, the example and the tests into build/, then runs the tests
# headless under Mono and Xvfb.
set -euo pipefail
top=$(cd "$(dirname "$0")" && pwd)
cd "$top"
make -s -C stubs/native
dotnet build -v q -nologo tests/Tests.csproj
dotnet build -v q -nologo example/RadioExample/RadioExample.csproj
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
# A home of its own keeps the tests' Mono registry (trial key, language) apart from yours, and
# a working folder of its own takes the files the program writes there.
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
cd "$work"
# No app domain of their own: Mono's unloading of one once hung the run after every test had passed.
HOME="$work" LANG=en_US.UTF-8 LD_LIBRARY_PATH="$top/build" \
  xvfb-run -a -s "-screen 0 800x600x24" mono "$runner" "$top/build/PDF_Scanner.Tests.dll" -parallel none -noshadow -noappdomain | tee "$work/log"
awk '/Total: [0-9]+, Errors/ { gsub(",", ""); t = $3; e = $5; f = $7; s = $9; printf "%d passed, %d failed, %d skipped\n", t - e - f - s, e + f, s }' "$work/log"
