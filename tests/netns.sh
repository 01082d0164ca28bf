#!/bin/bash
# Test hosts for tracert, in network namespaces made here: this machine (10.201.1.1) -> namespace
# bugle-router (10.201.1.2, 10.201.2.1) -> namespace bugle-host (10.201.2.2). 10.201.2.9 is nobody.
# 10.201.0.0/16 is unreachable from this machine before anything else is set up, so that nothing
# for those addresses ever leaves through another interface.
# Usage (as root): tests/netns.sh up | down
set -e
case "$1" in
up)
    ip route add unreachable 10.201.0.0/16
    ip netns add bugle-router
    ip netns add bugle-host
    ip link add bugle0 type veth peer name bugle1 netns bugle-router
    ip -n bugle-router link add bugle2 type veth peer name bugle3 netns bugle-host
    ip addr add 10.201.1.1/24 dev bugle0
    ip link set bugle0 up
    ip -n bugle-router addr add 10.201.1.2/24 dev bugle1
    ip -n bugle-router addr add 10.201.2.1/24 dev bugle2
    ip -n bugle-router link set bugle1 up
    ip -n bugle-router link set bugle2 up
    ip netns exec bugle-router sh -c 'echo 1 > /proc/sys/net/ipv4/ip_forward'
    ip -n bugle-host addr add 10.201.2.2/24 dev bugle3
    ip -n bugle-host link set bugle3 up
    ip -n bugle-host route add default via 10.201.2.1
    ip route add 10.201.2.0/24 via 10.201.1.2
    ;;
down)
    ip route del 10.201.2.0/24 via 10.201.1.2 2>/dev/null || true
    ip link del bugle0 2>/dev/null || true
    ip netns del bugle-host 2>/dev/null || true
    ip netns del bugle-router 2>/dev/null || true
    ip route del unreachable 10.201.0.0/16 2>/dev/null || true
    ;;
*)
    echo "usage: $0 up|down" >&2
    exit 2
    ;;
esac
