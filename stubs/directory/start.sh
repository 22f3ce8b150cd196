#!/bin/bash
# Stand-in for the domain's directory server: loads example.ldif into a fresh database in a
# temporary folder and starts slapd on 127.0.0.1 in the background. A running one is left alone.
here=$(cd "$(dirname "$0")" && pwd)
port=3890
answers() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
if ! answers; then
    db=$(mktemp -d)
    sed "s|@HERE@|$here|; s|@DB@|$db|" "$here/slapd.conf" > "$db/slapd.conf"
    slapadd -q -f "$db/slapd.conf" -l "$here/example.ldif" || exit 1
    /usr/sbin/slapd -f "$db/slapd.conf" -h "ldap://127.0.0.1:$port/" || exit 1
    for i in $(seq 50); do answers && break; sleep 0.2; done
    answers || { echo "slapd did not answer on port $port" >&2; exit 1; }
fi
echo "Domain: localhost:$port"
