#!/bin/bash
# Stand-in servers: points the code's host names at this machine through /etc/hosts and starts
# server.py (HTTP :80, FTP :21) in the background unless it already runs. The update folder gets
# the stand-in setup (stubs/setup) as version 1.0.1.0 of TORRITIX.
# Data folder: $TORRITIX_SERVER_DATA, else /tmp/torritix-server (layout: see server.py);
# the server's process id is kept in server.pid there.
set -e
DIR=$(cd "$(dirname "$0")" && pwd)
DATA=${TORRITIX_SERVER_DATA:-/tmp/torritix-server}
for h in updates.example ftp.updates.example diagnostics.example diag.example; do
    awk -v h="$h" '{ for (i = 2; i <= NF; i++) if ($i == h) f = 1 } END { exit !f }' /etc/hosts \
        || echo "127.0.0.1 $h" >> /etc/hosts
done
mkdir -p "$DATA/updates" "$DATA/uploads"
[ -f "$DATA/updates/TORRITIX_1.0.1.0.exe" ] || mcs -out:"$DATA/updates/TORRITIX_1.0.1.0.exe" "$DIR/../setup/Setup.cs"
up() { (exec 3<>/dev/tcp/127.0.0.1/21 && exec 4<>/dev/tcp/127.0.0.1/80) 2>/dev/null; }
if ! up; then
    setsid nohup /usr/bin/python3 "$DIR/server.py" "$DATA" > "$DATA/server.log" 2>&1 &
    echo $! > "$DATA/server.pid"
    for i in $(seq 50); do up && exit 0; sleep 0.2; done
    echo "stand-in server did not start, see $DATA/server.log" >&2
    exit 1
fi
