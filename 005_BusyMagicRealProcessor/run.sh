#!/usr/bin/env bash
# Starts the BusyMagicRealProcessor service here under Mono, with what it talks to, all on 127.0.0.1:
#   - prosody (Debian's package) as the XMPP server, on 127.0.0.1:5222, host name 127.0.0.1, with a user for each
#     line of the company folders' BusyMagicReal/UserMapping.txt and the receiving user mapp-user; it offers STARTTLS
#     with a certificate for 127.0.0.1 ($RUN/prosody/certs), which the service trusts in its own Mono store ($RUN/mono-config);
#   - the config API stand-in (stubs/XmppConfigApi) on the APIBaseUrl of App.config, answering 127.0.0.1:5222;
#   - the service itself with mono-service (Debian's mono-4.0-service), from a copy of its build in $RUN/service
#     whose Datapath.txt and SharedFolderPath.txt point at the folders $RUN/company and $RUN/shared.
# Usage: 005_BusyMagicRealProcessor/run.sh [start|stop]   ($RUN below is $BMRP_RUN, by default /tmp/busymagic)
# A line "Type|user|..." appended to $RUN/company/BusyMagicReal/DataSender.txt goes to mapp-user@127.0.0.1
# (password in $RUN/mapp-user.txt); a message sent to demo-company@127.0.0.1 reaches the engine stand-in, which
# records it in $RUN/engine/XMPPMessages.txt. The service logs to $RUN/service/ErrorLogs/.
set -euo pipefail
HERE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(dirname "$HERE")"
RUN="${BMRP_RUN:-/tmp/busymagic}"
HOST=127.0.0.1
XMPP_PORT=5222
API_PREFIX=http://127.0.0.1:8787/

stop() {
  if [ -f "$RUN/service.lock" ]; then kill "$(cat "$RUN/service.lock")" 2>/dev/null || true; rm -f "$RUN/service.lock"; fi
  if [ -f "$RUN/configapi.pid" ]; then kill "$(cat "$RUN/configapi.pid")" 2>/dev/null || true; rm -f "$RUN/configapi.pid"; fi
  if [ -f "$RUN/prosody/prosody.pid" ]; then kill "$(cat "$RUN/prosody/prosody.pid")" 2>/dev/null || true; fi
  echo "stopped"
}

if [ "${1:-start}" = stop ]; then stop; exit 0; fi

export MONO_IOMAP=all
cd "$ROOT"
dotnet build 005_BusyMagicRealProcessor/BusyMagicRealProcessor.csproj -nologo -v:q
dotnet build stubs/XmppConfigApi/XmppConfigApi.csproj -nologo -v:q
stop >/dev/null
sleep 1

mkdir -p "$RUN/service" "$RUN/company/BusyMagicReal" "$RUN/company/data" "$RUN/shared" "$RUN/engine" \
         "$RUN/prosody/data" "$RUN/prosody/certs"
cp -r 005_BusyMagicRealProcessor/bin/Debug/net48/. "$RUN/service/"
echo "$RUN/company" > "$RUN/service/Datapath.txt"
echo "$RUN/shared" > "$RUN/service/SharedFolderPath.txt"

# A demo company (Provider 1: data folder) unless the folder already has its users.
MAP="$RUN/company/BusyMagicReal/UserMapping.txt"
if [ ! -s "$MAP" ]; then
  echo "0001~|~Demo Company~|~2026~|~0~|~demo-company~|~demo-pass~|~1~|~$RUN/engine~|~$RUN/company/data" > "$MAP"
fi
[ -f "$RUN/mapp-user.txt" ] || echo "mapp-pass" > "$RUN/mapp-user.txt"
[ -f "$RUN/prosody/certs/$HOST.crt" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=$HOST" \
  -addext "subjectAltName=IP:$HOST" -keyout "$RUN/prosody/certs/$HOST.key" -out "$RUN/prosody/certs/$HOST.crt" 2>/dev/null
XDG_CONFIG_HOME="$RUN/mono-config" cert-sync --user "$RUN/prosody/certs/$HOST.crt" >/dev/null

CFG="$RUN/prosody/prosody.cfg.lua"
cat > "$CFG" <<EOF
-- prosody for BusyMagicRealProcessor: c2s on $HOST:$XMPP_PORT only (STARTTLS, no s2s), PLAIN sign-in.
run_as_root = true
pidfile = "$RUN/prosody/prosody.pid"
data_path = "$RUN/prosody/data"
certificates = "$RUN/prosody/certs"
log = { info = "$RUN/prosody/prosody.log"; error = "$RUN/prosody/prosody.err" }
interfaces = { "$HOST" }
c2s_ports = { $XMPP_PORT }
c2s_direct_tls_ports = { }
s2s_ports = { }
modules_enabled = { "roster"; "saslauth"; "tls"; "disco"; "ping"; "offline"; "posix" }
modules_disabled = { "s2s" }
authentication = "internal_plain"
c2s_require_encryption = false
allow_unencrypted_plain_auth = true
VirtualHost "$HOST"
EOF

# Users: XMPPUser / XMPPPwd (5th and 6th fields) of each UserMapping.txt line, and mapp-user.
register() { prosodyctl --config "$CFG" register "$1" "$HOST" "$2" >/dev/null 2>&1; }
register mapp-user "$(cat "$RUN/mapp-user.txt")"
cat "$RUN/service/Datapath.txt" "$RUN/service/SharedFolderPath.txt" | while read -r dir; do
  f="$dir/BusyMagicReal/UserMapping.txt"
  [ -f "$f" ] || continue
  awk -F'~\\|~' 'NF >= 9 { gsub(/^[ \t]+|[ \t\r]+$/, "", $5); gsub(/^[ \t]+|[ \t\r]+$/, "", $6); print tolower($5) "\t" $6 }' "$f" |
  while IFS=$'\t' read -r user pwd; do register "$user" "$pwd"; done
done

prosody --config "$CFG" -D
nohup mono stubs/XmppConfigApi/bin/Debug/net48/XmppConfigApi.exe "$API_PREFIX" "$HOST" "$XMPP_PORT" \
  > "$RUN/configapi.log" 2>&1 &
echo $! > "$RUN/configapi.pid"
for i in $(seq 50); do
  (exec 3<>/dev/tcp/$HOST/$XMPP_PORT) 2>/dev/null && (exec 3<>/dev/tcp/127.0.0.1/8787) 2>/dev/null && break
  sleep 0.2
done
XDG_CONFIG_HOME="$RUN/mono-config" mono-service -l:"$RUN/service.lock" -d:"$RUN/service" -m:BusyMagicRealProcessor "$RUN/service/BusyMagicRealProcessor.exe"
echo "started: prosody on $HOST:$XMPP_PORT, config API on $API_PREFIX, service in $RUN/service (stop: $0 stop)"
