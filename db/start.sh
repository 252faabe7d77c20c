#!/usr/bin/env bash
# Starts the private MariaDB server of the order service (sql_mode=ORACLE) on 127.0.0.1:33306,
# creates database pos and loads db/schema.sql and stubs/schema.sql. Safe to run twice.
set -euo pipefail
DB_DIR="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(dirname "$DB_DIR")"
RUN="$DB_DIR/run"
CNF="$RUN/my.cnf"
mkdir -p "$RUN"
cat > "$CNF" <<CNF
[mysqld]
datadir=$DB_DIR/data
socket=$RUN/mysqld.sock
pid-file=$RUN/mysqld.pid
log-error=$RUN/mysqld.err
port=33306
bind-address=127.0.0.1
user=root
sql_mode=ORACLE
lower_case_table_names=1
character-set-server=utf8mb4
collation-server=utf8mb4_general_ci
[client]
socket=$RUN/mysqld.sock
user=root
CNF
if [ ! -d "$DB_DIR/data/mysql" ]; then
  mariadb-install-db --defaults-file="$CNF" --auth-root-authentication-method=normal >/dev/null
fi
if ! mariadb-admin --defaults-file="$CNF" ping >/dev/null 2>&1; then
  mariadbd --defaults-file="$CNF" >/dev/null 2>&1 &
  for _ in $(seq 1 60); do
    mariadb-admin --defaults-file="$CNF" ping >/dev/null 2>&1 && break
    sleep 1
  done
fi
mariadb --defaults-file="$CNF" -e "CREATE DATABASE IF NOT EXISTS pos"
cat "$DB_DIR/schema.sql" "$ROOT/stubs/schema.sql" | mariadb --defaults-file="$CNF" pos
echo "database pos ready on 127.0.0.1:33306"
