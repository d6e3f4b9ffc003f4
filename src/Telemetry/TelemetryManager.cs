/*
 * Turns game events (campaign lifecycle, run end, card research and upgrade, crafting) into
 * one-line messages and writes them to the Unity log through a single Record helper, which adds
 * the "TELEMETRY : " prefix. The only shared state is the current campaign id. ActivateCampaign
 * sets it, and the loaded and flushed messages read it. Before any activation, the loaded message
 * prints an empty id, since interpolating null gives an empty string, while the flushed message
 * prints "none".
 */
using System.Collections.Generic;
using Cards.Shelves;
using Enums;
using Inventory;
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
            // The id is stored before recording so that later loaded and flushed messages name
            // this campaign.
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
            IReadOnlyList<ItemStack> bankedLoot,
            IReadOnlyList<ItemStack> foundGear)
        {
            // Only the two counts are logged and the stacks themselves are never read, but both
            // lists must be non-null because Count is taken on each.
            Record($"run ended: {bankedLoot.Count} loot stack(s) banked, {foundGear.Count} gear stack(s) found");
        }

        public static void RecordCardResearch(LibraryResearchType type, LibraryShelfId shelfId, HeroId heroId,
            CardId cardId, List<(ItemId Id, int Quantity)> cost)
        {
            Record($"card research {type}: {cardId} from shelf {shelfId} for {heroId}, cost {Totals(cost)}");
        }

        public static void RecordCardUpgrade(CardId cardId, HeroId heroId, int level,
            List<(ItemId Id, int Quantity)> cost)
        {
            Record($"card upgrade: {cardId} of {heroId} to level {level}, cost {Totals(cost)}");
        }

        public static void RecordCraft(RecipeId recipeId, int crafts, int outcomeQuantity, int spentXp)
        {
            Record($"craft: {crafts} x {recipeId} gave {outcomeQuantity}, {spentXp} xp spent");
        }

        private static string Totals(List<(ItemId Id, int Quantity)> cost)
        {
            // Example: a cost of [(A, 3), (B, 1)] gives "3 x A, 1 x B", and an empty list gives an
            // empty string. ConvertAll builds a new list, so the cost list is left as it was.
            return string.Join(", ", cost.ConvertAll(total => $"{total.Quantity} x {total.Id}"));
        }

        private static void Record(string message)
        {
            Debug.Log($"TELEMETRY : {message}");
        }
    }
}
