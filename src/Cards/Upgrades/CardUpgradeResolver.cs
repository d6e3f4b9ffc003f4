using System.Collections.Generic;
using Enums;
using UnityEngine;

namespace Cards.Upgrades
{
    /// <summary>
    /// Turns a card definition and a level into the definition that an upgraded card
    /// yields : a copy of the level 0 archetype with every modification and feature
    /// activation of the levels 1..N applied.
    ///
    /// The archetype itself is never edited : an upgraded card is built from a resolved
    /// copy instead.
    /// </summary>
    public static class CardUpgradeResolver
    {
        /// <summary>
        /// One copy per (card id, level), kept for the play session. Level 0 never enters it, since
        /// the archetype itself is returned.
        /// </summary>
        private static readonly Dictionary<(CardId, int), CardDefinition> Cache =
            new Dictionary<(CardId, int), CardDefinition>();

        private static Transform _holder;

        /// <summary>
        /// Static state survives an enter-play with domain reload off, so the memo and
        /// its parking spot are wiped when play starts - a stale reference to a copy
        /// from a previous play session must never be handed back as if it were fresh.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            Cache.Clear();
            _holder = null;
        }

        /// <summary>
        /// The level a request actually resolves to : clamped inside the card's own
        /// [0, MaxUpgradeLevel] range, wherever a level comes from.
        /// </summary>
        public static int Clamp(CardDefinition baseDefinition, int level)
        {
            // A null definition resolves to 0. On a card whose max is 3, a level of 7 resolves to
            // 3 and -1 resolves to 0.
            return baseDefinition == null ? 0 : Mathf.Clamp(level, 0, baseDefinition.MaxUpgradeLevel);
        }

        /// <summary>
        /// The definition an upgraded card of this archetype is built from. Level 0 (and
        /// anything not above it) is the archetype itself; copies are memoized per
        /// (card, level), so two instances of the same upgraded card share one.
        /// </summary>
        public static CardDefinition Resolve(CardDefinition baseDefinition, int level)
        {
            if (baseDefinition == null)
            {
                return null;
            }

            // Clamped before the key is built, so an out-of-range request shares the copy of the
            // nearest valid level.
            level = Clamp(baseDefinition, level);
            if (level == 0)
            {
                return baseDefinition;
            }

            var key = (baseDefinition.CardId, level);
            // Unity's null check is also true for a destroyed object, so a copy destroyed since it
            // was cached is rebuilt rather than handed back.
            if (Cache.TryGetValue(key, out CardDefinition cached) && cached != null)
            {
                return cached;
            }

            CardDefinition copy = CreateResolvedCopy(baseDefinition, level, Holder());
            Cache[key] = copy;
            return copy;
        }

        /// <summary>
        /// Builds the copy and applies the upgrades of levels 1..<paramref name="level"/>.
        /// <paramref name="inactiveParent"/> is where the copy parks until a card takes it over.
        /// </summary>
        public static CardDefinition CreateResolvedCopy(CardDefinition baseDefinition, int level, Transform inactiveParent)
        {
            // Parked under the inactive holder, the copy is inactive in the hierarchy, so its
            // components don't run Awake or OnEnable.
            var copy = Object.Instantiate(baseDefinition, inactiveParent);
            copy.name = $"{baseDefinition.name} (level {level})";
            // This is what CardUpgradeMark shows for the copy; the archetype keeps its own value,
            // 0 on a fresh one.
            copy.ResolvedLevel = level;

            Apply(copy, level);

            return copy;
        }

        private static Transform Holder()
        {
            if (_holder != null)
            {
                return _holder;
            }

            var root = new GameObject("Resolved Card Definitions")
            {
                hideFlags = HideFlags.HideAndDontSave
            };
            // Inactive so that everything parented under it stays inactive too.
            root.SetActive(false);
            // DontDestroyOnLoad is only valid in play mode; there it keeps the cached copies alive
            // across scene loads.
            if (Application.isPlaying)
            {
                Object.DontDestroyOnLoad(root);
            }

            _holder = root.transform;
            return _holder;
        }

        private static void Apply(CardDefinition copy, int level)
        {
            // Levels apply in order, each on top of the previous ones : damage 3 with +2 at level
            // 1 and SET 4 at level 2 gives 5, then 4.
            for (int current = 1; current <= level; current++)
            {
                CardUpgradeLevel levelData = copy.GetUpgradeLevel(current);
                // A level with no data adds nothing but does not stop the later levels.
                if (levelData == null)
                {
                    continue;
                }

                foreach (CardParameterModification modification in levelData.Modifications)
                {
                    ApplyModification(copy, current, modification);
                }

                foreach (CardFeatureActivation activation in levelData.Features)
                {
                    ApplyFeature(copy, current, activation);
                }
            }
        }

        private static void ApplyModification(
            CardDefinition copy, int level, CardParameterModification modification)
        {
            // Only components on the copy's own GameObject are edited. A child or any other object
            // is never edited, so the archetype stays untouched.
            if (modification == null || !IsOnCard(copy, modification.Target, level,
                    modification.ToString()))
            {
                return;
            }

            if (!CardParameters.TryFind(modification.Target, modification.Parameter,
                    out CardParameters.Parameter parameter))
            {
                Debug.LogWarning(
                    $"CARD_UPGRADE : {copy.CardId} level {level}: " +
                    $"{modification.Target.GetType().Name} declares no parameter " +
                    $"'{modification.Parameter}'; skipped.");
                return;
            }

            // SET replaces the value; any other operation adds, so a negative Value lowers it : 3
            // with -1 gives 2.
            parameter.Value = modification.Operation == CardParameterOperation.SET
                ? modification.Value
                : parameter.Value + modification.Value;
        }

        private static void ApplyFeature(
            CardDefinition copy, int level, CardFeatureActivation activation)
        {
            if (activation == null || !IsOnCard(copy, activation.Target, level,
                    activation.ToString()))
            {
                return;
            }

            // The target needs both the interface and the feature listed in SupportedFeatures;
            // failing either, the activation is logged and dropped.
            if (!(activation.Target is ICardFeatureTarget target)
                || !Contains(target.SupportedFeatures, activation.Feature))
            {
                Debug.LogWarning(
                    $"CARD_UPGRADE : {copy.CardId} level {level}: " +
                    $"{activation.Target.GetType().Name} does not support " +
                    $"{activation.Feature}; skipped.");
                return;
            }

            target.EnableFeature(activation.Feature);
        }

        private static bool IsOnCard(CardDefinition copy, Component target, int level, string what)
        {
            if (target != null && target.gameObject == copy.gameObject)
            {
                return true;
            }

            Debug.LogWarning(
                $"CARD_UPGRADE : {copy.CardId} level {level}: '{what}' does not target a " +
                $"component of the card; skipped.");
            return false;
        }

        private static bool Contains(IReadOnlyCollection<CardFeature> features, CardFeature feature)
        {
            // A target listing no features supports none.
            if (features == null)
            {
                return false;
            }

            foreach (CardFeature supported in features)
            {
                if (supported == feature)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
