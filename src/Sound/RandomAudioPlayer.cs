using UnityEngine;

namespace Sound
{
    /// <summary>
    /// Picks one cue at random and plays it through the shared player. Authored as a SoundCue rather than
    /// a raw AudioClip so that a pitch-varied sound can be expressed the same way everywhere.
    /// </summary>
    public class RandomAudioPlayer : MonoBehaviour
    {
        [SerializeField] private SoundCue[] _cues;
        [SerializeField] private bool _playOnEnable;

        private void OnEnable()
        {
            if (_playOnEnable)
            {
                PlayRandomSound();
            }
        }

        public void PlayRandomSound()
        {
            // An unset or empty array plays nothing.
            if (_cues == null || _cues.Length == 0) return;

            // The int overload excludes the upper bound, so each index 0..Length-1 is equally
            // likely. A null entry is ignored by SoundPlayer.Play.
            int randomIndex = Random.Range(0, _cues.Length);
            SoundPlayer.Play(_cues[randomIndex], this);
        }
    }
}
