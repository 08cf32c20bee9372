#!/usr/bin/env bash
# Runs a command inside a private network namespace: loopback up, and a veth pair whose end v0 has the
# private address 10.77.0.1 and the multicast route, so the programs see one Ethernet adapter that is up
# and their SSDP multicast stays inside. Usage: ./netns.sh COMMAND [ARGS...]
set -eu
exec unshare -nm bash -c '
  mount -t sysfs sysfs /sys
  ip link set lo up
  ip link add v0 type veth peer name v1
  ip addr add 10.77.0.1/24 dev v0
  ip link set v0 up
  ip link set v1 up
  ip route add 224.0.0.0/4 dev v0
  exec "$@"' netns "$@"
