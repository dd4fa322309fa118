#!/usr/bin/env bash
# Starts the console on 127.0.0.1: the SQL Server stand-in (stubs/SqlServer) and the pages on Mono's
# fastcgi-mono-server4 behind nginx. Stops both on Ctrl+C.
# Settings (environment): WEB_PORT (8080), SQL_PORT (1433), FCGI_PORT (9000), DATA_DIR (./data), SA_PASSWORD (Passw0rd).
set -e
cd "$(dirname "$0")"
ROOT=$PWD
WEB_PORT=${WEB_PORT:-8080} SQL_PORT=${SQL_PORT:-1433} FCGI_PORT=${FCGI_PORT:-9000}
DATA_DIR=${DATA_DIR:-$ROOT/data} SA_PASSWORD=${SA_PASSWORD:-Passw0rd}
RUN=$(mktemp -d /tmp/sqlentmanager.XXXXXX)

[ -n "$NO_BUILD" ] || {
	dotnet build src/SqlEntManager.csproj -nologo -v q
	dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q -o stubs/SqlServer/bin/out
}

trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$RUN"' EXIT
trap 'exit 0' INT TERM

dotnet stubs/SqlServer/bin/out/SqlServer.dll --port "$SQL_PORT" --data "$DATA_DIR" --sa-password "$SA_PASSWORD" &
fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:"$FCGI_PORT" > "$RUN/fastcgi.log" 2>&1 &
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
	access_log off;
	client_body_temp_path $RUN;
	fastcgi_temp_path $RUN;
	server {
		listen 127.0.0.1:$WEB_PORT;
		root $ROOT/src;
		location = / { rewrite ^ /Default.aspx last; }
		location / {
			fastcgi_pass 127.0.0.1:$FCGI_PORT;
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
		}
	}
}
CONF
nginx -c "$RUN/nginx.conf" &
echo "Open http://127.0.0.1:$WEB_PORT/ and connect to server 127.0.0.1,$SQL_PORT as sa with password $SA_PASSWORD"
wait
