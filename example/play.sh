#!/usr/bin/env bash
# Starts the game's server stand-in on 127.0.0.1 and then the game (the host), pointed at it through http_proxy.
# The host reads its commands from standard input; PlayerPrefs are kept in $UNITY_PREFS (default ./playerprefs.json).
set -e
cd "$(dirname "$0")/.."
port=${PORT:-5080}
dotnet build Game.slnx -nologo -v q > /dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls "http://127.0.0.1:$port" > /dev/null &
server=$!
trap 'kill $server' EXIT
until (exec 3<> "/dev/tcp/127.0.0.1/$port") 2> /dev/null; do sleep 0.2; done
http_proxy="http://127.0.0.1:$port" dotnet example/bin/Debug/net10.0/Host.dll
