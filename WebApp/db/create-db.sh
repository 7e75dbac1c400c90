#!/bin/sh
# Creates the database (default "norlelia") from the SQL files beside this script, in name order,
# if it does not exist yet; --recreate drops it first. Used by the start command, .ci/run and the tests.
set -e
DB=${NORLELIA_DB_NAME:-norlelia}
export PGHOST=${PGHOST:-127.0.0.1} PGUSER=${PGUSER:-postgres} PGPASSWORD=${PGPASSWORD:-postgres}
if [ "$1" = "--recreate" ]; then dropdb --if-exists "$DB"; fi
if ! psql -d postgres -tAc "select 1 from pg_database where datname='$DB'" | grep -q 1; then
	createdb "$DB"
	for f in "$(dirname "$0")"/*.sql; do
		if [ -e "$f" ]; then psql -v ON_ERROR_STOP=1 -q -d "$DB" -f "$f"; fi
	done
fi
