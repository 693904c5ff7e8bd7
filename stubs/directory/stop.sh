#!/bin/bash
# Stand-in for the Active Directory server: stops the slapd started by start.sh (pid file in $LDAP_DATA).
DATA="${LDAP_DATA:-/tmp/ralte-ldap}"
PIDFILE="$DATA/slapd.pid"
[ -f "$PIDFILE" ] || exit 0
PID="$(cat "$PIDFILE")"
kill "$PID" 2>/dev/null || { rm -f "$PIDFILE"; exit 0; }
for i in $(seq 1 50); do kill -0 "$PID" 2>/dev/null || break; sleep 0.1; done
kill -0 "$PID" 2>/dev/null && kill -9 "$PID"
rm -f "$PIDFILE"
echo "directory stand-in stopped"
