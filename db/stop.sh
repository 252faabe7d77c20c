#!/usr/bin/env bash
# Stops the private MariaDB server started by db/start.sh.
set -euo pipefail
DB_DIR="$(cd "$(dirname "$0")" && pwd)"
if [ -f "$DB_DIR/run/my.cnf" ]; then
  mariadb-admin --defaults-file="$DB_DIR/run/my.cnf" shutdown 2>/dev/null || true
fi
