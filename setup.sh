#!/usr/bin/env bash
# Installs what the tests need (Mono, libgdiplus, MariaDB), starts MariaDB and makes the database.
# Run as root; safe to run again.
set -euo pipefail
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
if ! command -v mono >/dev/null || ! command -v mariadb >/dev/null || ! dpkg -s libgdiplus >/dev/null 2>&1; then
  apt-get update
  apt-get install -y mono-complete libgdiplus mariadb-server
fi
# MySql.Data 6.9 cannot read the NULL collation ids of MariaDB 10.10+.
conf=/etc/mysql/mariadb.conf.d/90-orvar.cnf
if [ ! -f "$conf" ]; then
  printf '[mysqld]\nold_mode=NO_NULL_COLLATION_IDS\n' > "$conf"
  service mariadb restart || true
fi
service mariadb status >/dev/null 2>&1 || service mariadb start
mariadb <<SQL
CREATE DATABASE IF NOT EXISTS orvar CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'orvar'@'localhost' IDENTIFIED BY 'orvar';
GRANT ALL PRIVILEGES ON orvar.* TO 'orvar'@'localhost';
FLUSH PRIVILEGES;
SQL
mariadb orvar < Immediate.Orvar.Data/sql/schema.sql
