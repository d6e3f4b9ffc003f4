using Cards.Upgrades;
using Enums;
using UnityEngine;

namespace Buffs
{
    /// <summary>
    /// Bundles the parameters used to apply a buff to a carrier. A BuffSetupData instance is
    /// a MonoBehaviour sitting on a template prefab, configured in the inspector — the loader
    /// (CardEffectDefinition.ApplyTimedEffects / CardOutcomeEffectDefinition.ExecuteBuffCard)
    /// reads its serialized fields ([CardParameter("...")] tags) via reflection at card-
    /// instantiation time, replaces them with the card's upgraded values when known, and
    /// registers them through CardInstance.AddSpawnParameter so they target THAT card. They
    /// are then supplied when the buff is applied to its carrier. A save restoration builds
    /// a hidden runtime instance through CreateRuntime instead.
    /// </summary>
    public class BuffSetupData : MonoBehaviour
    {
        [SerializeField] [CardParameter("duration", "ui_card_parameter_duration")] private int _duration;
        [SerializeField] [CardParameter("buff_amount", "ui_card_parameter_buff_amount")] private int _primaryAmount;

        [SerializeField] private string _dungeonUniqueTag = "";
        [SerializeField] private string _targetUniqueTag = "";

        /// <summary>
        /// Not serialized, so inspector templates always start with no features. Only EnableFeature
        /// and CreateRuntime set it.
        /// </summary>
        private int _features;

        public int Duration => _duration;
        public int PrimaryAmount => _primaryAmount;
        public string DungeonUniqueTag => _dungeonUniqueTag;
        public string TargetUniqueTag => _targetUniqueTag;
        // The card features that were active when applied — read by the buff (e.g. the Ally Locator's
        // alliance variant tests X_ALLY) instead of being threaded through every carrier's spawn path.
        public int Features => _features;

        public void EnableFeature(CardFeature feature)
        {
            _features |= FeatureBit(feature);
        }

        /// <summary>
        /// One bit per feature, with NONE adding nothing; feature value 3 gives 8. Values must stay
        /// below 32, because C# masks an int shift count to five bits, so 33 would set the same bit
        /// as 1.
        /// </summary>
        public static int FeatureBit(CardFeature feature)
        {
            return feature == CardFeature.NONE ? 0 : 1 << (int)feature;
        }

        public static BuffSetupData CreateRuntime(int duration, int primaryAmount, string dungeonUniqueTag, string targetUniqueTag, int features = 0)
        {
            // HideAndDontSave keeps it out of the hierarchy and out of scene saving and unloading,
            // so the caller must destroy it, as RestoreBuff does.
            GameObject holder = new GameObject("Restored Buff Setup Data") { hideFlags = HideFlags.HideAndDontSave };
            BuffSetupData setupData = holder.AddComponent<BuffSetupData>();
            setupData._duration = duration;
            setupData._primaryAmount = primaryAmount;
            // Nulls become empty strings, so AddBuff's tag check treats a restored empty tag the
            // same as an inspector-set one.
            setupData._dungeonUniqueTag = dungeonUniqueTag ?? "";
            setupData._targetUniqueTag = targetUniqueTag ?? "";
            setupData._features = features;
            return setupData;
        }
    }
}
