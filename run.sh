#!/bin/bash
# ./run.sh start, stop, or test: reset the database, start the site, run the tests, stop.
set -e
cd "$(dirname "$0")"
sql() { su postgres -c "psql -qAt -c \"$1\""; }

start() {
    service postgresql start
    [ "$(sql "SELECT 1 FROM pg_roles WHERE rolname = 'ft'")" ] || sql "CREATE ROLE ft LOGIN PASSWORD 'ft'"
    if [ "$1" = reset ] || [ -z "$(sql "SELECT 1 FROM pg_database WHERE datname = 'ft'")" ]; then
        sql "DROP DATABASE IF EXISTS ft"
        sql "CREATE DATABASE ft OWNER ft"
        PGPASSWORD=ft psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U ft -d ft -f db/schema.sql
    fi
    dotnet build FT -v q -nologo
    fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 >/tmp/ft-fastcgi.log 2>&1 &
    echo $! >/tmp/ft-fastcgi.pid
    nginx -p "$PWD/" -c nginx.conf
    for i in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/Login.aspx && break; sleep 2; done
    echo "Site: http://127.0.0.1:8080/MF/PlaceOrder.aspx?Type=PURCHASE&SC=1"
}

stop() {
    nginx -p "$PWD/" -c nginx.conf -s stop || true
    kill "$(cat /tmp/ft-fastcgi.pid)" || true
    service postgresql stop
}

case "$1" in
    start) start ;;
    stop) stop ;;
    test) start reset; trap stop EXIT; dotnet test tests ;;
esac
