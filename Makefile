# make        builds the native stand-ins (stubs/) and the solution
# make test   builds everything and runs all tests under Mono, on a virtual X display
all: build

native:
	$(MAKE) -C stubs

build: native
	dotnet build Drarivan.slnx

test: build
	xvfb-run -a dotnet test tests/Drarivan.Tests.csproj --no-build

clean:
	$(MAKE) -C stubs clean
	dotnet clean Drarivan.slnx

.PHONY: all native build test clean
