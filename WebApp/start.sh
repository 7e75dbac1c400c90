#!/bin/bash
# Starts the program: builds, creates the database if it is missing, then runs the built WebApp folder
# in Mono's FastCGI server behind nginx, both on 127.0.0.1 (http://127.0.0.1:8080/). --stop stops both.
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN="$ROOT/run"
if [ "$1" = "--stop" ]; then
	[ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
	[ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
	exit 0
fi
export MONO_IOMAP=all
dotnet build "$ROOT/Norlelia.WebApp.csproj" -nologo -v:q
"$ROOT/db/create-db.sh"
mkdir -p "$RUN"
sed -e "s#@ROOT@#$ROOT#g" -e "s#@RUN@#$RUN#g" "$ROOT/nginx.conf" > "$RUN/nginx.conf"
nohup fastcgi-mono-server4 /applications=/:"$ROOT" /socket=tcp:127.0.0.1:9000 /loglevels=Standard \
	> "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf"
echo "started: http://127.0.0.1:8080/ (logs in $RUN)"
