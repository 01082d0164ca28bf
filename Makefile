# 'make' builds the agent, its tests and the iphlpapi stand-in; 'make test' also runs the tests,
# with the STUN server and the test hosts of tests/netns.sh up while they run (as root).
export MONO_URI_DOTNETRELATIVEORABSOLUTE = true
export LD_LIBRARY_PATH := $(CURDIR)/stubs

all: stubs/libiphlpapi.so
	dotnet build tests/Bugle.Agent.Tests

stubs/libiphlpapi.so: stubs/iphlpapi.c
	gcc -Wall -shared -fPIC -o $@ $<

test: all
	tests/netns.sh down; tests/netns.sh up
	stund -h 127.0.0.1 -a 127.0.0.2 > /dev/null 2>&1 & stund=$$!; \
	dotnet test --no-build tests/Bugle.Agent.Tests; status=$$?; \
	kill $$stund; tests/netns.sh down; exit $$status

.PHONY: all test
