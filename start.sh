#!/usr/bin/env bash
# Builds the site, prepares the database and serves http://127.0.0.1:8080/PointReport.aspx
# with fastcgi-mono-server4 behind nginx. Safe to run again: it restarts both.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p .run

dotnet build src/PointReport.csproj -nologo -v q

mysqladmin ping >/dev/null 2>&1 || service mariadb start
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS pos CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'pos'@'127.0.0.1' IDENTIFIED BY 'pos';
GRANT ALL ON pos.* TO 'pos'@'127.0.0.1';
SQL
mysql pos < db/schema.sql

nginx -p "$PWD/" -c conf/nginx.conf -e .run/error.log -s stop 2>/dev/null || true
[ -f .run/fastcgi.pid ] && kill "$(cat .run/fastcgi.pid)" 2>/dev/null && sleep 1 || true
nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > .run/fastcgi.log 2>&1 &
echo $! > .run/fastcgi.pid
nginx -p "$PWD/" -c conf/nginx.conf -e .run/error.log

# The first request waits while Mono compiles the page.
for i in $(seq 30); do
    curl -sf -o /dev/null --max-time 60 http://127.0.0.1:8080/PointReport.aspx && break
    sleep 2
done
echo "Open http://127.0.0.1:8080/PointReport.aspx"
