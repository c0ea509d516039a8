#!/usr/bin/env bash
# Stops what start.sh started: Parse Server by its PID file, the private PostgreSQL cluster by pg_ctl.
set -uo pipefail
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
DATA="${SERVER_DATA:-$DIR/data}"; export SERVER_DATA="$DATA"

if [ -f "$DATA/parse.pid" ]; then
  PID="$(cat "$DATA/parse.pid")"
  if kill -0 "$PID" 2>/dev/null; then
    kill -TERM "$PID"
    for _ in $(seq 1 100); do kill -0 "$PID" 2>/dev/null || break; sleep 0.1; done
    kill -0 "$PID" 2>/dev/null && kill -KILL "$PID"
  fi
  rm -f "$DATA/parse.pid"
fi

if [ -f "$DATA/pg/PG_VERSION" ]; then
  PGBIN="$(dirname "$(ls -d /usr/lib/postgresql/*/bin/pg_ctl | sort -V | tail -1)")"
  if su postgres -s /bin/bash -c "'$PGBIN/pg_ctl' -D '$DATA/pg' status" >/dev/null 2>&1; then
    su postgres -s /bin/bash -c "'$PGBIN/pg_ctl' -D '$DATA/pg' -m fast -w stop" >/dev/null
  fi
fi
echo "stopped"
