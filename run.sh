#!/bin/sh
# Starts PDF Scanner under Mono with the stand-in phone (see README). Build first with ./build.sh.
top=$(cd "$(dirname "$0")" && pwd)
# Mono reads the culture from the locale; the program needs a named culture.
case "${LC_ALL:-${LANG:-C}}" in
  C|C.*|POSIX|"") export LANG=en_US.UTF-8; unset LC_ALL ;;
esac
# The stand-in phone is a GSM phone: HKCU\ControlPanel\Phone "Features" in Mono's registry.
phone="$HOME/.mono/registry/CurrentUser/controlpanel/phone"
if [ ! -f "$phone/values.xml" ]; then
  mkdir -p "$phone"
  echo '<values><value name="Features" type="int">33998808</value></values>' > "$phone/values.xml"
fi
export MONO_HELP_VIEWER="$top/stubs/help-viewer"
export LD_LIBRARY_PATH="$top/build${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
# The phone's own folders (\Windows, My Documents) are files named with backslashes here.
cd "$top/build" && exec mono PDF_Scanner.exe "$@"
