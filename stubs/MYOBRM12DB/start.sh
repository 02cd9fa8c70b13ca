#!/bin/bash
# Stand-in for MYOB RetailManager's database server (AdaptorMYOBRM12): starts a private PostgreSQL server on
# 127.0.0.1 port 15432 with its data under /tmp/connector-pg-myobrm12, run by a non-root user (postgres when started
# as root), creates the role and database rm12 and loads schema.sql into it. Run again, it keeps a running server and
# reloads the schema (which empties every table). The DSN MYOBRM12 (stubs/odbc/myobrm12.ini) reaches it.
# Needs Debian's postgresql (server) and odbc-postgresql (ODBC driver).
set -eu
here=$(cd "$(dirname "$0")" && pwd)
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
data=/tmp/connector-pg-myobrm12
port=15432

# the server refuses to run as root
as_server_user() {
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

if [ ! -f "$data/PG_VERSION" ]; then
    mkdir -p "$data"
    [ "$(id -u)" = 0 ] && chown postgres: "$data"
    as_server_user "$bin/initdb" -D "$data" -U postgres -A trust -E UTF8 --locale=C >/dev/null
fi
if ! as_server_user "$bin/pg_ctl" -D "$data" status >/dev/null 2>&1; then
    as_server_user "$bin/pg_ctl" -D "$data" -l "$data/server.log" -w -o "-h 127.0.0.1 -p $port -k /tmp" start >/dev/null
fi

psql_admin() { "$bin/psql" -h 127.0.0.1 -p $port -U postgres -v ON_ERROR_STOP=1 -qtA "$@"; }
if [ -z "$(psql_admin -d postgres -c "SELECT 1 FROM pg_roles WHERE rolname = 'rm12'")" ]; then
    psql_admin -d postgres -c "CREATE ROLE rm12 LOGIN PASSWORD 'rm12'"
fi
if [ -z "$(psql_admin -d postgres -c "SELECT 1 FROM pg_database WHERE datname = 'rm12'")" ]; then
    psql_admin -d postgres -c "CREATE DATABASE rm12 OWNER rm12"
    # the adaptor writes dates as dd/MM/yyyy text, as RetailManager's Australian setting reads them
    psql_admin -d postgres -c "ALTER DATABASE rm12 SET DateStyle = 'ISO, DMY'"
fi
"$bin/psql" -h 127.0.0.1 -p $port -U rm12 -d rm12 -v ON_ERROR_STOP=1 -q -f "$here/schema.sql" >/dev/null
echo "MYOB RetailManager stand-in: PostgreSQL on 127.0.0.1:$port, database rm12, user rm12"
