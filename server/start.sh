#!/usr/bin/env bash
# Starts the OBREREN test backend: a private PostgreSQL cluster and Parse Server (loopback only),
# applies the schema and (re)seeds the data. Safe to run again while running.
# Usage: server/start.sh [--no-seed]
# Env: PARSE_PORT (61337) PARSE_APP_ID (OBREREN) PARSE_MASTER_KEY (OBREREN-master) PG_PORT (55432) SERVER_DATA (server/data)
set -euo pipefail
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
DATA="${SERVER_DATA:-$DIR/data}"; export SERVER_DATA="$DATA"
export PARSE_PORT="${PARSE_PORT:-61337}" PARSE_APP_ID="${PARSE_APP_ID:-OBREREN}"
export PARSE_MASTER_KEY="${PARSE_MASTER_KEY:-OBREREN-master}" PG_PORT="${PG_PORT:-55432}"
export PARSE_SERVER_URL="http://127.0.0.1:$PARSE_PORT/parse"
SEED=1
for a in "$@"; do case "$a" in --no-seed) SEED=0 ;; esac; done

# 1. Install what is missing.
if ! ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
PGBIN="$(dirname "$(ls -d /usr/lib/postgresql/*/bin/initdb | sort -V | tail -1)")"
[ -d "$DIR/node_modules" ] || (cd "$DIR" && npm ci --no-audit --no-fund)

# 2. Private PostgreSQL cluster under data/pg; its socket and log in data/pgrun.
mkdir -p "$DATA/pg" "$DATA/pgrun"
chown postgres:postgres "$DATA/pg" "$DATA/pgrun"
chmod 755 "$DATA"  # postgres must be able to reach its dirs
as_pg() { su postgres -s /bin/bash -c "$1"; }
if [ ! -f "$DATA/pg/PG_VERSION" ]; then
  as_pg "'$PGBIN/initdb' -D '$DATA/pg' -U postgres --auth=trust -E UTF8 --locale=C.UTF-8" >/dev/null
fi
if ! as_pg "'$PGBIN/pg_ctl' -D '$DATA/pg' status" >/dev/null 2>&1; then
  as_pg "'$PGBIN/pg_ctl' -D '$DATA/pg' -l '$DATA/pgrun/pg.log' -w \
    -o \"-c listen_addresses=127.0.0.1 -p $PG_PORT -k '$DATA/pgrun'\" start" >/dev/null
fi
PSQL=("$PGBIN/psql" -h 127.0.0.1 -p "$PG_PORT" -U postgres -d postgres -tAq)
if [ "$("${PSQL[@]}" -c "SELECT 1 FROM pg_database WHERE datname='parse'")" != "1" ]; then
  "${PSQL[@]}" -c "CREATE DATABASE parse"
fi

# 2b. Certificate for the https side of the port (127.0.0.1, localhost), made once and trusted by this machine
#     (system store, which .NET on Linux reads); the subject names the port, so instances on other ports do not clash.
if [ ! -f "$DATA/tls/cert.pem" ]; then
  mkdir -p "$DATA/tls"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/O=OBREREN/CN=OBREREN Parse Server $PARSE_PORT" \
    -addext "subjectAltName=IP:127.0.0.1,DNS:localhost" -keyout "$DATA/tls/key.pem" -out "$DATA/tls/cert.pem" 2>/dev/null
fi
TRUSTED="/usr/local/share/ca-certificates/obreren-parse-$PARSE_PORT.crt"
if ! cmp -s "$DATA/tls/cert.pem" "$TRUSTED"; then
  cp "$DATA/tls/cert.pem" "$TRUSTED" && update-ca-certificates >/dev/null 2>&1
fi

# 3. Parse Server in the background (unless ours is already running).
health() { curl -sf "$PARSE_SERVER_URL/health" >/dev/null 2>&1; }
if ! { [ -f "$DATA/parse.pid" ] && kill -0 "$(cat "$DATA/parse.pid")" 2>/dev/null; }; then
  (cd "$DIR"; nohup node index.js >>"$DATA/parse.log" 2>&1 & echo $! >"$DATA/parse.pid")
fi
for _ in $(seq 1 300); do health && break; sleep 0.1; done
health || { echo "parse-server did not become healthy; see $DATA/parse.log" >&2; exit 1; }

# 4. Schema, then seed (the seed wipes its classes first, so dates stay relative to today).
node "$DIR/schema.js"
if [ "$SEED" = 1 ]; then rm -f "$DATA/files/"*; node "$DIR/seed.js"; fi
echo "Parse Server: $PARSE_SERVER_URL (also https), app id $PARSE_APP_ID, PostgreSQL 127.0.0.1:$PG_PORT"
