#!/usr/bin/env python3
"""Stand-in for the card reader, a device: socat runs it on a pseudo-terminal. It reads command
lines in 1-Wire framing (30,1,ID,0,HEX) or Zaltazo framing (153,ID,"HEX") and answers the four
commands for its own device ID only, with the command line's first 5 (1-Wire) or 6 (Zaltazo)
characters, then the answer's bytes in hex. Arguments: device ID (default 1), the last card's
9 raw bytes in hex."""
import sys

Device_ID = int(sys.argv[1]) if len(sys.argv) > 1 else 1
Card_Data = bytes.fromhex(sys.argv[2] if len(sys.argv) > 2 else "0102A3B4C5D6E7F809")
Version = bytes([1, 2, 0, 7])
Settings = bytes([26, 1, 8, 3, 9, 16, 5])

for Line in sys.stdin:
    Line = Line.strip()
    Parts = Line.split(",")
    try:
        if len(Parts) == 5 and Parts[0:2] == ["30", "1"] and Parts[3] == "0":
            Header, ID, Command = Line[:5], int(Parts[2]), bytes.fromhex(Parts[4])
        elif len(Parts) == 3 and Parts[0] == "153" and Parts[2][:1] == Parts[2][-1:] == '"':
            Header, ID, Command = Line[:6], int(Parts[1]), bytes.fromhex(Parts[2][1:-1])
        else:
            continue
    except ValueError:
        continue
    if ID != Device_ID:
        continue

    if Command == b"\xAA":
        Answer = Command + Version
    elif Command == b"\xCC":
        Answer = Command + Settings
    elif Command[:1] == b"\xBB" and len(Command) == 8:
        Settings = Command[1:]
        Answer = b"\xCC" + Settings
    elif Command == b"\xDD":
        Answer = Command + Card_Data
    else:
        continue
    sys.stdout.write(Header + Answer.hex().upper() + "\r\n")
    sys.stdout.flush()
