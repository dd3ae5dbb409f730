#!/bin/bash
# Builds and starts the utility under Mono with the stand-ins (see README.md):
#   ./start.sh                      local listener on http://localhost:8080 and the window
#   ./start.sh 'DSCSETUP:launch...' the job of that launch URL
# USBTOKEN_IMAGE=none starts with no token, USBTOKEN_IMAGE=stubs/.out/token2.pfx with the second officer's,
# USBTOKEN_IMAGE=stubs/.out/token2.pfx:stubs/.out/token.pfx with a token holding both.
set -e
cd "$(dirname "$0")"
OUT=$PWD/stubs/.out
bash stubs/setup >/dev/null
dotnet build RENBELIX.slnx -nologo -v q -clp:ErrorsOnly

if ! curl -s -o /dev/null http://localhost:80/; then
    nohup mono stubs/Portal/bin/Debug/net48/Portal.exe serve > "$OUT/portal.log" 2>&1 &
    for i in $(seq 50); do curl -s -o /dev/null http://localhost:80/ && break; sleep 0.2; done
fi
if [ -z "${DISPLAY:-}" ]; then
    Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
    export DISPLAY=:99
    echo "No display set: the window is on Xvfb $DISPLAY"
fi
export LD_LIBRARY_PATH=$OUT${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
[ -n "${USBTOKEN_IMAGE:-}" ] && [ "$USBTOKEN_IMAGE" != none ] && export USBTOKEN_IMAGE=$(realpath ${USBTOKEN_IMAGE//:/ } | paste -sd:)
exec mono stubs/UsbToken/bin/Debug/net48/UsbToken.exe RENBELIX.UI.WinFormsApp/bin/Debug/net48/RENBELIX.UI.WinFormsApp.exe "$@"
