// Stand-in for Unity's audio (AudioSource, AudioClip): nothing is heard; a source remembers what it was asked to play.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int _samples, _frequency;
        public float length => _frequency > 0 ? (float)_samples / _frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        float _playingUntil;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public readonly List<AudioClip> StandInPlayed = new List<AudioClip>();

        public bool isPlaying => clip && isActiveAndEnabled && Time.time < _playingUntil;

        /// <summary>
        /// Records the clip even when the source is disabled, whereas Unity refuses to play a
        /// disabled AudioSource and only logs a warning.
        /// </summary>
        public void Play()
        {
            if (!clip) return;
            StandInPlayed.Add(clip);
            _playingUntil = loop ? float.PositiveInfinity : Time.time + clip.length;
        }

        public void Stop() => _playingUntil = 0f;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip) StandInPlayed.Add(clip);
        }
    }
}
