/*
 * Two parameterless methods each play one serialized cue through SoundPlayer, with this component
 * named as owner in drop logs.
 */
using UnityEngine;

namespace Sound
{
    public class SoundEvents : MonoBehaviour
    {
        [SerializeField] private SoundCue _onPickupCue;
        [SerializeField] private SoundCue _onAbortDraggingCue;

        public void PlayOnPickupSound()
        {
            SoundPlayer.Play(_onPickupCue, this);
        }

        public void PlayOnAbortDraggingSound()
        {
            SoundPlayer.Play(_onAbortDraggingCue, this);
        }
    }
}
