#!/usr/bin/env bash
# Starts a local OpenLDAP server (Debian slapd) for the LDAP tests of VELTETOR.Enterprise.Security.Tests:
# a directory answering as a small Active Directory domain (see ad.schema, directory.ldif) on
# ldap://127.0.0.1:${LDAP_TEST_PORT:-3389}, kept in a temp dir. Usage: start-slapd.sh  (stop: kill "$(cat <dir>/slapd.pid)")
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${LDAP_TEST_PORT:-3389}"
if ldapsearch -x -H "ldap://127.0.0.1:$port" -b "" -s base >/dev/null 2>&1; then
  echo "slapd already answers on 127.0.0.1:$port"; exit 0
fi
dir="$(mktemp -d /tmp/vt_slapd.XXXXXX)"
mkdir -p "$dir/data"
cat > "$dir/rootdse.ldif" <<LDIF
dn:
configurationNamingContext: cn=Configuration,dc=example,dc=test
rootDomainNamingContext: dc=example,dc=test
ldapServiceName: example.test:dc\$@EXAMPLE.TEST
LDIF
cat > "$dir/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $here/ad.schema
pidfile $dir/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
rootDSE $dir/rootdse.ldif
database mdb
maxsize 16777216
suffix "dc=example,dc=test"
rootdn "cn=admin,dc=example,dc=test"
directory $dir/data
access to attrs=userPassword by anonymous auth by * none
access to * by * read
CONF
slapadd -f "$dir/slapd.conf" -l "$here/directory.ldif" -q
slapd -f "$dir/slapd.conf" -h "ldap://127.0.0.1:$port/"
for _ in $(seq 50); do
  ldapsearch -x -H "ldap://127.0.0.1:$port" -b "" -s base >/dev/null 2>&1 && { echo "slapd on 127.0.0.1:$port ($dir)"; exit 0; }
  sleep 0.2
done
echo "slapd did not start" >&2; exit 1
