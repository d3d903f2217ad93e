// A stand-in for the Unity engine: audio clips, audio sources and WWW. No sound is played;
// sources keep their state, and a playing source stops once its clip's length has run out.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float seconds;
        internal AudioClip(string name, float length) { objName = name; seconds = length; }

        public float length { get { return seconds; } }

        /// <summary>Reads a clip's length from a WAV header or an Ogg Vorbis stream; 0 when unknown.</summary>
        internal static AudioClip FromFile(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            return new AudioClip(Path.GetFileNameWithoutExtension(path), MediaLength.Of(data));
        }
    }

    internal static class MediaLength
    {
        internal static float Of(byte[] d)
        {
            try
            {
                if (d.Length >= 12 && Ascii(d, 0, 4) == "RIFF" && Ascii(d, 8, 4) == "WAVE") return Wav(d);
                if (d.Length >= 4 && Ascii(d, 0, 4) == "OggS") return Vorbis(d);
            }
            catch (Exception) { }
            return 0f;
        }

        private static string Ascii(byte[] d, int o, int n) { return Encoding.ASCII.GetString(d, o, n); }

        private static float Wav(byte[] d)
        {
            int byteRate = 0, pos = 12;
            while (pos + 8 <= d.Length)
            {
                string id = Ascii(d, pos, 4);
                int size = BitConverter.ToInt32(d, pos + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(d, pos + 16);
                else if (id == "data")
                {
                    long dataSize = Math.Min((long)(uint)size, d.Length - pos - 8);
                    return byteRate > 0 ? (float)((double)dataSize / byteRate) : 0f;
                }
                pos += 8 + size + (size & 1);
            }
            return 0f;
        }

        /// <summary>Duration of an Ogg file (Vorbis audio, or Theora video when there is no Vorbis stream).</summary>
        private static float Vorbis(byte[] d)
        {
            int w, h;
            return Ogg(d, out w, out h);
        }

        /// <summary>Walks the Ogg pages: each stream's codec header gives its rate, its last granule position its length.</summary>
        internal static float Ogg(byte[] d, out int width, out int height)
        {
            width = height = 0;
            var rate = new System.Collections.Generic.Dictionary<int, double>();      // per serial: samples or frames per second
            var shift = new System.Collections.Generic.Dictionary<int, int>();        // Theora keyframe granule shift (-1 for Vorbis)
            var last = new System.Collections.Generic.Dictionary<int, long>();
            int pos = 0;
            while (pos + 27 <= d.Length && Ascii(d, pos, 4) == "OggS")
            {
                long granule = BitConverter.ToInt64(d, pos + 6);
                int serial = BitConverter.ToInt32(d, pos + 14), segs = d[pos + 26], body = pos + 27 + segs, size = 0;
                if (body > d.Length) break;
                for (int i = 0; i < segs; i++) size += d[pos + 27 + i];
                if ((d[pos + 5] & 2) != 0 && body + 42 <= d.Length)
                {
                    if (d[body] == 1 && Ascii(d, body + 1, 6) == "vorbis") { rate[serial] = BitConverter.ToInt32(d, body + 12); shift[serial] = -1; }
                    else if (d[body] == 0x80 && Ascii(d, body + 1, 6) == "theora")
                    {
                        int Be(int o, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | d[body + o + i]; return v; }
                        width = Be(14, 3); height = Be(17, 3);
                        int frn = Be(22, 4), frd = Be(26, 4);
                        if (frn > 0 && frd > 0) rate[serial] = (double)frn / frd;
                        shift[serial] = ((d[body + 40] & 3) << 3) | (d[body + 41] >> 5);
                    }
                }
                if (granule > 0) last[serial] = granule;
                pos = body + size;
            }
            double best = 0;
            bool audio = false;
            foreach (var kv in rate)
            {
                if (!last.TryGetValue(kv.Key, out long g) || kv.Value <= 0) continue;
                bool isVorbis = shift[kv.Key] < 0;
                double frames = isVorbis ? g : (g >> shift[kv.Key]) + (g & ((1L << shift[kv.Key]) - 1));   // Theora 3.2.1+ granules count frames from 1
                double seconds = frames / kv.Value;
                if (isVorbis && !audio) { best = seconds; audio = true; }
                else if (isVorbis == audio) best = Math.Max(best, seconds);
            }
            return (float)best;
        }
    }

    public class AudioSource : Behaviour
    {
        internal AudioClip theClip;
        internal float theVolume = 1f, thePan, thePitch = 1f;
        internal bool ignoreListener, onAwake = true, playing, paused;
        internal int thePriority = 128;
        private double startedAt, pausedAt;

        internal AudioSource() { }

        public bool ignoreListenerVolume { set { ignoreListener = value; } }
        public bool playOnAwake { set { onAwake = value; } }
        public int priority { set { thePriority = value; } }
        public float pitch { set { thePitch = value; } }
        public AudioClip clip { set { theClip = value; } }
        public float volume { get { return theVolume; } set { theVolume = Math.Clamp(value, 0f, 1f); } }
        public bool loop { get; set; }
        public float pan { get { return thePan; } set { thePan = Math.Clamp(value, -1f, 1f); } }

        /// <summary>True after Play until Stop or Pause, or until the clip has run out (unless looping).</summary>
        public bool isPlaying
        {
            get
            {
                if (!playing || theClip == null) return false;
                if (loop || theClip.seconds <= 0) return true;
                return (Time.clock - startedAt) * Math.Abs(thePitch) < theClip.seconds;
            }
        }

        public void Play()
        {
            // Play restarts the clip, or resumes it after Pause, as Unity does.
            startedAt = paused ? Time.clock - pausedAt : Time.clock;
            playing = true;
            paused = false;
        }

        public void Stop() { playing = false; paused = false; }

        public void Pause()
        {
            if (!isPlaying) return;
            pausedAt = Time.clock - startedAt;
            playing = false;
            paused = true;
        }
    }

    public class WWW : IDisposable
    {
        private readonly string address;
        private AudioClip audioClip;

        /// <summary>Completes at once: only file:// URLs (and plain paths) are read.</summary>
        public WWW(string url) { address = url ?? ""; }

        public bool isDone { get { return true; } }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            if (audioClip != null) return audioClip;
            string path = address;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(7);
                // file:///C:/x on Windows-style URLs
                if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
                path = Uri.UnescapeDataString(path);
            }
            else if (address.Contains("://")) return null;
            if (!File.Exists(path)) return null;
            audioClip = AudioClip.FromFile(path);
            return audioClip;
        }

        public void Dispose() { }
    }
}
