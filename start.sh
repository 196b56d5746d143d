#!/bin/bash
# Starts GRemote as a phone in its own network namespace (on $DISPLAY, or on a 240x320 screen of
# its own where there is none) and the stand-in PC server here, in the foreground, for its
# operator's commands. In Settings, add a profile with the IP 10.56.56.1, or Find it.
set -e
cd "$(dirname "$0")"
[ $# -eq 1 ] || { echo "usage: bash start.sh PASSWORD" >&2; exit 2; }
dotnet build -nologo -v q stubs/GRemoteServer/GRemoteServer.csproj
. ./phone-netns.sh
phone="mono src/GRemote/bin/Debug/net48/GRemote.exe"
if [ -n "$DISPLAY" ]; then
	ip netns exec $PHONE_NS $phone 2>&1 | sed -u 's/^/phone: /' &
else
	on_phone_screen $phone 2>&1 | sed -u 's/^/phone: /' &
fi
mono stubs/GRemoteServer/bin/Debug/net48/GRemoteServer.exe "$1"
wait
