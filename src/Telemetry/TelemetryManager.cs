using UnityEngine;

namespace Telemetry
{
    /// <summary>
    /// Records the game's telemetry. There is no endpoint: every record goes to the log only.
    /// </summary>
    public static class TelemetryManager
    {
        /// <summary>The campaign records are filed under; null before a campaign is activated.</summary>
        private static string _campaignId;

        public static void ActivateCampaign(string campaignId, bool migratedFromLegacy)
        {
            _campaignId = campaignId;
            Record($"campaign {campaignId} activated{(migratedFromLegacy ? " (migrated from the single account)" : string.Empty)}");
        }

        public static void NotifyCampaignLoaded()
        {
            Record($"campaign {_campaignId} loaded");
        }

        public static void RecordCampaignDeleted(string campaignId)
        {
            Record($"campaign {campaignId} deleted");
        }

        public static void FlushCurrentCampaign()
        {
            Record($"campaign {_campaignId ?? "none"} flushed");
        }

        /// <summary>Reports the run's banked loot and found gear.</summary>
        public static void ReportRunEnd(
            System.Collections.Generic.IReadOnlyList<Inventory.ItemStack> bankedLoot,
            System.Collections.Generic.IReadOnlyList<Inventory.ItemStack> foundGear)
        {
            Record($"run ended: {bankedLoot?.Count ?? 0} loot stack(s) banked, {foundGear?.Count ?? 0} gear stack(s) found");
        }

        public static void RecordCardResearch(Cards.Shelves.LibraryResearchType type, Enums.LibraryShelfId shelfId, Enums.HeroId heroId,
            Enums.CardId cardId, System.Collections.Generic.List<(Enums.ItemId Id, int Quantity)> cost)
        {
            Record($"card research {type}: {cardId} from shelf {shelfId} for {heroId}, cost {Totals(cost)}");
        }

        public static void RecordCardUpgrade(Enums.CardId cardId, Enums.HeroId heroId, int level,
            System.Collections.Generic.List<(Enums.ItemId Id, int Quantity)> cost)
        {
            Record($"card upgrade: {cardId} of {heroId} to level {level}, cost {Totals(cost)}");
        }

        public static void RecordCraft(Enums.RecipeId recipeId, int crafts, int outcomeQuantity, int spentXp)
        {
            Record($"craft: {crafts} x {recipeId} gave {outcomeQuantity}, {spentXp} xp spent");
        }

        private static string Totals(System.Collections.Generic.List<(Enums.ItemId Id, int Quantity)> cost)
        {
            return cost == null ? "none" : string.Join(", ", cost.ConvertAll(total => $"{total.Quantity} x {total.Id}"));
        }

        private static void Record(string message)
        {
            Debug.Log($"TELEMETRY : {message}");
        }
    }
}
