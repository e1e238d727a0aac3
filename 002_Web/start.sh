#!/usr/bin/env bash
# Serves the site in src/ on http://127.0.0.1:$PORT (default 8080): nginx in front of Mono's
# fastcgi-mono-server4. Build it first (dotnet build); Ctrl-C stops both.
set -eu
site="$(cd "$(dirname "$0")/src" && pwd)"
port="${PORT:-8080}"
run="$(mktemp -d)"
cat > "$run/nginx.conf" <<CONF
user $(id -un);
daemon off;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass unix:$run/fastcgi.sock;
    }
  }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 /applications=/:"$site" /socket=unix:"$run/fastcgi.sock" &
nginx -e stderr -p "$run" -c "$run/nginx.conf" &
echo "Serving $site on http://127.0.0.1:$port/"
wait
