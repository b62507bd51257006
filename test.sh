#!/usr/bin/env bash
# Installs the Debian packages, starts MariaDB with the stubs/ database and the tests' rows, starts the site and runs the tests.
set -e
cd "$(dirname "$0")"
apt-get update -qq
DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-fastcgi-server4 nginx-light mariadb-server
service mariadb start
mysql < stubs/crp.sql
mysql crp < tests/seed.sql
bash start.sh
dotnet test tests
