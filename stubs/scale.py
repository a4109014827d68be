#!/usr/bin/env python3
"""Stand-in for a scale (a device) that speaks the SICS commands S, SI, T, TA and TAC on a
pseudo-terminal linked at PATH. The load on its platter comes from standard input, one number a
line in UNITS (lb unless given); a new load is in motion for a second, then stable.
Usage: scale.py PATH [UNITS]"""
import os, pty, select, sys, time, tty

path, units = sys.argv[1], (sys.argv[2:] or ["lb"])[0]
master, slave = pty.openpty()
tty.setraw(slave)
if os.path.lexists(path):
    os.remove(path)
os.symlink(os.ttyname(slave), path)
load, tare, moved, received = 0.0, 0.0, 0.0, b""


def weight(value):
    return "%10.2f %s" % (value, units)


def answer(command):
    global tare
    stable = time.time() - moved > 1
    if command in ("S", "SI"):
        return "S %s %s" % ("S" if stable else "D", weight(load - tare))
    if command == "T":
        if not stable:
            return "T I"
        tare = load
        return "T S " + weight(tare)
    if command == "TA":
        return "TA A " + weight(tare)
    if command == "TAC":
        tare = 0.0
        return "TAC A"
    return "ES"


while True:
    ready = select.select([master, sys.stdin], [], [])[0]
    if sys.stdin in ready:
        line = sys.stdin.readline()
        if not line:
            break
        try:
            load, moved = float(line), time.time()
        except ValueError:
            print("not a number: " + line.strip(), flush=True)
    if master in ready:
        received += os.read(master, 1024)
        while b"\r\n" in received:
            command, received = received.split(b"\r\n", 1)
            os.write(master, (answer(command.decode().strip()) + "\r\n").encode())
os.remove(path)
