#!/usr/bin/env bash
# Installs MariaDB (Debian's mariadb-server) when it is missing, starts it, creates the database and
# the API's user named in src/appsettings.json, and loads db/schema.sql and db/seed.sql.
# It can be run again: tables are kept, procedures are replaced and catalogue rows are not repeated.
set -euo pipefail
cd "$(dirname "$0")"

if [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin ping >/dev/null 2>&1; then
  service mariadb start >/dev/null
fi

# Database, user and password come from the connection string that the API uses.
read -r base usuario clave < <(python3 -c '
import json
cadena = json.load(open("../src/appsettings.json"))["ConnectionStrings"]["DefaultConnection"]
partes = dict(p.split("=", 1) for p in cadena.split(";") if p)
partes = {k.strip().lower(): v.strip() for k, v in partes.items()}
print(partes["database"], partes["uid"], partes["pwd"])')

mariadb <<SQL
CREATE DATABASE IF NOT EXISTS \`$base\` CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '$usuario'@'localhost' IDENTIFIED BY '$clave';
GRANT ALL PRIVILEGES ON \`$base\`.* TO '$usuario'@'localhost';
FLUSH PRIVILEGES;
SQL
mariadb "$base" < schema.sql
mariadb "$base" < seed.sql
echo "MariaDB ready: database $base"
