// Stand-in for Plugin.SimpleAudioPlayer (package Plugin.SimpleAudioPlayer, not served here),
// written from LanteTor's AudioHelper. This machine has no speaker: a player reads the WAV stream it
// is given, and once Play is called it reports playing for the sound's length (taken from the
// WAV header), or until further notice when Loop is set; the host hears of each sound started
// (Played).
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Plugin.SimpleAudioPlayer
{
    public static class CrossSimpleAudioPlayer
    {
        /// <summary>
        /// A new player with nothing loaded.
        /// </summary>
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer()
        {
            return new SimpleAudioPlayer();
        }

        /// <summary>
        /// Host hook: raised when a player starts its sound, with the sound's length (this machine
        /// has no speaker; the host prints it).
        /// </summary>
        public static event EventHandler<TimeSpan> Played;

        internal static void OnPlayed(ISimpleAudioPlayer player, TimeSpan duration)
        {
            Played?.Invoke(player, duration);
        }
    }

    public interface ISimpleAudioPlayer
    {
        /// <summary>
        /// Whether the sound starts again when it ends.
        /// </summary>
        bool Loop { get; set; }

        /// <summary>
        /// Whether the sound is playing.
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        /// Loads a WAV sound from audioStream; false when it is not one.
        /// </summary>
        bool Load(Stream audioStream);

        /// <summary>
        /// Plays the loaded sound from its start.
        /// </summary>
        void Play();
    }

    internal class SimpleAudioPlayer : ISimpleAudioPlayer
    {
        private TimeSpan? _duration;
        private Stopwatch _playing;

        public bool Loop { get; set; }

        public bool IsPlaying
        {
            get { return _playing != null && (Loop || _playing.Elapsed < _duration.Value); }
        }

        public bool Load(Stream audioStream)
        {
            _playing = null;
            _duration = audioStream == null ? null : ReadWavDuration(audioStream);
            return _duration.HasValue;
        }

        public void Play()
        {
            if (_duration.HasValue)
            {
                _playing = Stopwatch.StartNew();
                CrossSimpleAudioPlayer.OnPlayed(this, _duration.Value);
            }
        }

        /// <summary>
        /// The length of a RIFF/WAVE sound: the size of its data chunk over the byte rate in its
        /// fmt chunk; null when the stream is not such a sound.
        /// </summary>
        private static TimeSpan? ReadWavDuration(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.ASCII, true))
            {
                if (stream.Length < 12 || new string(reader.ReadChars(4)) != "RIFF")
                    return null;
                reader.ReadUInt32();
                if (new string(reader.ReadChars(4)) != "WAVE")
                    return null;

                uint iByteRate = 0;
                while (stream.Length - stream.Position >= 8)
                {
                    string strChunkId = new string(reader.ReadChars(4));
                    uint iChunkSize = reader.ReadUInt32();
                    long iChunkEnd = stream.Position + iChunkSize + (iChunkSize & 1);

                    if (strChunkId == "fmt " && iChunkSize >= 12)
                    {
                        reader.ReadUInt16(); // format
                        reader.ReadUInt16(); // channels
                        reader.ReadUInt32(); // sample rate
                        iByteRate = reader.ReadUInt32();
                    }
                    else if (strChunkId == "data")
                    {
                        if (iByteRate == 0)
                            return null;
                        return TimeSpan.FromSeconds((double)iChunkSize / iByteRate);
                    }

                    stream.Position = iChunkEnd;
                }
                return null;
            }
        }
    }
}
