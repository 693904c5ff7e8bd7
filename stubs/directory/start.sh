#!/bin/bash
# Stand-in for the Active Directory server: starts a throwaway OpenLDAP (slapd) on ldap://127.0.0.1:389/.
# Data dir: $LDAP_DATA (default /tmp/ralte-ldap), wiped on every run. Bind: cn=admin / secret. Run as root.
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
DATA="${LDAP_DATA:-/tmp/ralte-ldap}"
URI="ldap://127.0.0.1:389/"

"$HERE/stop.sh" >/dev/null 2>&1 || true
rm -rf "$DATA"
mkdir -p "$DATA/db"
sed -e "s|@DATA@|$DATA|g" -e "s|@CONFDIR@|$HERE|g" "$HERE/slapd.conf" > "$DATA/slapd.conf"
slaptest -Q -u -f "$DATA/slapd.conf"
slapadd -q -f "$DATA/slapd.conf" -b "" -l "$HERE/seed.ldif"
slapd -h "$URI" -f "$DATA/slapd.conf"

for i in $(seq 1 50); do
    if ldapsearch -x -LLL -H "$URI" -D cn=admin -w secret -b "" -s sub "(objectClass=user)" dn >/dev/null 2>&1; then
        echo "directory stand-in (slapd) up on $URI, bind cn=admin/secret, data $DATA"
        exit 0
    fi
    sleep 0.2
done
echo "slapd did not answer on $URI" >&2
exit 1
