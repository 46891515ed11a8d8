#!/bin/sh
# Starts the engine stand-in for Eng1 (stubs/SimSANs_v4) from the agent's working folder, with the agent's address and port
cd "$(dirname "$0")"
exec mono SimSANs_Engines/Eng1/SimSANs_v4.exe 127.0.0.1 10028
