#!/usr/bin/env bash
# Starts the SMTP stand-in of Program.cs in the background, unless it already answers. First it makes
# a self-signed certificate for localhost (once) and has this machine trust it, so that MailKit's own
# certificate check passes. Messages land in stubs/SmtpStub/buzon, its log in stubs/SmtpStub/smtp.log.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v openssl >/dev/null || ! command -v update-ca-certificates >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq openssl ca-certificates >/dev/null
fi
mkdir -p certificado
if [ ! -f certificado/localhost.crt ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" \
    -keyout certificado/localhost.key -out certificado/localhost.crt 2>/dev/null
fi
confiado=/usr/local/share/ca-certificates/smtp-stub-localhost.crt
if ! cmp -s certificado/localhost.crt "$confiado"; then
  cp certificado/localhost.crt "$confiado"
  update-ca-certificates >/dev/null 2>&1
fi

puerto=$(python3 -c 'import json; print(json.load(open("../../src/appsettings.json"))["MailSettings"]["Port"])')
if (exec 3<>"/dev/tcp/127.0.0.1/$puerto") 2>/dev/null; then
  echo "SMTP stand-in already on port $puerto"
  exit 0
fi
dotnet build -c Release -o bin/stub -v q --nologo >/dev/null
nohup dotnet bin/stub/SmtpStub.dll ../../src/appsettings.json certificado/localhost.crt certificado/localhost.key buzon \
  > smtp.log 2>&1 < /dev/null &
for _ in $(seq 1 60); do
  if (exec 3<>"/dev/tcp/127.0.0.1/$puerto") 2>/dev/null; then
    echo "SMTP stand-in on port $puerto"
    exit 0
  fi
  sleep 1
done
cat smtp.log
exit 1
