// Stand-in for the output of Microsoft's XACT authoring tool, which is Windows-only.
// Writes Captain.xgs, "Sound Bank.xsb" and "Wave Bank.xwb" holding silent placeholder sounds:
// one 0.1 s silent wave (22050 Hz, mono, 16-bit PCM) per cue the game plays. The layout is the one
// MonoGame 3.8.6 reads in AudioEngine(string), SoundBank(AudioEngine, string) and
// WaveBank(AudioEngine, string). Usage: XactBanks <output folder>
using System;
using System.IO;
using System.Text;

static class Program
{
    // Cue names the game plays (SoundBank.PlayCue / GetCue). "Ambient" loops; the rest play once.
    static readonly string[] Cues =
    {
        "Ambient", "bell", "shipbell", "Crown", "Explotion", "FireCannon", "Gun_Reload", "Kracken",
        "Landhit", "PlaneDive", "ROCKET", "ShipSinking", "Shreek", "bomb_drop", "coin", "rockhit",
        "wateresplashshort",
    };
    const string LoopingCue = "Ambient";

    // Categories: 0 Global (the root), 1 Default, 2 Music.
    const ushort DefaultCategory = 1, MusicCategory = 2;

    const string WaveBankName = "Wave Bank";
    const int SampleRate = 22050;
    const int WaveBytes = SampleRate / 10 * 2; // 0.1 s of 16-bit mono
    const byte ZeroDecibels = 180;             // XACT's volume byte for 0 dB (gain 1)
    const byte LoopForever = 255;

    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: XactBanks <output folder>");
            return 1;
        }
        string dir = args[0];
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, "Captain.xgs"), GlobalSettings());
        File.WriteAllBytes(Path.Combine(dir, "Sound Bank.xsb"), SoundBank());
        File.WriteAllBytes(Path.Combine(dir, "Wave Bank.xwb"), WaveBank());
        return 0;
    }

    // Guards the precomputed offsets against the bytes actually written.
    static void At(Stream s, long offset)
    {
        if (s.Position != offset)
            throw new InvalidOperationException($"layout error: at {s.Position}, expected {offset}");
    }

    static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);

    static byte[] Padded(string s, int length)
    {
        var b = new byte[length];
        Ascii(s).CopyTo(b, 0);
        return b;
    }

    // ---- Global settings (.xgs), read by AudioEngine(string) ----
    static byte[] GlobalSettings()
    {
        string[] categories = { "Global", "Default", "Music" };
        // Cue-instance variables that Cue.Apply3D looks up by name.
        string[] variables = { "Distance", "OrientationAngle" };
        float[] variableMax = { float.MaxValue, 180f };

        const int headerSize = 77;
        int categoriesOffset = headerSize;
        int variablesOffset = categoriesOffset + categories.Length * 10;
        int categoryNamesOffset = variablesOffset + variables.Length * 13;
        byte[] categoryNames = Ascii(string.Join("\0", categories) + "\0");
        int variableNamesOffset = categoryNamesOffset + categoryNames.Length;

        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(Ascii("XGSF"));
        w.Write((ushort)46);             // tool version
        w.Write((ushort)42);             // format version
        w.Write((ushort)0);              // crc (not checked)
        w.Write(0u); w.Write(0u);        // last modified
        w.Write((byte)1);                // platform (Windows)
        w.Write((ushort)categories.Length);
        w.Write((ushort)variables.Length);
        w.Write((ushort)0);              // unknown
        w.Write((ushort)0);              // unknown
        w.Write((ushort)0);              // RPC curves
        w.Write((ushort)0);              // DSP presets
        w.Write((ushort)0);              // DSP parameters
        w.Write((uint)categoriesOffset);
        w.Write((uint)variablesOffset);
        w.Write(0u); w.Write(0u); w.Write(0u); w.Write(0u); // unknown
        w.Write((uint)categoryNamesOffset);
        w.Write((uint)variableNamesOffset);
        w.Write(0u);                     // RPC curves offset
        w.Write(0u);                     // DSP presets offset
        w.Write(0u);                     // DSP parameters offset

        At(ms, categoriesOffset);
        for (int i = 0; i < categories.Length; i++)
        {
            w.Write((byte)255);          // max instances: no limit
            w.Write((ushort)0);          // fade in (ms)
            w.Write((ushort)0);          // fade out (ms)
            w.Write((byte)0);            // crossfade type / max-instance behaviour
            w.Write((ushort)(i == 0 ? 0xFFFF : 0)); // parent category
            w.Write(ZeroDecibels);       // volume
            w.Write((byte)(categories[i] == "Music" ? 3 : 2)); // bit 0 background music, bit 1 public
        }
        At(ms, variablesOffset);
        for (int i = 0; i < variables.Length; i++)
        {
            w.Write((byte)0x0C);         // cue-instance (4), reserved (8)
            w.Write(0f);                 // initial value
            w.Write(0f);                 // minimum
            w.Write(variableMax[i]);     // maximum
        }
        At(ms, categoryNamesOffset);
        w.Write(categoryNames);
        At(ms, variableNamesOffset);
        w.Write(Ascii(string.Join("\0", variables) + "\0"));
        return ms.ToArray();
    }

    // ---- Sound bank (.xsb), read by SoundBank(AudioEngine, string) ----
    // Every cue is a "simple" cue pointing at one complex sound, whose single clip holds one
    // PlayWave event for the wave with the same index. Loop count 255 makes MonoGame loop the wave.
    static byte[] SoundBank()
    {
        const int headerSize = 74;
        const int soundSize = 19;        // sound header (10) + one clip entry (9)
        const int clipEventsSize = 17;   // event count + one PlayWave event
        byte[] cueNames = Ascii(string.Join("\0", Cues) + "\0");

        int waveBankNamesOffset = headerSize;
        int simpleCuesOffset = waveBankNamesOffset + 64;
        int cueNamesOffset = simpleCuesOffset + Cues.Length * 5;
        int soundsOffset = cueNamesOffset + cueNames.Length;

        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(Ascii("SDBK"));
        w.Write((ushort)46);             // tool version
        w.Write((ushort)43);             // format version
        w.Write((ushort)0);              // crc (not checked)
        w.Write(0u); w.Write(0u);        // last modified
        w.Write((byte)1);                // platform (Windows)
        w.Write((ushort)Cues.Length);    // simple cues
        w.Write((ushort)0);              // complex cues
        w.Write((ushort)0);              // unknown
        w.Write((ushort)Cues.Length);    // total cues
        w.Write((byte)1);                // wave banks
        w.Write((ushort)Cues.Length);    // sounds
        w.Write((ushort)cueNames.Length);
        w.Write((ushort)0);              // unknown
        w.Write((uint)simpleCuesOffset);
        w.Write(0u);                     // complex cues offset
        w.Write((uint)cueNamesOffset);
        w.Write(0u); w.Write(0u);        // unknown
        w.Write((uint)soundsOffset);
        w.Write((uint)waveBankNamesOffset);
        w.Write(0u); w.Write(0u); w.Write(0u); // cue name hash offsets, unknown

        At(ms, waveBankNamesOffset);
        w.Write(Padded(WaveBankName, 64));
        At(ms, simpleCuesOffset);
        for (int i = 0; i < Cues.Length; i++)
        {
            w.Write((byte)0);            // cue flags
            w.Write((uint)(soundsOffset + i * (soundSize + clipEventsSize)));
        }
        At(ms, cueNamesOffset);
        w.Write(cueNames);

        for (int i = 0; i < Cues.Length; i++)
        {
            bool loops = Cues[i] == LoopingCue;
            long soundStart = soundsOffset + i * (soundSize + clipEventsSize);
            At(ms, soundStart);
            // Sound
            w.Write((byte)1);            // flags: complex, no RPC, no reverb
            w.Write(loops ? MusicCategory : DefaultCategory);
            w.Write(ZeroDecibels);       // volume
            w.Write((short)0);           // pitch
            w.Write((byte)0);            // priority
            w.Write((ushort)soundSize);  // entry length
            w.Write((byte)1);            // clips
            // Clip
            w.Write(ZeroDecibels);       // volume
            w.Write((uint)(soundStart + soundSize)); // events offset
            w.Write((ushort)0);          // filter flags (off)
            w.Write((ushort)0);          // filter frequency
            // Clip events
            At(ms, soundStart + soundSize);
            w.Write((byte)1);            // event count
            w.Write(1u);                 // event type 1 (PlayWave) at time 0
            w.Write((ushort)0);          // random offset
            w.Write((byte)0);            // unknown
            w.Write((byte)0);            // event flags
            w.Write((ushort)i);          // track (wave index)
            w.Write((byte)0);            // wave bank index
            w.Write(loops ? LoopForever : (byte)0);
            w.Write((ushort)0);          // pan angle
            w.Write((ushort)0);          // pan arc
        }
        return ms.ToArray();
    }

    // ---- Wave bank (.xwb), read by WaveBank(AudioEngine, string) ----
    static byte[] WaveBank()
    {
        const int version = 46;
        const int headerSize = 12 + 5 * 8; // magic, version, header version, 5 segments
        const int bankDataSize = 96;
        const int entrySize = 24;
        int count = Cues.Length;
        int bankDataOffset = headerSize;
        int entriesOffset = bankDataOffset + bankDataSize;
        int dataOffset = entriesOffset + count * entrySize;

        // Mini wave format: codec PCM (0), 1 channel, rate, block align 2, 16-bit.
        uint format = 0u | (1u << 2) | ((uint)SampleRate << 5) | (2u << 23) | (1u << 31);

        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(Ascii("WBND"));
        w.Write(version);
        w.Write(44);                     // header version
        w.Write(bankDataOffset); w.Write(bankDataSize);       // segment 0: bank data
        w.Write(entriesOffset); w.Write(count * entrySize);   // segment 1: entry metadata
        w.Write(dataOffset); w.Write(0);                      // segment 2: seek tables (none)
        w.Write(dataOffset); w.Write(0);                      // segment 3: entry names (none)
        w.Write(dataOffset); w.Write(count * WaveBytes);      // segment 4: wave data

        At(ms, bankDataOffset);
        w.Write(0);                      // flags: in-memory bank
        w.Write(count);
        w.Write(Padded(WaveBankName, 64));
        w.Write(entrySize);
        w.Write(0);                      // entry name size
        w.Write(4);                      // alignment
        w.Write(0);                      // compact format (unused)
        w.Write(0L);                     // build time

        At(ms, entriesOffset);
        for (int i = 0; i < count; i++)
        {
            w.Write((WaveBytes / 2) << 4); // duration in samples, flags 0
            w.Write(format);
            w.Write(i * WaveBytes);      // offset in wave data
            w.Write(WaveBytes);          // length
            w.Write(0);                  // loop start
            w.Write(0);                  // loop length
        }
        At(ms, dataOffset);
        w.Write(new byte[count * WaveBytes]); // silence
        return ms.ToArray();
    }
}
