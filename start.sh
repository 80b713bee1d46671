#!/usr/bin/env bash
# start.sh [SITE_DIR] [PORT]: builds Talnevia.fun, copies Talnevia.fun.dll into SITE_DIR/bin/ and serves
# SITE_DIR (example/ unless told) on http://127.0.0.1:PORT (8080 unless told) with fastcgi-mono-server4
# behind nginx, until stopped.
set -e
root=$(cd "$(dirname "$0")" && pwd)
site=$(cd "${1:-$root/example}" && pwd)
port=${2:-8080}
fcgi=$((port + 1000))
dotnet build "$root/Talnevia.fun.csproj" -nologo -v q
mkdir -p "$site/bin"
cp "$root/bin/Debug/net48/Talnevia.fun.dll" "$site/bin/"
tmp=$(mktemp -d)
cat > "$tmp/nginx.conf" <<CONF
daemon off;
user root;
pid $tmp/nginx.pid;
error_log $tmp/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $tmp/body;
  fastcgi_temp_path $tmp/fastcgi;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      fastcgi_pass 127.0.0.1:$fcgi;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:$fcgi &
trap 'kill $! 2>/dev/null; rm -rf "$tmp"' EXIT
echo "serving $site on http://127.0.0.1:$port/"
nginx -c "$tmp/nginx.conf"
