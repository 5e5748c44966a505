#!/usr/bin/env bash
# Starts this machine's MariaDB and gives the fee importer its login (feeimporter/feeimporter
# from 127.0.0.1), the one that windent.ini names.
set -eu
service mariadb start >/dev/null
mysql -e "CREATE USER IF NOT EXISTS 'feeimporter'@'127.0.0.1' IDENTIFIED BY 'feeimporter';
GRANT ALL ON *.* TO 'feeimporter'@'127.0.0.1';"
