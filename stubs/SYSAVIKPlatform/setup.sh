#!/bin/bash
# Stand-in for the SYSAVIK ecommerce platform: makes the stand-in's self-signed certificate for 127.0.0.1 (kept in
# /tmp, not committed) and trusts it in Mono's user certificate store (the btls store, new-certs/Trust), so that
# the connector's own HTTPS requests to the stand-in pass Mono's certificate validation.
# Usage: setup.sh          make the certificate when missing and trust it; prints the .pfx file for the stand-in
#        setup.sh remove   take the certificate out of Mono's user store again
set -eu
folder=${SYSAVIK_PLATFORM_CERT_DIR:-/tmp/connector-sysavik-platform}
trust="${XDG_CONFIG_HOME:-$HOME/.config}/.mono/new-certs/Trust"
if [ "${1:-}" = "remove" ]; then
    [ -f "$folder/platform.pem" ] && rm -f "$trust/$(openssl x509 -in "$folder/platform.pem" -noout -hash).0"
    exit 0
fi
mkdir -p "$folder"
if [ ! -f "$folder/platform.pfx" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -keyout "$folder/platform.key" -out "$folder/platform.pem" -days 3650 \
        -subj "/CN=127.0.0.1" -addext "subjectAltName=IP:127.0.0.1" 2>/dev/null
    # Mono reads PKCS#12 files with the older SHA1/3DES protection only.
    openssl pkcs12 -export -in "$folder/platform.pem" -inkey "$folder/platform.key" -out "$folder/platform.pfx" -passout pass: \
        -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
fi
mkdir -p "$trust"
cp "$folder/platform.pem" "$trust/$(openssl x509 -in "$folder/platform.pem" -noout -hash).0"
echo "$folder/platform.pfx"
