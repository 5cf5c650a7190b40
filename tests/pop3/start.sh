#!/bin/sh
# Starts the local POP3 server the mail tests use (dovecot, 127.0.0.1:110, user reports/secret).
set -e
here=$(cd "$(dirname "$0")" && pwd)
doveadm -c "$here/dovecot.conf" stop 2>/dev/null || true
doveadm stop 2>/dev/null || true
mkdir -p /tmp/pc-pop3/run /tmp/pc-pop3/state /tmp/pc-pop3/reports/Maildir/new /tmp/pc-pop3/reports/Maildir/cur /tmp/pc-pop3/reports/Maildir/tmp
chmod -R 0777 /tmp/pc-pop3/reports
dovecot -c "$here/dovecot.conf" </dev/null >/dev/null 2>&1
