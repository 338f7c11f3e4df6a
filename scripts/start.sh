#!/usr/bin/env bash
# Builds and starts the waiter web app on http://127.0.0.1:${WEB_PORT:-8080}/ with what it needs:
# the SQL Server stand-in (stubs/SqlServer, database $SQL_DB or run/zalsatix.db made from Lib/Schema.sql),
# the Pavo terminal stand-in (stubs/Pavo), fastcgi-mono-server4 with the app and nginx in front of it.
# Logs and pids go to run/. scripts/stop.sh stops them.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run="$root/run"; mkdir -p "$run"
web_port=${WEB_PORT:-8080}; fcgi_port=${FCGI_PORT:-9000}; sql_port=${SQL_PORT:-1433}
pavo_serial=${PAVO_SERIAL:-PAV00000001}

up() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
wait_up() { for _ in $(seq 1 "${2:-60}"); do up "$1" && return 0; sleep 1; done; echo "port $1 did not open" >&2; return 1; }

dotnet build -v q -nologo "$root/stubs/SqlServer/SqlServer.csproj" >/dev/null
dotnet build -v q -nologo "$root/stubs/Pavo/Pavo.csproj" >/dev/null
dotnet build -v q -nologo "$root/ZalsaTix/ZalsaTix.csproj" >/dev/null

if ! up "$sql_port"; then
  nohup dotnet "$root/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" "$sql_port" "${SQL_DB:-$run/zalsatix.db}" "$root/Lib/Schema.sql" \
    >"$run/sqlserver.log" 2>&1 & echo $! >"$run/sqlserver.pid"
  wait_up "$sql_port"
fi
if ! up 4568; then
  nohup dotnet "$root/stubs/Pavo/bin/Debug/net10.0/Pavo.dll" "$pavo_serial" >"$run/pavo.log" 2>&1 & echo $! >"$run/pavo.pid"
  wait_up 4568
fi
if ! up "$fcgi_port"; then
  (cd "$root/ZalsaTix" && exec nohup fastcgi-mono-server4 /applications=/:"$root/ZalsaTix" \
    /socket=tcp:127.0.0.1:"$fcgi_port") >"$run/fastcgi.log" 2>&1 & echo $! >"$run/fastcgi.pid"
  wait_up "$fcgi_port"
fi
if ! up "$web_port"; then
  mkdir -p "$run/nginx"
  cat >"$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
  access_log $run/nginx-access.log;
  client_body_temp_path $run/nginx; proxy_temp_path $run/nginx; fastcgi_temp_path $run/nginx;
  uwsgi_temp_path $run/nginx; scgi_temp_path $run/nginx;
  server {
    listen 127.0.0.1:$web_port;
    root $root/ZalsaTix;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgi_port;
    }
  }
}
CONF
  nohup nginx -c "$run/nginx.conf" >"$run/nginx.log" 2>&1 &
  wait_up "$web_port"
fi
echo "ZalsaTix: http://127.0.0.1:$web_port/"
