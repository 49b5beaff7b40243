#!/usr/bin/env bash
# Stand-in for Active Directory: Samba's AD domain controller (Debian's samba-ad-dc),
# a throwaway domain EXAMPLE.TEST served on 127.0.0.1:389 only, seeded with test objects.
# Run as root; safe to run again (an existing domain is reused, a running server is kept).
set -euo pipefail
DIR=${AD_STANDIN_DIR:-/var/tmp/bulkadexport-ad}
PASS=${AD_ADMIN_PASSWORD:-Passw0rd.Export1}
BASE="DC=example,DC=test"
CONF="$DIR/etc/smb.conf"
PIDFILE="$DIR/samba.pid"
AUTH=(-H ldap://127.0.0.1 --simple-bind-dn=Administrator@example.test "--password=$PASS" -s "$CONF")

if [ ! -f "$DIR/seeded" ]; then
    if [ -f "$PIDFILE" ]; then kill "$(cat "$PIDFILE")" 2> /dev/null && sleep 2 || true; fi
    rm -rf "$DIR"
    mkdir -p "$DIR"
    samba-tool domain provision --targetdir="$DIR" --realm=EXAMPLE.TEST --domain=EXAMPLE \
        --server-role=dc --dns-backend=NONE "--adminpass=$PASS" --host-ip=127.0.0.1 \
        --option="interfaces = lo" --option="bind interfaces only = yes" > "$DIR/provision.log"
    sed -i 's/^\[global\]/[global]\n\tldap server require strong auth = no/' "$CONF"
fi

if ! { [ -f "$PIDFILE" ] && kill -0 "$(cat "$PIDFILE")" 2> /dev/null; }; then
    samba -s "$CONF" -D --option="server services=ldap" --option="pid directory=$DIR"
fi
for i in $(seq 60); do
    ldapsearch -x -H ldap://127.0.0.1 -b "" -s base > /dev/null 2>&1 && break
    sleep 1
done

if [ ! -f "$DIR/seeded" ]; then
    for i in $(seq -w 1 12); do
        samba-tool user create "user$i" "Us3r.Pass$i" --given-name="Given$i" --surname="Surname$i" \
            --mail-address="user$i@example.test" --description="Test user $i" "${AUTH[@]}" > /dev/null
    done
    for c in ws01 ws02 srv01; do samba-tool computer create "$c" "${AUTH[@]}" > /dev/null; done
    for g in Sales Support Admins; do
        samba-tool group add "$g" --description="$g group" "${AUTH[@]}" > /dev/null
    done
    for n in 1 2 3; do
        samba-tool contact add --given-name="Contact$n" --surname="Partner$n" \
            --mail-address="contact$n@partner.test" "${AUTH[@]}" > /dev/null
    done
    # Let an anonymous bind (what a current-credentials bind becomes on Mono) read the domain.
    ldapmodify -x -H ldap://127.0.0.1 -D Administrator@example.test -w "$PASS" > /dev/null <<LDIF
dn: CN=Directory Service,CN=Windows NT,CN=Services,CN=Configuration,$BASE
changetype: modify
replace: dSHeuristics
dSHeuristics: 0000002
LDIF
    samba-tool dsacl set --objectdn="$BASE" --sddl="(A;CI;RPLCLORC;;;AN)" "${AUTH[@]}" > /dev/null
    touch "$DIR/seeded"
fi
echo "AD stand-in: ldap://127.0.0.1/$BASE (Administrator@example.test / $PASS)"
