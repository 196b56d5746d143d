#!/bin/bash
# Installs what is missing (phone-netns.sh), builds every project and runs all tests in the
# phone's network namespace, with the stand-in PC server on this side of the link for Find.
set -e
cd "$(dirname "$0")"
. ./phone-netns.sh
dotnet build -nologo stubs/GRemoteServer/GRemoteServer.csproj
dotnet build -nologo tests/GRemote.Tests.csproj
run=$(mktemp -d)
trap 'kill $server 2>/dev/null; rm -rf "$run"' EXIT
mono stubs/GRemoteServer/bin/Debug/net48/GRemoteServer.exe test-password < /dev/null > "$run/server.log" &
server=$!
runner=$(find ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48 -name xunit.console.exe)
# HOME holds the Mono registry, so the tests touch no user's profiles.
set +e
DISPLAY= on_phone_screen env HOME="$run" GREMOTE_TILT="$run/tilt" GREMOTE_SERVER_LOG="$run/server.log" \
	mono "$runner" tests/bin/Debug/net48/GRemote.Tests.dll -noshadow -parallel none | tee "$run/tests.log"
status=${PIPESTATUS[0]}
awk '/Total: / { gsub(",", ""); print "tests: " $3 - $5 - $7 - $9 " passed, " $5 + $7 " failed" }' "$run/tests.log"
exit $status
