#!/usr/bin/env python3
"""Writes the XACT placeholder files of the three sound libraries (game, menu, cutscene).

For each library <lib> this writes, next to this script:
  <lib>.xgs  global settings (AudioEngine): categories and the 3D cue variables
  <lib>.xsb  sound bank (SoundBank): one silent cue per name the code plays from <lib>
  <lib>.xwb  wave bank (WaveBank), internal name <lib>, streaming, no waves

Every cue is a complex sound with no clips: it plays nothing and is stopped at once. The
wave banks hold no waves because src/Framework/Sound.cs opens them with the streaming
constructor, and MonoGame DesktopGL cannot play a streamed wave (it throws
NotImplementedException), nor dispose a streaming bank that has entries.

The layouts are the ones MonoGame 3.8.3 reads (AudioEngine, SoundBank, WaveBank, XactSound,
AudioCategory). Fields MonoGame skips (CRC, time stamps, hash and name-index tables) are 0.
Run: python3 make_xact.py
"""

import os
import struct

# Cue names per library, as played by src/ (PlayCue / PlayPositionalCue).
CUES = {
    "game": [
        "accelerator_exit", "accelerator_start", "accelerator_sustain",
        "arena1", "arena2",
        "balloonHit", "brick_impact", "brickHardHit", "brickHit", "bumperHit", "wallHit",
        "crowd_aww", "crowd_boo", "crowd_chatter", "crowd_laugh", "crowd_bewildered",
        "lose_cheers", "victory_cheers",
        "electric_sound", "fire_hazard",
        "life_down", "life_up",
        "timer_ring", "timer_ring2", "timer_tick",
        "cannon_rotate", "cannon_shoot",
        "grabber_grab", "grabber_stretch",
        "missile_explode", "missile_travel2", "missile_traveling",
        "mapeditorPlaceObj", "slinky_dash",
        # Trick announcer (src/Tricksystem/TrickSystem.cs, mAnnouncementAudio).
        "triple flip", "quad flip", "quint flip", "sex flip", "sept flip", "oct flip",
        "balloon basher", "over the moon", "rocket rodeo", "terminal velocity",
        "high flyer", "flawless fling", "off the wall", "star_sfx",
    ],
    "menu": [
        "achievement_unlocked", "MenuSelect", "MenuMove", "MenuReject", "PageFlip",
        "Main_Menu", "World_Map_Ambience", "notification_sfx", "stamp_awesome",
        "star_1", "star_2", "star_3", "star_4", "star_5",
    ],
    "cutscene": [
        "opening_cutscene2",
    ],
}

# Categories: XACT's three built-in ones first, then those the code asks for by name
# (Sound.GetCategory). Each is (name, parent index or None, flags: 1 = music, 2 = public).
CATEGORIES = [
    ("Global", None, 2),
    ("Default", 0, 2),
    ("Music", 0, 3),
    ("Accelerator", 1, 2),
    ("Crowd", 1, 2),
    ("CrowdBooing", 1, 2),
]

# Cues whose category is not Default.
CUE_CATEGORY = {
    "arena1": "Music",
    "arena2": "Music",
    "Main_Menu": "Music",
    "accelerator_sustain": "Accelerator",
    "crowd_chatter": "Crowd",
    "crowd_boo": "CrowdBooing",
}

# Cue-instance variables Cue.Apply3D sets; it fails if they are missing.
# Each is (name, flags: 1 public, 2 read-only, 4 cue instance, 8 reserved; init, min, max).
VARIABLES = [
    ("Distance", 0x0F, 0.0, 0.0, 3.4028234663852886e38),
    ("OrientationAngle", 0x0F, 0.0, 0.0, 180.0),
]

VOLUME_0DB = 0xB4           # XACT volume byte for 0 dB
XGS_VERSION = 42
XSB_VERSION = 43
XWB_VERSION = 46
XWB_HEADER_VERSION = 44
XWB_ALIGNMENT = 2048        # DVD sector, as for streaming banks
XWB_FLAG_STREAMING = 1
XWB_ENTRY_SIZE = 24
XWB_ENTRY_NAME_SIZE = 64
TOOL_VERSION = 46
PLATFORM = 1


def name_bytes(names):
    return b"".join(n.encode("ascii") + b"\0" for n in names)


def fixed_name(name):
    return name.encode("ascii").ljust(64, b"\0")


def make_xgs():
    header_size = 77
    categories = b"".join(
        struct.pack("<BHHBHBB", 255, 0, 0, 0, 0xFFFF if parent is None else parent,
                    VOLUME_0DB, flags)
        for _, parent, flags in CATEGORIES)
    variables = b"".join(struct.pack("<Bfff", flags, init, lo, hi)
                         for _, flags, init, lo, hi in VARIABLES)
    category_names = name_bytes(n for n, _, _ in CATEGORIES)
    variable_names = name_bytes(n for n, _, _, _, _ in VARIABLES)

    categories_offset = header_size
    variables_offset = categories_offset + len(categories)
    category_names_offset = variables_offset + len(variables)
    variable_names_offset = category_names_offset + len(category_names)

    header = struct.pack("<4sHHHIIB", b"XGSF", TOOL_VERSION, XGS_VERSION, 0, 0, 0, PLATFORM)
    header += struct.pack("<HHHHHHH", len(CATEGORIES), len(VARIABLES), 0, 0, 0, 0, 0)
    header += struct.pack("<11I", categories_offset, variables_offset, 0, 0, 0, 0,
                          category_names_offset, variable_names_offset, 0, 0, 0)
    assert len(header) == header_size
    return header + categories + variables + category_names + variable_names


def make_xsb(lib, cues):
    header_size = 74 + 64
    category_index = {n: i for i, (n, _, _) in enumerate(CATEGORIES)}
    wave_bank_names = fixed_name(lib)
    cue_names = name_bytes(cues)
    sound_size = 10

    wave_banks_offset = header_size
    simple_cues_offset = wave_banks_offset + len(wave_bank_names)
    cue_names_offset = simple_cues_offset + 5 * len(cues)
    sounds_offset = cue_names_offset + len(cue_names)

    simple_cues = b"".join(struct.pack("<BI", 0, sounds_offset + i * sound_size)
                           for i in range(len(cues)))
    # Complex sound (flag 1), category, 0 dB, pitch 0, priority 0, entry length, no clips.
    sounds = b"".join(
        struct.pack("<BHBhBHB", 1, category_index[CUE_CATEGORY.get(c, "Default")],
                    VOLUME_0DB, 0, 0, sound_size, 0)
        for c in cues)

    header = struct.pack("<4sHHHIIB", b"SDBK", TOOL_VERSION, XSB_VERSION, 0, 0, 0, PLATFORM)
    header += struct.pack("<HHHHBHHH", len(cues), 0, 0, len(cues), 1, len(cues),
                          len(cue_names), 0)
    header += struct.pack("<10I", simple_cues_offset, 0, cue_names_offset, 0, 0, 0,
                          wave_banks_offset, 0, 0, sounds_offset)
    header += fixed_name(lib)
    assert len(header) == header_size
    return header + wave_bank_names + simple_cues + cue_names + sounds


def make_xwb(lib):
    header_size = 4 + 4 + 4 + 5 * 8
    bank_data = struct.pack("<II64sIIIIQ", XWB_FLAG_STREAMING, 0, fixed_name(lib),
                            XWB_ENTRY_SIZE, XWB_ENTRY_NAME_SIZE, XWB_ALIGNMENT, 0, 0)
    bank_data_offset = header_size
    entries_offset = bank_data_offset + len(bank_data)
    wave_data_offset = XWB_ALIGNMENT
    segments = [
        (bank_data_offset, len(bank_data)),     # bank data
        (entries_offset, 0),                    # entry metadata (no waves)
        (0, 0),                                 # seek tables
        (0, 0),                                 # entry names
        (wave_data_offset, 0),                  # wave data
    ]
    header = struct.pack("<4sII", b"WBND", XWB_VERSION, XWB_HEADER_VERSION)
    header += b"".join(struct.pack("<II", o, n) for o, n in segments)
    assert len(header) == header_size
    return (header + bank_data).ljust(wave_data_offset, b"\0")


def main():
    folder = os.path.dirname(os.path.abspath(__file__))
    for lib, cues in CUES.items():
        files = {
            lib + ".xgs": make_xgs(),
            lib + ".xsb": make_xsb(lib, cues),
            lib + ".xwb": make_xwb(lib),
        }
        for file_name, data in files.items():
            with open(os.path.join(folder, file_name), "wb") as f:
                f.write(data)


if __name__ == "__main__":
    main()
