#!/usr/bin/env bash
# Installs what is missing, starts the local services the tests need, builds everything and runs all tests.
# Its last line is "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"

if ! command -v dotnet >/dev/null; then
  echo "the .NET SDK (10.0) is needed on PATH" >&2; exit 1
fi

# MariaDB on 127.0.0.1:3306 with a data directory of its own, and a user and database for the tests.
# Not strict: the models leave [IgnoreOnInsert] NOT NULL columns out of an INSERT and count on their implicit default.
services=$PWD/.ci-services
start_mariadb() {
  if ! command -v mariadbd >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server mariadb-client >/dev/null || return 1
  fi
  if ! mariadb-admin --protocol=tcp -h127.0.0.1 -P3306 -uroot ping >/dev/null 2>&1; then
    mkdir -p "$services"
    if [ ! -d "$services/mariadb/mysql" ]; then
      mariadb-install-db --user=root --datadir="$services/mariadb" --auth-root-authentication-method=normal >/dev/null || return 1
    fi
    mariadbd --user=root --datadir="$services/mariadb" --bind-address=127.0.0.1 --port=3306 \
      --socket="$services/mariadb.sock" --pid-file="$services/mariadb.pid" --log-error="$services/mariadb.log" &
    for _ in $(seq 60); do
      mariadb-admin --protocol=tcp -h127.0.0.1 -P3306 -uroot ping >/dev/null 2>&1 && break
      sleep 1
    done
  fi
  mariadb --protocol=tcp -h127.0.0.1 -P3306 -uroot -e "
    CREATE USER IF NOT EXISTS 'selroro'@'%' IDENTIFIED BY 'selroro';
    CREATE USER IF NOT EXISTS 'selroro'@'localhost' IDENTIFIED BY 'selroro';
    GRANT ALL PRIVILEGES ON *.* TO 'selroro'@'%' WITH GRANT OPTION;
    GRANT ALL PRIVILEGES ON *.* TO 'selroro'@'localhost' WITH GRANT OPTION;
    CREATE DATABASE IF NOT EXISTS selroro_test;
    SET GLOBAL sql_mode = 'ERROR_FOR_DIVISION_BY_ZERO,NO_AUTO_CREATE_USER,NO_ENGINE_SUBSTITUTION';"
}
start_mariadb || { echo "MariaDB did not start" >&2; echo "0 passed, 1 failed"; exit 1; }

export SELRORO_TEST_DB="${SELRORO_TEST_DB:-Server=127.0.0.1;Port=3306;User ID=selroro;Password=selroro;Database=selroro_test;ConvertZeroDateTime=True}"

# libgdiplus: System.Drawing (images, thumbnails, slips) on Linux.
if ! dpkg -s libgdiplus >/dev/null 2>&1; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq libgdiplus >/dev/null \
    || { echo "libgdiplus did not install" >&2; echo "0 passed, 1 failed"; exit 1; }
fi

# CUPS with two stand-ins for the shop's printers: SelroroPDF (cups-pdf: each job becomes a PDF in the PDF folder
# of the printing user's home) and SelroroRaw (a raw queue to 127.0.0.1:9100, where a network receipt printer
# listens). poppler-utils' pdftotext lets the tests read the PDFs.
start_cups() {
  if ! command -v cupsd >/dev/null || ! dpkg -s printer-driver-cups-pdf >/dev/null 2>&1 || ! command -v pdftotext >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq cups printer-driver-cups-pdf poppler-utils >/dev/null || return 1
  fi
  if [ "$(lpstat -r 2>/dev/null)" != "scheduler is running" ]; then
    cupsd || return 1
    for _ in $(seq 30); do
      [ "$(lpstat -r 2>/dev/null)" = "scheduler is running" ] && break
      sleep 1
    done
  fi
  # The default printer, on US Legal: a PrintDocument takes its page from the default printer when it is made,
  # and System.Drawing's CUPS code keeps no longer paper a default (a receipt roll is longer than A4).
  lpadmin -p SelroroPDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd -o PageSize=Legal 2>/dev/null || return 1
  lpadmin -d SelroroPDF || return 1
  # Raw jobs left from an earlier run would reach the next listener first.
  lpadmin -p SelroroRaw -E -v socket://127.0.0.1:9100 2>/dev/null || return 1
  cancel -a SelroroRaw 2>/dev/null || true
}
start_cups || { echo "CUPS did not start" >&2; echo "0 passed, 1 failed"; exit 1; }

# Redis on 127.0.0.1:6379 with a directory of its own, for the server's pub/sub (RedisClientFactory reads
# ConnectionStrings__redis).
start_redis() {
  if ! command -v redis-server >/dev/null; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq redis-server >/dev/null || return 1
  fi
  if [ "$(redis-cli -h 127.0.0.1 -p 6379 ping 2>/dev/null)" != "PONG" ]; then
    mkdir -p "$services/redis"
    redis-server --bind 127.0.0.1 --port 6379 --dir "$services/redis" --save "" --daemonize yes \
      --pidfile "$services/redis.pid" --logfile "$services/redis.log" || return 1
    for _ in $(seq 30); do
      [ "$(redis-cli -h 127.0.0.1 -p 6379 ping 2>/dev/null)" = "PONG" ] && break
      sleep 1
    done
  fi
}
start_redis || { echo "Redis did not start" >&2; echo "0 passed, 1 failed"; exit 1; }
export ConnectionStrings__redis="${ConnectionStrings__redis:-127.0.0.1:6379}"

# An FTP peer for the mall sales (GTO) uploads: the tests start Debian's pyftpdlib on 127.0.0.1:21.
# The PDF reports are written in DejaVu Sans.
if ! dpkg -s python3-pyftpdlib fonts-dejavu-core >/dev/null 2>&1; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq python3-pyftpdlib fonts-dejavu-core >/dev/null \
    || { echo "python3-pyftpdlib and fonts-dejavu-core did not install" >&2; echo "0 passed, 1 failed"; exit 1; }
fi

# Mono runs the Studio's .NET Framework programs and their tests (dotnet test starts net48 test hosts
# under mono; the peer service test starts 018's peer.exe under it);
# WinForms needs an X display: Xvfb on :99 where none is set.
if ! dpkg -s mono-complete >/dev/null 2>&1 || ! command -v Xvfb >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb >/dev/null \
    || { echo "mono-complete and xvfb did not install" >&2; echo "0 passed, 1 failed"; exit 1; }
fi
if [ -z "${DISPLAY:-}" ]; then
  # a socket left by an Xvfb that is gone would keep a new one from starting
  pgrep -f "Xvfb :99" >/dev/null || { rm -f /tmp/.X11-unix/X99 /tmp/.X99-lock; Xvfb :99 -nolisten tcp >/dev/null 2>&1 & sleep 1; }
  export DISPLAY=:99
fi

# Build every project (dotnet test alone builds only what the tests reference), then run the tests.
dotnet build Backend.sln -v q -clp:NoSummary || { echo "the build failed" >&2; echo "0 passed, 1 failed"; exit 1; }
log=$(mktemp)
dotnet test Backend.sln --no-build 2>&1 | tee "$log"
status=${PIPESTATUS[0]}

passed=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END {print s+0}')
rm -f "$log"
if [ "$status" -ne 0 ] && [ "$failed" -eq 0 ]; then failed=1; fi
echo "$passed passed, $failed failed"
exit "$status"
