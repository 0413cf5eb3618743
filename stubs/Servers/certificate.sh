#!/usr/bin/env bash
# The TLS certificate of the outside servers' stand-ins (content, cross promotion, mail), made once a
# machine, as root (.ci/run runs it): a certificate authority that this machine trusts (installed with
# update-ca-certificates into the system store, which .NET on Linux reads) signs a server certificate
# for every host name of start/hosts, which the stand-ins load from $dir. The authority's key is thrown
# away once it has signed, so it vouches for nothing else. Made again when the host names change.
set -euo pipefail
cd "$(dirname "$0")/../.."
dir=/etc/ssl/stand-in-servers
names=$(cut -d' ' -f2- start/hosts)
if [ -f "$dir/server.pem" ] && [ "$(cat "$dir/names" 2>/dev/null)" = "$names" ]; then
	exit 0
fi
command -v openssl >/dev/null && command -v update-ca-certificates >/dev/null || { echo "openssl and ca-certificates missing"; exit 1; }
mkdir -p "$dir"
chmod 700 "$dir"
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
san=$(printf 'DNS:%s,' $names)
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Stand-in servers CA" \
	-addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
	-keyout "$tmp/ca.key" -out "$tmp/ca.pem" 2>/dev/null
openssl req -newkey rsa:2048 -nodes -subj "/CN=Stand-in servers" -keyout "$dir/server.key" -out "$tmp/server.csr" 2>/dev/null
printf 'subjectAltName=%s\nextendedKeyUsage=serverAuth\nbasicConstraints=CA:FALSE\n' "${san%,}" > "$tmp/server.ext"
openssl x509 -req -days 825 -in "$tmp/server.csr" -CA "$tmp/ca.pem" -CAkey "$tmp/ca.key" -CAcreateserial \
	-extfile "$tmp/server.ext" -out "$dir/server.pem" 2>/dev/null
cp "$tmp/ca.pem" /usr/local/share/ca-certificates/stand-in-servers.crt
update-ca-certificates >/dev/null 2>&1
echo "$names" > "$dir/names"
