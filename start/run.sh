#!/usr/bin/env bash
# Starts the stand-in server on 127.0.0.1:8080 with its data (stubs/CloudServer/data) and the app against it.
# Arguments go to the start: a user name and a password are typed into the login form.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build RPGSuite.sln -v:q -nologo
url=http://127.0.0.1:8080
dotnet stubs/CloudServer/bin/Debug/net10.0/CloudServer.dll 8080 &
server=$!
trap 'kill $server' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/8080) 2>/dev/null; do sleep 0.2; done
export RPGSUITE_CLOUD_URL=$url RPGSUITE_SHOP_URL=$url/wp-json/wc/v1/ RPGSUITE_ASSETS_URL=$url RPGSUITE_MAP_URL=$url
export RPGSUITE_DATA=${RPGSUITE_DATA:-/tmp/rpgsuite}
dotnet start/bin/Debug/net10.0/Start.dll "$@"
