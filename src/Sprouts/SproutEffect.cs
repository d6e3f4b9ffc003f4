using Encounters;
using Sound;
using UnityEngine;

namespace Sprouts
{
    /// <summary>
    /// What a planted sprout does at a growth stage. Sits on the sprout card's definition.
    /// </summary>
    public abstract class SproutEffect : MonoBehaviour
    {
        [SerializeField] private SproutFiringMode _firingMode;
        [SerializeField] private SoundCue _triggerCue = new SoundCue();

        public SproutFiringMode FiringMode => _firingMode;
        public SoundCue TriggerCue => _triggerCue;

        public abstract void Activate(int stage, EncounterControllerSprout sprout);

        /// <summary>
        /// The number the sprout shows at a stage (damage, heal...); false when it shows none.
        /// </summary>
        public abstract bool TryGetPreviewValue(int stage, out int value);

        /// <summary>
        /// One line telling what the effect does at a stage.
        /// </summary>
        public abstract string Describe(int stage);
    }
}
