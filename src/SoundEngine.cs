/*
 * Declares static entry points into the native SoundEngine.dll library through platform invoke.
 * They fall into three groups: engine-wide volume, channel and stop calls, noise playback, and
 * music playback. None of the methods keeps managed state, and string arguments are marshaled as
 * ANSI. The library is loaded on the first call to any of these methods, and a missing library or
 * entry point fails with an exception at that call.
 */
using System.Runtime.InteropServices;


internal class SoundEngine
{
    // Native functions

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void DestroyEngine();

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern string GetDeviceInfo();

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void SetTotalVolume(int Volume);

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern int GetTotalVolume();

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void SetChannelCount(int Count);

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern int GetChannelCount();

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void StopAll();

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void FadeOutAll(int FadeSeconds);


    // noise API

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern int PreloadNoise(string FileName);

    /// <summary>
    /// PlayNoise takes as PreloadID the integer that PreloadNoise returns, and its own int result
    /// is the kind of ChannelID that SetNoiseParams, StopNoise and FadeOutNoise take.
    /// </summary>
    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern int PlayNoise(int PreloadID, bool Loop);

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern int SetNoiseParams(int ChannelID, int Volume, int Balance);

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
        public static extern void StopNoise(int ChannelID);

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void StopAllNoises();

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern int FadeOutNoise(int ChannelID, int FadeSeconds);

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void FadeOutAllNoises(int FadeSeconds);


    // music API

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void RegisterMusicFile(string MusicFile, int MusicAffiliation);

    /// <summary>
    /// StartMusic takes the same kind of int affiliation that RegisterMusicFile pairs with a file
    /// name, so a file must be registered under a value before that value is started.
    /// </summary>
    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void StartMusic(int MusicAffiliation);

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void SetMusicVolume(int Volume);

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern int GetMusicVolume();

    /// <summary>
    /// The bool argument here and the bool result below use default marshaling as a four-byte Win32
    /// BOOL, so the native functions must use that width.
    /// </summary>
    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void SetShuffleMusicTracks(bool Shuffle);

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern bool GetShuffleMusicTracks();

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void StopMusic();

    [DllImport("SoundEngine.dll", CharSet = CharSet.Ansi)]
    public static extern void FadeOutMusic(int FadeSeconds);
}
