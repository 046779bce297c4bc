#!/usr/bin/env bash
# Starts the stand-in server on 127.0.0.1 (port RPGSUITE_PORT, default 8080) with its data (stubs/CloudServer/data)
# and the app against it. Arguments go to the start: a user name and a password are typed into the login form; the
# user's commands are read from standard input (a terminal or a command file).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build RPGSuite.sln -v:q -nologo >&2
port=${RPGSUITE_PORT:-8080}
url=http://127.0.0.1:$port
# The app starts once the server says it is listening (it prints so when its start is done; no probe meets it halfway).
exec 3< <(exec dotnet stubs/CloudServer/bin/Debug/net10.0/CloudServer.dll $port < /dev/null)
server=$!
trap 'kill $server' EXIT
read -r listening <&3
echo "$listening"
cat <&3 &
export RPGSUITE_CLOUD_URL=$url RPGSUITE_SHOP_URL=$url/wp-json/wc/v1/ RPGSUITE_ASSETS_URL=$url RPGSUITE_MAP_URL=$url
export RPGSUITE_DATA=${RPGSUITE_DATA:-/tmp/rpgsuite}
dotnet start/bin/Debug/net10.0/Start.dll "$@"
