using Encounters;
using Managers;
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
        [SerializeField, Min(0)] private int _amountPerStage = 1;

        public SproutFiringMode FiringMode => _firingMode;
        public SoundCue TriggerCue => _triggerCue;

        /// <summary>Localisation key of the Describe line; "{amount}" stands for the stage's value.</summary>
        protected abstract string DescriptionKey { get; }

        public abstract void Activate(int stage, EncounterControllerSprout sprout);

        /// <summary>
        /// The number the sprout shows at a stage (damage, heal...): the amount per stage times the stage; false
        /// before the first stage.
        /// </summary>
        public bool TryGetPreviewValue(int stage, out int value)
        {
            value = Mathf.Max(0, stage) * _amountPerStage;
            return stage > 0;
        }

        /// <summary>
        /// One line telling what the effect does at a stage.
        /// </summary>
        public string Describe(int stage)
        {
            TryGetPreviewValue(stage, out int value);
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(DescriptionKey).Replace("{amount}", value.ToString());
        }
    }
}
