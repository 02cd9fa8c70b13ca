#!/bin/bash
# Stand-in for MYOB Premier's company file (AdaptorMYOBPrem195): builds premier_functions.c (DECODE and CONCAT
# as MYOB's ODBC driver has them) into /tmp/connector-odbc/myobprem195_functions.so, which the SQLite3 ODBC driver
# loads for the DSNs MYOBPrem195 and MYOBPrem195Write (stubs/odbc/myobprem195.ini), and creates the database
# /tmp/connector-odbc/myobprem195.db from stubs/odbc/myobprem195.sql when it is missing. Run again, it rebuilds
# the library only when the source is newer and keeps the database and its rows (delete the file for a new one).
# Needs gcc, sqlite3, unixodbc and libsqliteodbc (Debian).
set -eu
here=$(cd "$(dirname "$0")" && pwd)
dir=/tmp/connector-odbc
lib=$dir/myobprem195_functions.so
db=$dir/myobprem195.db
mkdir -p "$dir"
if [ ! -f "$lib" ] || [ "$here/premier_functions.c" -nt "$lib" ]; then
    gcc -shared -fPIC -O2 -o "$lib.tmp" "$here/premier_functions.c" -l:libsqlite3.so.0
    mv "$lib.tmp" "$lib"
fi
if [ ! -f "$db" ]; then
    sqlite3 "$db.tmp" < "$here/../odbc/myobprem195.sql"
    mv "$db.tmp" "$db"
fi
echo "MYOB Premier stand-in: $db (DSNs MYOBPrem195, MYOBPrem195Write), functions $lib"
