#!/bin/sh
# Installs what is missing, starts the site on a fresh database, runs the tests over HTTP and
# stops the site.
cd "$(dirname "$0")"
for p in mono-fastcgi-server4 mono-mcs libmono-sqlite4.0-cil nginx-light sqlite3 curl; do
    dpkg -s "$p" > /dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing || exit 1
fi
./start.sh stop
rm -f src/App_Data/IPO.db src/App_Data/ErrorLog.txt
./start.sh || exit 1
dotnet test tests
status=$?
./start.sh stop
exit $status
