/*
 * Holds the settings SoundPlayer reads when it starts a one-shot. Volume goes to PlayOneShot.
 * Pitch and PitchVariation set both the voice pitch and how long the voice stays taken. The
 * debounce and duplicate settings decide whether a request is dropped. The spatial fields matter
 * only for SoundPlayer.PlayAt.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Sound
{
    /// <summary>
    /// A sound effect as content: the clip plus how it is meant to be played. Authored on prefab fields and
    /// editable in the Inspector, which is the whole point of keeping sound authoring out of code.
    /// </summary>
    [Serializable]
    public class SoundCue
    {
        public AudioClip Clip;

        /// <summary>
        /// Without a clip the cue counts as absent: SoundPlayer.Play and PlayAt return before any
        /// other field is read.
        /// </summary>
        public bool IsAuthored => Clip != null;

        [Tooltip("Multiplies the clip's authored level. 1 is the clip as it is.")]
        [Range(0f, 1f)] public float Volume = 1f;

        /// <summary>
        /// SoundPlayer raises this to at least 0.01 and divides the clip length by the final pitch
        /// for the voice's scheduled end, so a 2s clip at pitch 0.5 keeps a voice busy for 4s.
        /// </summary>
        [Tooltip(
            "Playback pitch, which is also playback speed: 0.58 plays the clip lower and slower, 2 plays it "
            + "an octave up and twice as fast. 1 is the clip as recorded.")]
        [Range(0.1f, 3f)] public float Pitch = 1f;

        /// <summary>
        /// The draw multiplies Pitch: with Pitch 1.2 and variation 0.1 the played pitch falls
        /// between 1.08 and 1.32.
        /// </summary>
        [Tooltip(
            "Symmetric random range around Pitch, drawn fresh on every play. 0 plays at exactly Pitch every "
            + "time.")]
        [Range(0f, 0.5f)] public float PitchVariation = 0f;

        /// <summary>
        /// The window is tracked per cue instance, not per clip, so two cues sharing one clip
        /// throttle separately; zero or a negative value disables it and records nothing.
        /// </summary>
        [Tooltip(
            "This cue plays at most once per this many seconds; requests inside the window are dropped. "
            + "Rate limiting for a sound that can legitimately be triggered in a burst - not the same thing "
            + "as the player's coalescing window, which is much shorter and guards against one clip being "
            + "started twice at once by unrelated callers.")]
        public float DebounceSeconds = 0f;

        [Tooltip(
            "Exempts this cue from the player's coalescing window, so it can stack with another play of the "
            + "same clip. For a sound that is meant to pile up.")]
        public bool AllowDuplicates = false;

        [Tooltip(
            "Which MainAudioMixer group this plays through - Ui or Tile. Unset routes straight to Master, "
            + "which is right for sounds belonging to neither.")]
        public AudioMixerGroup MixerGroup;

        /// <summary>
        /// A blend of 0 puts the voice back to 2D at the player's own position, even when the cue
        /// is played at a position.
        /// </summary>
        [Tooltip("Only for a play at a position: 0 is 2D, 1 is fully 3D (panned and attenuated by distance "
               + "from the listener).")]
        [Range(0f, 1f)] public float SpatialBlend = 0f;

        /// <summary>
        /// SoundPlayer raises this to at least 0.01, and MaxDistance to at least this value.
        /// </summary>
        [Tooltip("Only for a play at a position: within this distance the 3D part is at full level.")]
        public float MinDistance = 1f;

        [Tooltip("Only for a play at a position: beyond this distance the 3D part stops fading.")]
        public float MaxDistance = 500f;

        [Tooltip("Only for a play at a position: how the 3D part fades with distance. Custom uses "
               + "CustomRolloff, and falls back to Logarithmic when that curve has no keys.")]
        public AudioRolloffMode Rolloff;

        [Tooltip("Only for a play at a position with Rolloff set to Custom: level (0..1) by distance, the "
               + "distance normalised to MaxDistance, as on an AudioSource.")]
        public AnimationCurve CustomRolloff;
    }
}
