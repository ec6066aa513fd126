#!/usr/bin/env bash
# Starts (with a fresh Store database) or stops PostgreSQL and the SQL Server stand-in
# (stubs/SqlServer) that the library's data jobs reach at localhost:1433.
#   bash stubs/services.sh start | stop
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
version=$(ls /usr/lib/postgresql | sort -n | tail -1)
pidfile=/tmp/mercury-sqlserver-standin.pid
as_postgres() { runuser -u postgres -- "$@"; }

case "${1:-start}" in
start)
	pg_lsclusters -h | grep -q "^$version main" || pg_createcluster "$version" main
	pg_lsclusters -h | grep -q "^$version main .* online" || pg_ctlcluster "$version" main start
	until as_postgres pg_isready -q; do sleep 1; done
	as_postgres psql -tAc "SELECT 1 FROM pg_roles WHERE rolname = 'root'" | grep -q 1 || as_postgres createuser -s root
	[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
	for db in Store CALBETEC MERCURY_LOG User_Data; do
		dropdb --if-exists --force "$db"
		createdb "$db"
	done
	psql -v ON_ERROR_STOP=1 -q -d Store -f "$root/src/Database/Store.sql"
	dotnet build -nologo -v q "$root/stubs/SqlServer/SqlServerStandIn.csproj"
	nohup dotnet "$root/stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll" > /tmp/mercury-sqlserver-standin.log 2>&1 &
	echo $! > "$pidfile"
	until (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; do sleep 1; done
	echo "PostgreSQL $version and the SQL Server stand-in are running."
	;;
stop)
	[ -f "$pidfile" ] && kill "$(cat "$pidfile")" 2>/dev/null || true
	rm -f "$pidfile"
	pg_ctlcluster "$version" main stop || true
	;;
esac
