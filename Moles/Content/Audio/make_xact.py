#!/usr/bin/env python3
"""Writes the placeholder XACT files the game opens (MoleGame.cs): Moles.xgs (one category),
Sound Bank.xsb (every cue the code names) and Wave Bank.xwb (one short silent 16-bit PCM wave per
cue), in the layouts MonoGame's AudioEngine, SoundBank and in-memory WaveBank read."""
import os, struct

CUES = ["music00", "music01", "music02", "music03", "music04",
        "feNav", "feConfirm", "feFinalise", "feBack", "feError",
        "powerup_speedUp", "powerup_speedDown", "powerup_conversion", "powerup_invincible",
        "powerup_holyMoly", "powerup_bombsAway", "powerup_random", "powerup_bomb",
        "applause", "moleFall", "waterEnter", "scoreTickUp",
        "explosion_dirt", "explosion_big", "explosion_pred", "explosion_small"]
BANK = b"Wave Bank"
RATE, SECONDS = 22050, 0.25
HERE = os.path.dirname(os.path.abspath(__file__))


def xgs():
    head = struct.calcsize("<4sHHHIIBHHHHHHH") + 11 * 4
    cats = head
    names = cats + 10
    end = names + len(b"Default\0")
    out = struct.pack("<4sHHHIIBHHHHHHH", b"XGSF", 0, 42, 0, 0, 0, 1, 1, 0, 0, 0, 0, 0, 0)
    out += struct.pack("<11I", cats, end, 0, 0, 0, 0, names, end, end, 0, end)
    out += struct.pack("<BHHBHBB", 0xFF, 0, 0, 0, 0, 0xB4, 0x03)   # no limit, 0 dB, public
    return out + b"Default\0"


def xsb():
    count = len(CUES)
    table = b"\0".join(c.encode() for c in CUES) + b"\0"
    head = struct.calcsize("<4sHHHIIBHHHHBHHH") + 10 * 4
    wavebanks = head
    cuenames = wavebanks + 64
    complexcues = cuenames + len(table)
    variations = complexcues + 15 * count
    out = struct.pack("<4sHHHIIBHHHHBHHH", b"SDBK", 0, 43, 0, 0, 0, 1,
                      0, count, 0, count, 1, count, len(table), 0)
    out += struct.pack("<10I", 0, complexcues, cuenames, 0, variations, 0, wavebanks, 0, 0, 0)
    out += BANK.ljust(64, b"\0") + table
    for i in range(count):
        out += struct.pack("<BIIBHHB", 0, variations + 11 * i, 0, 0xFF, 0, 0, 0)
    for i in range(count):
        # one entry, table type 4 (compact wave): track i of wave bank 0
        out += struct.pack("<HHBHBHB", 1, 4 << 3, 0, 0, 0, i, 0)
    return out


def xwb():
    count = len(CUES)
    wave = bytes(int(RATE * SECONDS) * 2)
    # PCM, 1 channel, RATE, block align 2, 16 bits
    fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23) | (1 << 31)
    head = 4 + 4 + 4 + 5 * 8
    data = head
    meta = data + 4 + 4 + 64 + 4 * 3
    play = meta + 24 * count
    out = struct.pack("<4sii", b"WBND", 46, 44)
    out += struct.pack("<10i", data, meta - data, meta, 24 * count, 0, 0, 0, 0, play, len(wave) * count)
    out += struct.pack("<ii", 0, count) + BANK.ljust(64, b"\0") + struct.pack("<iii", 24, 0, 4)
    for i in range(count):
        out += struct.pack("<iiiiii", 0, struct.unpack("<i", struct.pack("<I", fmt))[0], len(wave) * i, len(wave), 0, 0)
    return out + wave * count


for name, make in (("Moles.xgs", xgs), ("Sound Bank.xsb", xsb), ("Wave Bank.xwb", xwb)):
    with open(os.path.join(HERE, name), "wb") as f:
        f.write(make())
