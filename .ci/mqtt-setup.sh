#!/usr/bin/env bash
# mosquitto is the MQTT broker of the relay and the API: install it and start it on 127.0.0.1:1883.
# Idempotent: safe to run on every CI run and on a machine where it already ran.
if ! command -v mosquitto >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mosquitto >/dev/null
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/1883) 2>/dev/null; then
  # Without a configuration file mosquitto listens on the loopback only, anonymous allowed.
  mosquitto -d
fi
for i in $(seq 1 30); do
  (exec 3<>/dev/tcp/127.0.0.1/1883) 2>/dev/null && break
  sleep 1
done
