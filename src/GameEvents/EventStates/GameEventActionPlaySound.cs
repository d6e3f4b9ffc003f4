/*
 * Plays one sound cue at a position when the owning state reaches this action's phase. The
 * position comes from the set emitter, or from this state's own transform when no emitter is set.
 */
using Sound;
using UnityEngine;

namespace GameEvents.EventStates
{
    // A game event action's SFX: one sample, at one moment.
    public class GameEventActionPlaySound : GameEventAction
    {
        [SerializeField]
        private SoundCue _cue = new SoundCue();

        [Tooltip("Where a spatial cue is heard from, read when the sound starts. Empty: this state's own position.")]
        [SerializeField]
        private Transform _emitter;

        public override void Execute(GameObject parentGameObject)
        {
            Transform emitter = _emitter != null ? _emitter : transform;
            // Only the emitter's position is passed, not the transform itself.
            SoundPlayer.PlayAt(_cue, emitter.position, this);
        }
    }
}
