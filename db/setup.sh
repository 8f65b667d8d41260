#!/bin/bash
# 安装、启动 MariaDB 并载入 uscore 库（可重复执行）
set -e
cd "$(dirname "$0")"
export PATH="$PATH:/usr/sbin:/usr/bin"

if ! command -v mariadbd >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld
    (mysqld_safe >/dev/null 2>&1 &)
    for i in $(seq 1 60); do
        mysqladmin ping >/dev/null 2>&1 && break
        sleep 1
    done
    mysqladmin ping >/dev/null
fi

mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS uscore DEFAULT CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'uscore'@'localhost' IDENTIFIED BY 'uscore';
CREATE USER IF NOT EXISTS 'uscore'@'127.0.0.1' IDENTIFIED BY 'uscore';
GRANT ALL PRIVILEGES ON uscore.* TO 'uscore'@'localhost';
GRANT ALL PRIVILEGES ON uscore.* TO 'uscore'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
mysql --default-character-set=utf8mb4 uscore < schema.sql
echo "uscore database ready"
