#!/usr/bin/env bash
# Stand-in for the host's SQL Server: starts PostgreSQL on 127.0.0.1, loads the host database
# (db.sql) anew and starts the TDS stand-in (tds/, built by the README's build command) on
# 127.0.0.1:14330 in the background.
# Its pid goes to stubs/tds/pid: kill "$(cat stubs/tds/pid)" stops it.
set -e
cd "$(dirname "$0")"
[ -f tds/pid ] && kill "$(cat tds/pid)" 2>/dev/null || true
pg_ctlcluster 15 main start -- -o "-c listen_addresses=127.0.0.1" || pg_ctlcluster 15 main status
runuser -u postgres -- psql -q -c "set client_min_messages = warning" -c "drop database if exists mm50" -c "drop role if exists mm50" \
    -c "create role mm50 login password 'mm50'" -c "create database mm50 owner mm50"
psql -q -v ON_ERROR_STOP=1 "postgresql://mm50:mm50@127.0.0.1/mm50" -f db.sql
nohup dotnet tds/bin/Debug/net10.0/tds.dll 14330 "Host=127.0.0.1;Username=mm50;Password=mm50;Database=mm50" > tds/log 2>&1 &
echo $! > tds/pid
for i in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null && exit 0; sleep 0.2; done
cat tds/log; exit 1
