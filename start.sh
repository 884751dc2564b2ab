#!/bin/sh
# Starts the site on http://127.0.0.1:8080/ (fastcgi-mono-server4 behind nginx), making the
# database from src/App_Data/IPO.sql when it is missing. ./start.sh stop stops both.
cd "$(dirname "$0")"
mkdir -p run
for name in nginx mono; do
    if [ -f run/$name.pid ]; then
        pid=$(cat run/$name.pid)
        kill "$pid" 2> /dev/null
        while kill -0 "$pid" 2> /dev/null; do sleep 0.2; done
        rm -f run/$name.pid
    fi
done
[ "$1" = stop ] && exit 0
[ -f src/App_Data/IPO.db ] || sqlite3 src/App_Data/IPO.db < src/App_Data/IPO.sql || exit 1
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$(pwd)/src" /socket=tcp:127.0.0.1:9000 > run/mono.log 2>&1 &
echo $! > run/mono.pid
nginx -p "$(pwd)" -c nginx.conf || exit 1
# The first request compiles the pages; the site is up once the sign-in page answers.
for i in $(seq 120); do
    curl -sf -o /dev/null http://127.0.0.1:8080/stubs/Login.aspx && echo "http://127.0.0.1:8080/" && exit 0
    sleep 1
done
echo "the site did not start: see run/mono.log" >&2
exit 1
