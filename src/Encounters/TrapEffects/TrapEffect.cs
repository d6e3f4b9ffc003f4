using UnityEngine;

namespace Encounters.TrapEffects
{
    // One consequence a trapped chest runs when it is tripped. The trap passes itself in.
    // Subclass to register a new effect in the Inspector.
    public abstract class TrapEffect : MonoBehaviour
    {
        /// <summary>
        /// TrapEffectApplyPlayerBuff logs and returns when misconfigured instead of throwing.
        /// </summary>
        public abstract void Apply(EncounterControllerTrap trap);
    }
}
