#!/bin/bash
# Installs what is missing (phone-netns.sh), starts GRemote as a phone in its own network
# namespace on a 240x320 screen of its own (a window on $DISPLAY where there is one) and the
# stand-in PC server here, in the foreground, for its operator's commands. In Settings, add a
# profile with the IP 10.56.56.1, or Find it.
set -e
cd "$(dirname "$0")"
[ $# -eq 1 ] || { echo "usage: bash start.sh PASSWORD" >&2; exit 2; }
. ./phone-netns.sh
dotnet build -nologo -v q stubs/GRemoteServer/GRemoteServer.csproj
on_phone_screen mono src/GRemote/bin/Debug/net48/GRemote.exe 2>&1 | sed -u 's/^/phone: /' &
mono stubs/GRemoteServer/bin/Debug/net48/GRemoteServer.exe "$1"
wait
