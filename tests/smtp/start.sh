#!/bin/sh
# Starts the local SMTP server the report-mail tests use (Debian's python3-aiosmtpd, 127.0.0.1:25):
# every mail it receives is written into the maildir /tmp/pc-smtp/Maildir.
set -e
if [ -f /tmp/pc-smtp/pid ]; then kill "$(cat /tmp/pc-smtp/pid)" 2>/dev/null || true; sleep 1; fi
mkdir -p /tmp/pc-smtp/Maildir/new /tmp/pc-smtp/Maildir/cur /tmp/pc-smtp/Maildir/tmp
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox /tmp/pc-smtp/Maildir </dev/null >/tmp/pc-smtp/smtp.log 2>&1 &
echo $! > /tmp/pc-smtp/pid
for i in 1 2 3 4 5 6 7 8 9 10; do
  /usr/bin/python3 -c "import socket; socket.create_connection(('127.0.0.1', 25), 1)" 2>/dev/null && exit 0
  sleep 1
done
echo "SMTP server did not start" >&2; exit 1
