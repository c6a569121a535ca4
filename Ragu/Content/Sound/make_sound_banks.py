#!/usr/bin/env python3
"""Writes placeholder XACT banks (plain tones) in the layout MonoGame's readers take.

MonoGame has no XACT builder, so this script writes the five files that
NGameBase's SoundManager loads, directly in the binary layout read by
MonoGame.Framework 3.8's AudioEngine (.xgs), WaveBank (.xwb) and SoundBank (.xsb):

    RaguEffects.xgs            global settings: categories Global/Default/Music,
                               the standard XACT variables, no RPCs, no DSP presets
    RaguEffectsWaveBank.xwb    in-memory wave bank named "RaguEffectsWaveBank"
    RaguEffectsSoundBank.xsb   cues Raindrop1..4, bzz, oof, plupp, SmokeMachine
                               (the names in NGameBase.Actors.ESoundName)
    MusicWaveBank.xwb          in-memory wave bank named "MusicWaveBank"
    MusicSoundBank.xsb         cues mus_menu, mus_ingame_001

Every wave is a short sine tone (16-bit mono PCM, 22050 Hz; MonoGame decodes
XACT PCM as 16-bit only). Every cue is a "simple" cue holding one simple sound
that plays one track of its sound bank's single wave bank. A sound bank finds
its wave bank by the name stored inside the .xwb, so those names must match
the names listed in the .xsb.

Output is deterministic (timestamps and CRCs are zero; MonoGame ignores them).
Replace these files with real XACT banks when real audio exists.

Usage: python3 make_sound_banks.py [output_dir]   (default: this script's folder)
Python 3 standard library only.
"""

import math
import os
import struct
import sys

SAMPLE_RATE = 22050
AMPLITUDE = 0.3          # fraction of full scale
FADE_SECONDS = 0.01      # short linear fade in/out so tones do not click

# (cue name, frequency in Hz, duration in seconds); cue i plays track i.
EFFECT_CUES = [
    ("Raindrop1", 880.0, 0.20),
    ("Raindrop2", 988.0, 0.20),
    ("Raindrop3", 1047.0, 0.20),
    ("Raindrop4", 1175.0, 0.20),
    ("bzz", 147.0, 0.30),
    ("oof", 196.0, 0.30),
    ("plupp", 660.0, 0.20),
    ("SmokeMachine", 123.0, 0.40),
]
MUSIC_CUES = [
    ("mus_menu", 262.0, 2.0),
    ("mus_ingame_001", 330.0, 2.0),
]

# XACT categories written to the .xgs (index = category id used by sounds).
CATEGORY_GLOBAL, CATEGORY_DEFAULT, CATEGORY_MUSIC = 0, 1, 2

# File format constants.
XGS_MAGIC = b"XGSF"
XSB_MAGIC = b"SDBK"
XWB_MAGIC = b"WBND"
XGS_CONTENT_VERSION = 46      # XNA 4.0 / XACT3 content version
XGS_TOOL_VERSION = 42
XSB_CONTENT_VERSION = 46
XSB_TOOL_VERSION = 43
XWB_VERSION = 46              # >= 42: a header-version int follows the version
XWB_HEADER_VERSION = 44
PLATFORM_WINDOWS = 1
NONE32 = 0xFFFFFFFF           # "no table" offset
NONE16 = 0xFFFF

VOLUME_0DB = 180              # XACT volume byte for ~0 dB
INSTANCES_UNLIMITED = 255

# Variable flags (RpcVariable): 1 public, 2 read-only, 4 per-cue (not global), 8 reserved.
VAR_PUBLIC, VAR_READONLY, VAR_CUE, VAR_RESERVED = 1, 2, 4, 8

WAVEBANK_ALIGNMENT = 4
WAVEBANK_ENTRY_SIZE = 24      # flags+duration, format, offset, length, loop start, loop length
WAVEBANK_DATA_SIZE = 96       # flags, count, name[64], entry size, name size, alignment, compact format, build time


def tone(freq, seconds):
    """16-bit little-endian mono PCM sine tone with short fades."""
    n = int(round(SAMPLE_RATE * seconds))
    fade = max(1, int(SAMPLE_RATE * FADE_SECONDS))
    out = bytearray()
    for i in range(n):
        env = min(1.0, i / fade, (n - 1 - i) / fade)
        v = AMPLITUDE * env * math.sin(2.0 * math.pi * freq * i / SAMPLE_RATE)
        out += struct.pack("<h", int(round(v * 32767)))
    return bytes(out)


def fixed_name(name, size=64):
    raw = name.encode("ascii")
    if len(raw) >= size:
        raise ValueError("name too long: " + name)
    return raw + b"\0" * (size - len(raw))


def align(value, alignment):
    return (value + alignment - 1) // alignment * alignment


# --------------------------------------------------------------------------- .xgs

def build_xgs():
    # (name, max instances, fade in ms, fade out ms, parent, volume, flags[1=background music, 2=public])
    categories = [
        ("Global", INSTANCES_UNLIMITED, 0, 0, NONE16, VOLUME_0DB, 2),
        ("Default", INSTANCES_UNLIMITED, 0, 0, CATEGORY_GLOBAL, VOLUME_0DB, 2),
        ("Music", INSTANCES_UNLIMITED, 0, 0, CATEGORY_GLOBAL, VOLUME_0DB, 3),
    ]
    # The standard XACT variables (one global, the rest per cue instance);
    # Cue.Apply3D looks up "Distance" and "OrientationAngle".
    variables = [
        ("SpeedOfSound", VAR_PUBLIC | VAR_RESERVED, 343.5, 0.0, 1000000.0),
        ("ReleaseTime", VAR_CUE | VAR_PUBLIC | VAR_RESERVED, 0.0, 0.0, 15000.0),
        ("AttackTime", VAR_CUE | VAR_PUBLIC | VAR_RESERVED, 0.0, 0.0, 15000.0),
        ("NumCueInstances", VAR_CUE | VAR_READONLY | VAR_RESERVED, 0.0, 0.0, 1024.0),
        ("Distance", VAR_CUE | VAR_PUBLIC | VAR_RESERVED, 0.0, 0.0, 1000000.0),
        ("DopplerPitchScalar", VAR_CUE | VAR_PUBLIC | VAR_RESERVED, 1.0, 0.0, 4.0),
        ("OrientationAngle", VAR_CUE | VAR_PUBLIC | VAR_RESERVED, 0.0, -180.0, 180.0),
    ]

    header_size = 4 + 2 + 2 + 2 + 4 + 4 + 1 + 7 * 2 + 11 * 4  # 77
    cat_table = b"".join(
        struct.pack("<BHHBHBB", inst, fin, fout, 0, parent, vol, flags)  # 0 = crossfade linear, fail-to-play
        for (_, inst, fin, fout, parent, vol, flags) in categories)
    var_table = b"".join(struct.pack("<Bfff", flags, init, lo, hi)
                         for (_, flags, init, lo, hi) in variables)
    cat_names = b"".join(c[0].encode("ascii") + b"\0" for c in categories)
    var_names = b"".join(v[0].encode("ascii") + b"\0" for v in variables)

    cat_off = header_size
    var_off = cat_off + len(cat_table)
    cat_names_off = var_off + len(var_table)
    var_names_off = cat_names_off + len(cat_names)

    header = XGS_MAGIC + struct.pack(
        "<HHHIIB" + "H" * 7 + "I" * 11,
        XGS_CONTENT_VERSION, XGS_TOOL_VERSION, 0,   # crc (unchecked)
        0, 0,                                       # last modified
        PLATFORM_WINDOWS,
        len(categories), len(variables),
        0, 0,                                       # name hash table sizes (unused)
        0,                                          # RPC curves
        0, 0,                                       # DSP presets, DSP parameters
        cat_off, var_off,
        NONE32, NONE32, NONE32, NONE32,             # hash / index tables (unused)
        cat_names_off, var_names_off,
        NONE32,                                     # RPC curves offset
        NONE32, NONE32)                             # DSP preset / parameter offsets
    assert len(header) == header_size
    return header + cat_table + var_table + cat_names + var_names


# --------------------------------------------------------------------------- .xwb

def build_xwb(bank_name, waves):
    entry_count = len(waves)
    header_size = 4 + 4 + 4 + 5 * 8                  # 52
    bank_data_off = header_size
    meta_off = bank_data_off + WAVEBANK_DATA_SIZE
    meta_size = entry_count * WAVEBANK_ENTRY_SIZE
    play_off = align(meta_off + meta_size, WAVEBANK_ALIGNMENT)

    # Wave data, each entry aligned inside the play region.
    offsets, data = [], bytearray()
    for pcm in waves:
        offsets.append(len(data))
        data += pcm
        data += b"\0" * (align(len(data), WAVEBANK_ALIGNMENT) - len(data))

    channels, block_align, bits16 = 1, 2, 1
    fmt = (0                                    # codec: PCM
           | (channels << 2)
           | (SAMPLE_RATE << 5)
           | (block_align << 23)
           | (bits16 << 31))                    # 1 = 16-bit samples

    meta = bytearray()
    for off, pcm in zip(offsets, waves):
        samples = len(pcm) // block_align
        meta += struct.pack("<IIIIII", samples << 4, fmt, off, len(pcm), 0, 0)

    bank_data = struct.pack("<II", 0, entry_count)       # flags 0: in-memory, no entry names
    bank_data += fixed_name(bank_name)
    bank_data += struct.pack("<iiiiQ", WAVEBANK_ENTRY_SIZE, 64, WAVEBANK_ALIGNMENT, 0, 0)
    assert len(bank_data) == WAVEBANK_DATA_SIZE

    end_meta = meta_off + meta_size
    segments = [
        (bank_data_off, WAVEBANK_DATA_SIZE),    # bank data
        (meta_off, meta_size),                  # entry metadata
        (end_meta, 0),                          # seek tables (none)
        (end_meta, 0),                          # entry names (none)
        (play_off, len(data)),                  # wave data
    ]
    out = bytearray(XWB_MAGIC + struct.pack("<II", XWB_VERSION, XWB_HEADER_VERSION))
    for off, length in segments:
        out += struct.pack("<II", off, length)
    assert len(out) == header_size
    out += bank_data + meta
    out += b"\0" * (play_off - len(out))
    out += data
    return bytes(out)


# --------------------------------------------------------------------------- .xsb

def build_xsb(bank_name, wave_bank_name, cue_names, category):
    n = len(cue_names)
    header_size = 4 + 2 + 2 + 2 + 4 + 4 + 1 + 2 + 2 + 2 + 2 + 1 + 2 + 2 + 2 + 10 * 4  # 74
    name_field = fixed_name(bank_name)
    wb_names = fixed_name(wave_bank_name)
    cue_name_table = b"".join(c.encode("ascii") + b"\0" for c in cue_names)

    wb_names_off = header_size + len(name_field)
    cue_names_off = wb_names_off + len(wb_names)
    simple_cues_off = cue_names_off + len(cue_name_table)
    sounds_off = simple_cues_off + 5 * n
    sound_size = 12

    # Simple cue: flags, offset of its sound.
    simple_cues = b"".join(struct.pack("<BI", 0, sounds_off + i * sound_size) for i in range(n))
    # Simple sound: flags (0: not complex, no RPC, no DSP), category, volume,
    # pitch, priority, entry length, track index, wave bank index.
    sounds = b"".join(struct.pack("<BHBhBHHB", 0, category, VOLUME_0DB, 0, 0, sound_size, i, 0)
                      for i in range(n))
    assert len(sounds) == sound_size * n

    header = XSB_MAGIC + struct.pack(
        "<HHHIIBHHHHBHHH" + "I" * 10,
        XSB_CONTENT_VERSION, XSB_TOOL_VERSION, 0,   # crc (unchecked)
        0, 0,                                       # last modified
        PLATFORM_WINDOWS,
        n, 0,                                       # simple cues, complex cues
        0, n,                                       # unknown, total cues
        1,                                          # wave banks
        n,                                          # sounds
        len(cue_name_table),
        0,
        simple_cues_off,
        NONE32,                                     # complex cues
        cue_names_off,
        NONE32,
        NONE32,                                     # variation tables
        NONE32,
        wb_names_off,
        NONE32, NONE32,                             # cue name hash table / values
        sounds_off)
    assert len(header) == header_size
    return header + name_field + wb_names + cue_name_table + simple_cues + sounds


# --------------------------------------------------------------------------- main

def main():
    out_dir = sys.argv[1] if len(sys.argv) > 1 else os.path.dirname(os.path.abspath(__file__))
    os.makedirs(out_dir, exist_ok=True)
    files = {
        "RaguEffects.xgs": build_xgs(),
        "RaguEffectsWaveBank.xwb": build_xwb(
            "RaguEffectsWaveBank", [tone(f, s) for (_, f, s) in EFFECT_CUES]),
        "RaguEffectsSoundBank.xsb": build_xsb(
            "RaguEffectsSoundBank", "RaguEffectsWaveBank",
            [c for (c, _, _) in EFFECT_CUES], CATEGORY_DEFAULT),
        "MusicWaveBank.xwb": build_xwb(
            "MusicWaveBank", [tone(f, s) for (_, f, s) in MUSIC_CUES]),
        "MusicSoundBank.xsb": build_xsb(
            "MusicSoundBank", "MusicWaveBank",
            [c for (c, _, _) in MUSIC_CUES], CATEGORY_MUSIC),
    }
    for name, blob in files.items():
        path = os.path.join(out_dir, name)
        with open(path, "wb") as f:
            f.write(blob)
        print("%-26s %7d bytes" % (name, len(blob)))


if __name__ == "__main__":
    main()
