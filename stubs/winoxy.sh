#!/bin/sh
# Starts WinOxy (built by `make -C stubs && dotnet build WinOxy`) with the stand-ins:
# the installer's registry keys when missing, the oximeter stand-in on /dev/ttyUSB7 (also the
# USB device, through OXY_DEVICE), the serial line's stand-in, the desktop's document opening
# and the patient database. Arguments go to WinOxy: none, -new, a study path, -mdbs <path>.
here=$(cd "$(dirname "$0")" && pwd)
reg="$HOME/.mono/registry/CurrentUser/software/ralvidor"
if [ ! -d "$reg/winoxy/1.0" ]; then
    mkdir -p "$reg/winoxy/1.0"
    echo '<values><value name="CurrentPort" type="string">/dev/ttyUSB7</value></values>' > "$reg/winoxy/1.0/values.xml"
fi
if [ ! -d "$reg/path" ]; then
    mkdir -p "$reg/path"
    echo "<values><value name=\"DataBase\" type=\"string\">$here/mdb/</value></values>" > "$reg/path/values.xml"
fi
export OXY_DEVICE=${OXY_DEVICE:-/dev/ttyUSB7}
if [ ! -e "$OXY_DEVICE" ]; then
    "$here/build/oxydevice" "$OXY_DEVICE" > /tmp/oxydevice.log &
    sleep 0.5
fi
export PATH="$here/desktop:$PATH" MONO_IOMAP=all LD_PRELOAD="$here/build/libptyserial.so $here/build/libdesktop.so"
exec mono "$here/../WinOxy/bin/Debug/net48/WinOxy.exe" "$@"
