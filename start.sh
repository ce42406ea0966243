#!/usr/bin/env bash
# Starts the app on the Android host stand-in (AndroidHost.exe, a text screen on this terminal)
# with its stand-ins: the ZensaVio device (Bluetooth adapter + DTCO), the fleet back office
# (FleetServer) and, where rabbitmq-server is installed, the message broker.
# Usage: ./start.sh [device data file]      (default: stubs/ZensaVioDevice/device.txt)
# The run's files (app data, server data, logs) go to $TACHO_RUN_DIR (default ~/.tachographapp).
set -u
cd "$(dirname "$0")"
run="${TACHO_RUN_DIR:-$HOME/.tachographapp}"
mkdir -p "$run"
dotnet build TachoGraphApp.sln -v q -nologo >"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }

mono stubs/ZensaVioDevice/bin/Debug/net48/ZensaVioDevice.exe --port 47001 \
  --data "${1:-stubs/ZensaVioDevice/device.txt}" --pairings "$run/dtco-pairings.txt" </dev/null >"$run/device.log" 2>&1 &
device=$!
mono stubs/FleetServer/bin/Debug/net48/linux-x64/FleetServer.exe --port 8480 --data "$run/fleetserver" \
  </dev/null >"$run/fleetserver.log" 2>&1 &
server=$!
if [ -x /usr/lib/rabbitmq/bin/rabbitmq-server ]; then
  stubs/FleetServer/broker.sh start >"$run/broker.log" 2>&1 &
else
  echo "rabbitmq-server is not installed: messaging and counter reports have no broker" >&2
fi
trap 'kill $device $server 2>/dev/null' EXIT

fleet=http://127.0.0.1:8480
XDG_DATA_HOME="$run/app" \
ZENSAVIO_DEVICES="ZensaVio 1=127.0.0.1:47001" \
TACHO_HOSTS="www.fleetportal.example=$fleet;www.fleet-portal.example=$fleet;tachoservice.example=$fleet;www.google.com=$fleet" \
mono stubs/Android/AndroidHost/bin/Debug/net48/AndroidHost.exe 2>"$run/app.log"
