#!/usr/bin/env bash
# Serves the ASP.NET parts with fastcgi-mono-server4 behind nginx on 127.0.0.1:
#   /ITS  stubs/ITS, the claims service stand-in (http://127.0.0.1:$PORT/ITS/ITSWS.asmx)
#   /     PxForms (http://127.0.0.1:$PORT/Default.aspx)
# and starts the survey data service stand-in (stubs/SurveyDataService) on 127.0.0.1:8089, its
# data in $SURVEY_DATA (default stubs/SurveyDataService/data).
# Usage: ./serve.sh start | stop      (PORT defaults to 8088; logs in $SERVE_DIR)
set -eu
root=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8088}
FCGI_PORT=${FCGI_PORT:-9088}
dir=${SERVE_DIR:-/tmp/practiceoffice-serve}
SURVEY_DATA=${SURVEY_DATA:-$root/stubs/SurveyDataService/data}
stop() {
  [ -f "$dir/nginx.pid" ] && nginx -c "$dir/nginx.conf" -s stop 2>/dev/null || true
  for p in mono survey; do
    if [ -f "$dir/$p.pid" ]; then
      pid=$(cat "$dir/$p.pid")
      kill "$pid" 2>/dev/null || true
      while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
    fi
  done
  rm -f "$dir/nginx.pid" "$dir/mono.pid" "$dir/survey.pid"
}
case "${1:-start}" in
stop) stop ;;
start)
  stop
  mkdir -p "$dir"
  cat > "$dir/nginx.conf" <<CONF
worker_processes 1;
pid $dir/nginx.pid;
error_log $dir/nginx-error.log;
events {}
http {
  access_log off;
  client_max_body_size 100m;
  client_body_temp_path $dir/body;
  fastcgi_temp_path $dir/fastcgi;
  server {
    listen 127.0.0.1:$PORT;
    root $root;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
    }
  }
}
CONF
  nohup mono "$root/stubs/SurveyDataService/bin/Debug/net48/SurveyDataService.exe" \
    http://127.0.0.1:8089/SurveyDataService "$SURVEY_DATA" > "$dir/survey.log" 2>&1 &
  echo $! > "$dir/survey.pid"
  MONO_IOMAP=all nohup fastcgi-mono-server4 "/applications=/ITS:$root/stubs/ITS,/:$root/PxForms/src" \
    "/socket=tcp:127.0.0.1:$FCGI_PORT" > "$dir/mono.log" 2>&1 &
  echo $! > "$dir/mono.pid"
  nginx -c "$dir/nginx.conf"
  for i in $(seq 60); do
    curl -sf -o /dev/null "http://127.0.0.1:$PORT/ITS/ITSWS.asmx" &&
      curl -sf -o /dev/null "http://127.0.0.1:$PORT/WebForm1.aspx" && exit 0
    sleep 1
  done
  echo "serve.sh: the site did not answer; see $dir" >&2; exit 1 ;;
esac
