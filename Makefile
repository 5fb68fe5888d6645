STUBS = stubs/libkernel32.so stubs/libserial_shim.so
PRELOAD = LD_PRELOAD="$(CURDIR)/stubs/libkernel32.so $(CURDIR)/stubs/libserial_shim.so" LD_LIBRARY_PATH=$(CURDIR)/stubs
READER = socat pty,link=/tmp/ttyHID0,raw,echo=0 EXEC:"python3 $(CURDIR)/stubs/card_reader.py" & echo $$! > /tmp/ttyHID0.pid; sleep 1
STOP_READER = kill `cat /tmp/ttyHID0.pid`

.PHONY: build test run

stubs/lib%.so: stubs/%.c
	gcc -shared -fPIC -o $@ $< -ldl

build: $(STUBS)
	dotnet build src

test: $(STUBS)
	$(READER); $(PRELOAD) xvfb-run -a dotnet test tests; Result=$$?; $(STOP_READER); exit $$Result

run: build
	$(READER); $(PRELOAD) mono src/bin/Debug/net48/HID_CardReader_Monitor.exe; $(STOP_READER)
