using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Sound
{
    /// <summary>
    /// One ambience or music track: the clip plus how it sits in the mix and how it fades. Its own type
    /// rather than reusing SoundCue - a cue means a one-shot (pitch variation, debounce, positional
    /// rolloff), and none of that belongs on a track that loops for minutes on a 2D source.
    /// </summary>
    [Serializable]
    public class MusicTrack
    {
        public AudioClip Clip;

        /// <summary>
        /// Only the clip counts. An unset MixerGroup still plays, straight into Master.
        /// </summary>
        public bool IsAuthored => Clip != null;

        [Tooltip("Which MainAudioMixer group this plays through - Music, so the Music Volume option reaches it. Unset "
               + "routes straight to Master.")]
        public AudioMixerGroup MixerGroup;

        [Tooltip(
            "Multiplies the clip's authored level. 1 is the clip as it is. The player's Music Volume option is "
            + "applied by the mixer on top of this, never written here.")]
        [Range(0f, 1f)] public float Volume = 1f;

        [Tooltip("Seconds to fade in from silence, on unscaled time.")]
        [Min(0f)] public float FadeInSeconds = 1.5f;

        [Tooltip("Seconds to fade out to silence, on unscaled time.")]
        [Min(0f)] public float FadeOutSeconds = 1f;
    }
}
