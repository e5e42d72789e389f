#!/bin/bash
# Stand-in for the mail host's POP3 server: Debian's dovecot (apt-get install -y dovecot-pop3d) on
# 127.0.0.1, POP3 over SSL (EmailToIncident connects with useSsl = true), one user, a self-signed certificate,
# all config and state in RUNDIR; nothing under /etc is used or changed.
#   usage: pop3-server.sh PORT MAILDIR USER PASSWORD [RUNDIR]   (starts it and returns)
#   stop:  dovecot -c RUNDIR/dovecot.conf stop
# MAILDIR is the user's Maildir: put messages in MAILDIR/new/ (one RFC 822 file each).
# The mail processes run as "nobody" (dovecot serves no mail as root), so MAILDIR is chowned to it.
set -e
[ $# -ge 4 ] || { echo "usage: $0 PORT MAILDIR USER PASSWORD [RUNDIR]" >&2; exit 2; }
PORT=$1; USER_NAME=$3; PASSWORD=$4
MAILDIR=$(realpath -m "$2"); RUN=$(realpath -m "${5:-/tmp/pop3-$PORT}")
mkdir -p "$MAILDIR/new" "$MAILDIR/cur" "$MAILDIR/tmp" "$RUN"
chown -R nobody:nogroup "$MAILDIR"
[ -f "$RUN/key.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=127.0.0.1 \
    -addext subjectAltName=IP:127.0.0.1,DNS:localhost -keyout "$RUN/key.pem" -out "$RUN/cert.pem" 2>/dev/null
printf '%s:{PLAIN}%s\n' "$USER_NAME" "$PASSWORD" > "$RUN/passwd"
cat > "$RUN/dovecot.conf" <<CONF
base_dir = $RUN/run
state_dir = $RUN/state
log_path = $RUN/dovecot.log
protocols = pop3
listen = 127.0.0.1
ssl = required
ssl_cert = <$RUN/cert.pem
ssl_key = <$RUN/key.pem
auth_mechanisms = plain
passdb {
  driver = passwd-file
  args = $RUN/passwd
}
userdb {
  driver = static
  args = uid=nobody gid=nogroup home=$MAILDIR
}
mail_location = maildir:$MAILDIR
pop3_uidl_format = %08Xu%08Xv
service pop3-login {
  inet_listener pop3 {
    port = 0
  }
  inet_listener pop3s {
    port = $PORT
    ssl = yes
  }
}
CONF
dovecot -c "$RUN/dovecot.conf"
i=0
until (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null; do
  i=$((i+1)); [ $i -lt 50 ] || { cat "$RUN/dovecot.log" >&2; exit 1; }; sleep 0.1
done
echo "POP3S on 127.0.0.1:$PORT for $USER_NAME, stop with: dovecot -c $RUN/dovecot.conf stop"
