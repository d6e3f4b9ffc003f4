using Enums;
using Game;
using Managers;
using UnityEngine;

namespace Cards.Tarots
{
    /// <summary>
    /// The way to place a tarot into the run, in the deck or in the hand - ALWAYS with its
    /// charges.
    ///
    /// A tarot is a CardDefinition like any other, which is why this goes through the
    /// definition and the player's deck manager.
    /// </summary>
    public static class TarotOperations
    {
        private const string Tag = "TAROT :";

        /// <summary>
        /// Creates the tarot in the player's hand, with that many charges.
        /// </summary>
        public static TarotCreationResult CreateInHand(CardId tarotId, int charges)
        {
            if (!TryResolve(tarotId, out CardDefinition definition))
            {
                return TarotCreationResult.Refused;
            }

            // Charges go through as given here; clamping is ClampCharges' job.
            return GlobalManager.PlayerDeckManager.CreateTarotInHand(definition, charges);
        }

        /// <summary>
        /// Grows the player's deck with the tarot, that many charges.
        /// </summary>
        public static bool AddToDeck(CardId tarotId, int charges)
        {
            if (!TryResolve(tarotId, out CardDefinition definition))
            {
                return false;
            }

            GlobalManager.PlayerDeckManager.AddTarotToDeck(definition, charges);
            return true;
        }

        /// <summary>"9/9" : the charges over the cap, as shown on the card front.</summary>
        public static string FormatCharges(int charges, int maxCharges)
        {
            // Not clamped : 3 and 9 give "3/9", and 12 and 9 give "12/9".
            return $"{charges}/{maxCharges}";
        }

        /// <summary>
        /// The charges this tarot has in this context, always within [0, <see cref="CardDefinition.TarotMaxCharges"/>] ;
        /// 0 for a card that uses no tarot charges.
        /// </summary>
        public static int ClampCharges(CardDefinition definition, int charges)
        {
            if (definition == null || !definition.UsesTarotCharges)
            {
                return 0;
            }

            // With a cap of 9, a charge count of 12 gives 9 and -2 gives 0.
            return Mathf.Clamp(charges, 0, definition.TarotMaxCharges);
        }

        /// <summary>
        /// The archetype for a tarot id - through the player's card levels, so an upgraded
        /// tarot is created at its level.
        /// </summary>
        private static bool TryResolve(CardId tarotId, out CardDefinition definition)
        {
            definition = null;

            GameContext context = GlobalManager.GameContext;
            // A tarot can only be placed while a run is initialized and the deck manager exists.
            if (context == null || !context.GameIsInitialized || GlobalManager.PlayerDeckManager == null)
            {
                Debug.LogError($"{Tag} no run in progress; tarot {tarotId} not created.");
                return false;
            }

            // Resolved through the player's card levels rather than the database archetype, so an
            // upgraded tarot is created with its upgrades.
            definition = context.PlayerInstance.ResolveCard(tarotId);
            if (definition == null)
            {
                Debug.LogError($"{Tag} card {tarotId} is not in the card database; not created.");
                return false;
            }

            if (!definition.Tarot)
            {
                Debug.LogError($"{Tag} card {tarotId} is not a tarot; not created.");
                // Cleared so a caller never receives a definition that failed the check.
                definition = null;
                return false;
            }

            return true;
        }
    }
}
