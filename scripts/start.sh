#!/usr/bin/env bash
# Starts the site: PostgreSQL (role and database "tds" created if missing, db/schema.sql loaded), the
# build, fastcgi-mono-server4 on 127.0.0.1:9000 and nginx on 127.0.0.1:8080.
set -euo pipefail
cd "$(dirname "$0")/.."
mkdir -p logs

version=$(ls /etc/postgresql | sort -n | tail -n 1)
pg_ctlcluster "$version" main start 2>/dev/null || pg_ctlcluster "$version" main status >/dev/null
as_postgres() { runuser -u postgres -- psql -qtAc "$1"; }
[ "$(as_postgres "SELECT 1 FROM pg_roles WHERE rolname = 'tds'")" = 1 ] || as_postgres "CREATE ROLE tds LOGIN PASSWORD 'tds'"
[ "$(as_postgres "SELECT 1 FROM pg_database WHERE datname = 'tds'")" = 1 ] || as_postgres "CREATE DATABASE tds OWNER tds"
PGPASSWORD=tds PGOPTIONS="--client-min-messages=warning" psql -h 127.0.0.1 -U tds -d tds -q -v ON_ERROR_STOP=1 -f db/schema.sql

dotnet build src/TdsWeb.csproj -nologo -v q

# Stop what an earlier start left running.
[ -f logs/fastcgi.pid ] && kill "$(cat logs/fastcgi.pid)" 2>/dev/null || true
[ -f logs/nginx.pid ] && nginx -p "$PWD/" -c scripts/nginx.conf -s stop 2>/dev/null || true
sleep 1

MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > logs/fastcgi.log 2>&1 &
echo $! > logs/fastcgi.pid
nginx -p "$PWD/" -c scripts/nginx.conf

url=http://127.0.0.1:8080/Challan/ChallansPaymentIntegration.aspx
for i in $(seq 60); do
    curl -sf -o /dev/null "$url" && break
    sleep 2
done
curl -sf -o /dev/null "$url" || { echo "The site did not answer at $url: see logs/"; exit 1; }
echo "The page is at $url"
