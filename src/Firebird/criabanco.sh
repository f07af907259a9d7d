#!/bin/sh
# Creates the company Firebird database <file.fdb> from schema.sql (plus seed.sql when a 2nd argument is given),
# with isql-fb on the embedded engine (no server). Needs: apt-get install firebird3.0-server-core firebird3.0-utils libfbclient2
set -e
[ -n "$1" ] || { echo "uso: $0 <arquivo.fdb> [seed]" >&2; exit 2; }
dir=$(cd "$(dirname "$0")" && pwd)
sql="${TMPDIR:-/tmp}/criabanco.$$.sql"
trap 'rm -f "$sql"' EXIT
{
  echo "SET SQL DIALECT 3; SET NAMES UTF8;"
  echo "CREATE DATABASE '$(echo "$1" | sed "s/'/''/g")' PAGE_SIZE 8192 DEFAULT CHARACTER SET ISO8859_1;"
  cat "$dir/schema.sql"
  if [ -n "$2" ]; then cat "$dir/seed.sql"; fi
} > "$sql"
isql-fb -q -b -m -i "$sql"
