#!/bin/bash
# Starts the local MariaDB (Debian's server, installed when missing) and creates the test account
# torritix_test / torritix_test on 127.0.0.1:3306, allowed to create databases and users and to grant.
set -e
command -v mariadbd >/dev/null || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server; }
if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start || { mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld && (mysqld_safe >/dev/null 2>&1 &); }
    for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql <<'SQL'
CREATE USER IF NOT EXISTS 'torritix_test'@'%' IDENTIFIED BY 'torritix_test';
GRANT ALL PRIVILEGES ON *.* TO 'torritix_test'@'%' WITH GRANT OPTION;
SQL
