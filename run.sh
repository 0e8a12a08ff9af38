#!/usr/bin/env bash
# Builds the site and its stand-ins, starts MariaDB, the stand-in services (http://127.0.0.1:8081/)
# and the site (http://127.0.0.1:8080/), installing what is missing first.
#   bash run.sh start   keeps serving until stopped
#   bash run.sh test    starts everything on fresh databases, then runs the tests in tests/
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/build/run
mode=${1:-start}

missing=()
for p in mono-fastcgi-server4 mono-mcs nginx-light mariadb-server libgdiplus fonts-wqy-zenhei gcc curl; do
  dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
done
command -v npm >/dev/null || missing+=(npm)
if [ "${#missing[@]}" -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

# Build: the site into src/bin, the stand-in services into stubs/web/bin, the contour stand-in,
# and the browser's MD5 script from the npm package blueimp-md5.
dotnet build src/XF_Web_Concise.csproj -nologo -v q
dotnet build stubs/web/StubServices.csproj -nologo -v q
gcc -shared -fPIC -O2 -o src/bin/libDllDrawManContour.so stubs/contour/DllDrawManContour.c
ln -sfn App_Data src/App_data   # HzPic.aspx reads ~/App_data/; Mono's file names are case-sensitive
if [ ! -f src/js/md5.min.js ]; then
  npm install --silent --no-save --prefix build/npm blueimp-md5@2.19.0
  mkdir -p src/js && cp build/npm/node_modules/blueimp-md5/js/md5.min.js src/js/
fi

# MariaDB: the main database xfdb and the backup one xfbudb, user xf on 127.0.0.1.
# Oracle's unquoted names are case-insensitive (the site writes EDZ_ORDER_ID and edz_order_id).
cnf=/etc/mysql/mariadb.conf.d/99-xf-oracle-names.cnf
if [ ! -f $cnf ]; then
  printf '[mysqld]\nlower_case_table_names=1\n' > $cnf
  service mariadb stop >/dev/null 2>&1 || true
fi
mysqladmin ping >/dev/null 2>&1 || service mariadb start >/dev/null
if [ "$mode" = test ]; then mysql -e "drop database if exists xfdb; drop database if exists xfbudb"; fi
if ! mysql -e "use xfdb" 2>/dev/null; then
  mysql -e "create database xfdb; create database xfbudb;
    create user if not exists 'xf'@'127.0.0.1' identified by 'xf';
    grant all on xfdb.* to 'xf'@'127.0.0.1'; grant all on xfbudb.* to 'xf'@'127.0.0.1';"
  mysql xfdb < db/schema.sql
  mysql xfbudb < db/schema.sql
fi

# The stand-in services and the site under Mono's FastCGI server, behind nginx. Each server's process id
# is kept in build/run/*.pid, and only those processes are stopped before starting again.
stop() {
  for f in "$RUN"/*.pid; do
    pid=$(cat "$f" 2>/dev/null) && grep -qsaF "$ROOT" "/proc/$pid/cmdline" && { kill "$pid" || true; }
    rm -f "$f"
  done
}
mkdir -p "$RUN/tmp" "$RUN/E:"   # Callback.aspx writes E:\1.txt, which Mono maps to ./E:/1.txt
stop
sleep 1
cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN/tmp/body; proxy_temp_path $RUN/tmp/proxy; fastcgi_temp_path $RUN/tmp/fastcgi;
  uwsgi_temp_path $RUN/tmp/uwsgi; scgi_temp_path $RUN/tmp/scgi;
  server { listen 127.0.0.1:8080; root $ROOT/src; index default.aspx;
    location / { fastcgi_pass 127.0.0.1:9000; include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO ""; fastcgi_param HTTP_HOST \$host:\$server_port; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; } }
  server { listen 127.0.0.1:8081; root $ROOT/stubs/web;
    location / { fastcgi_pass 127.0.0.1:9001; include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO ""; fastcgi_param HTTP_HOST \$host:\$server_port; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; } }
}
CONF
export MONO_IOMAP=all LD_LIBRARY_PATH=$ROOT/src/bin
cd "$RUN"
fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9000 > "$RUN/site.log" 2>&1 &
echo $! > "$RUN/site.pid"
fastcgi-mono-server4 /applications=/:"$ROOT/stubs/web" /socket=tcp:127.0.0.1:9001 > "$RUN/stubs.log" 2>&1 &
echo $! > "$RUN/stubs.pid"
nginx -c "$RUN/nginx.conf"
cd "$ROOT"
for url in http://127.0.0.1:8080/BackGroundWork.aspx http://127.0.0.1:8081/resources/configfiles/expfee.xml; do
  for i in $(seq 120); do curl -sf -o /dev/null "$url" && break; sleep 1; done
done
echo "serving http://127.0.0.1:8080/ (stand-ins on http://127.0.0.1:8081/)"

if [ "$mode" = test ]; then
  trap stop EXIT
  dotnet test tests/XF.Tests.csproj -nologo
else
  wait
fi
