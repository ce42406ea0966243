#!/usr/bin/env bash
# Starts/stops the real RabbitMQ broker (Debian's rabbitmq-server) that the back office stand-in
# (FleetServer) names in its login answer: a CA and a server certificate made here with openssl,
# the CA trusted by Mono (ca-certificates-mono), a TLS listener on loopback, and the users and
# virtual host from FleetServer's settings. Needs: rabbitmq-server openssl jq ca-certificates-mono.
# Usage: broker.sh start|stop|status   (FLEET_SETTINGS = settings file, FLEET_BROKER_DIR = state folder)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
settings="$(realpath "${FLEET_SETTINGS:-$here/settings.json}")"
dir="${FLEET_BROKER_DIR:-/tmp/fleetserver-broker}"
b() { jq -r ".Broker.$1" "$settings"; }
host="$(b Host)"; port="$(b Port)"; vhost="$(b VirtualHost)"

mkdir -p "$dir"
# The broker works in its state folder: an Erlang node whose working folder is deleted (a removed
# checkout) can no longer run OS commands, and rabbitmqctl then reports it as not running.
cd "$dir"; dir="$PWD"
export HOME="$dir" RABBITMQ_NODENAME="fleet@localhost" ERL_EPMD_ADDRESS=127.0.0.1
export RABBITMQ_CONFIG_FILE="$dir/rabbitmq.conf" RABBITMQ_ENABLED_PLUGINS_FILE="$dir/enabled_plugins"
export RABBITMQ_MNESIA_BASE="$dir/mnesia" RABBITMQ_LOG_BASE="$dir/log" RABBITMQ_PID_FILE="$dir/rabbit.pid"
export RABBITMQ_DIST_PORT=25679 RABBITMQ_SERVER_ADDITIONAL_ERL_ARGS="-kernel inet_dist_use_interface {127,0,0,1}"
bin=/usr/lib/rabbitmq/bin
ctl() { "$bin/rabbitmqctl" -q "$@"; }
running() { ctl status >/dev/null 2>&1; }

certs() {
  # The CA is made once per state folder; the server certificate names localhost, 127.0.0.1 and the
  # settings' host, since the client checks the name it connects to.
  if [ ! -f "$dir/ca.pem" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=FleetServer test CA" \
      -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
      -keyout "$dir/ca.key" -out "$dir/ca.pem" 2>/dev/null
    rm -f "$dir/server.pem"
  fi
  if [ ! -f "$dir/server.pem" ]; then
    openssl req -newkey rsa:2048 -nodes -subj "/CN=$host" -keyout "$dir/server.key" -out "$dir/server.csr" 2>/dev/null
    printf 'subjectAltName=DNS:localhost,DNS:%s,IP:127.0.0.1\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n' "$host" > "$dir/server.ext"
    openssl x509 -req -in "$dir/server.csr" -CA "$dir/ca.pem" -CAkey "$dir/ca.key" -CAcreateserial -days 825 \
      -extfile "$dir/server.ext" -out "$dir/server.pem" 2>/dev/null
  fi
  # Mono reads its own store: update-ca-certificates runs ca-certificates-mono's hook (cert-sync).
  local trusted=/usr/local/share/ca-certificates/fleetserver-ca.crt
  if ! cmp -s "$dir/ca.pem" "$trusted"; then
    cp "$dir/ca.pem" "$trusted"
    update-ca-certificates >/dev/null 2>&1
    [ -x /etc/ca-certificates/update.d/mono-keystore ] || cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
  fi
}

start() {
  if running; then echo "broker already running"; return 0; fi
  certs
  cat > "$dir/rabbitmq.conf" <<EOF
listeners.tcp = none
listeners.ssl.default = 127.0.0.1:$port
ssl_options.cacertfile = $dir/ca.pem
ssl_options.certfile = $dir/server.pem
ssl_options.keyfile = $dir/server.key
ssl_options.verify = verify_none
ssl_options.fail_if_no_peer_cert = false
EOF
  echo "[]." > "$dir/enabled_plugins"
  "$bin/rabbitmq-server" -detached >"$dir/startup.log" 2>&1
  for _ in $(seq 1 60); do running && break; sleep 1; done
  running || { echo "broker did not start, see $dir/log"; return 1; }
  ctl await_startup
  [ "$vhost" = "/" ] || ctl add_vhost "$vhost" 2>/dev/null || true
  ctl delete_user guest 2>/dev/null || true
  for who in Message Dtco BackOffice; do
    user="$(b ${who}User)"; pass="$(b ${who}Password)"
    ctl add_user "$user" "$pass" 2>/dev/null || ctl change_password "$user" "$pass"
    ctl set_permissions -p "$vhost" "$user" ".*" ".*" ".*"
  done
  echo "broker up: amqps://$host:$port vhost $vhost (CA $dir/ca.pem)"
}

stop() {
  if running; then ctl stop "$dir/rabbit.pid"; echo "broker stopped"; else echo "broker not running"; fi
  # epmd was started by the broker; it goes once no other Erlang node uses it.
  command -v epmd >/dev/null || return 0
  for _ in 1 2 3 4 5; do
    if ! epmd -names 2>/dev/null | grep -q "^name "; then epmd -kill >/dev/null 2>&1 || true; return 0; fi
    sleep 1
  done
}

case "${1:-}" in
  start) start ;;
  stop) stop ;;
  status) if running; then echo "broker running"; else echo "broker not running"; exit 1; fi ;;
  *) echo "usage: $0 start|stop|status"; exit 2 ;;
esac
