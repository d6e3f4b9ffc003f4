/*
 * Runs the end-of-run bookkeeping as one fixed sequence of static steps: completion bonus, account
 * metrics with XP banking, gear banking, guild item return, moving the run bag to the guild vault,
 * guild level update and finally telemetry. Every step reads the finished run through
 * GlobalManager and GameContext instead of parameters, so ManageGameEnd must run while that state
 * still describes the run, and each call adds to the account totals again. The gear and loot lists
 * gathered along the way are carried to the telemetry step, the only step wrapped against
 * exceptions.
 */
using System.Collections.Generic;
using UnityEngine;
using Managers;
using Enums;
using Events;

namespace Combat
{
    /// <summary>
    /// Shared logic Keeping track of a global game over
    /// </summary>
    public static class GameEndLogic
    {
        public static void ManageGameEnd()
        {
            // The completion bonus goes first, before CollectMetrics reads the player's XP and
            // gold resources to bank them.
            AwardDungeonCompletionBonus();
            CollectMetrics();
            // Taken by telemetry
            IReadOnlyList<Inventory.ItemStack> foundGear = BankRunGear();
            // Guild items are dealt with before the vault transfer moves what the run bag's
            // ItemContainer holds; telemetry comes last, so a failure there cannot stop any
            // banking step.
            ReturnGuildItems();
            IReadOnlyList<Inventory.ItemStack> bankedLoot = TransferGuildVaultItems();
            UpdateGuildLevel();
            ReportRunToTelemetry(bankedLoot, foundGear);
        }

        /// <summary>
        /// Reports the run to telemetry WITHOUT being able to break it: the run
        /// end still completes when anything goes wrong.
        /// </summary>
        private static void ReportRunToTelemetry(
            IReadOnlyList<Inventory.ItemStack> bankedLoot,
            IReadOnlyList<Inventory.ItemStack> foundGear)
        {
            // Catches every exception type and logs only its message at normal log level, so a
            // telemetry failure never propagates out of ManageGameEnd.
            try
            {
                Telemetry.TelemetryManager.ReportRunEnd(bankedLoot, foundGear);
            }
            catch (System.Exception exception)
            {
                Debug.Log($"GAME_END : telemetry step failed and was skipped ({exception.Message})");
            }
        }

        private static void AwardDungeonCompletionBonus()
        {
            // Without an ExperienceManager the bonus is skipped silently.
            if (GlobalManager.ExperienceManager != null)
            {
                GlobalManager.ExperienceManager.AwardDungeonCompletionBonus();
            }
        }

        private static void CollectMetrics()
        {
            // These three come from GameContext with no null checks, unlike the optional managers
            // used elsewhere in this class.
            Player.AccountData accountData = GlobalManager.GameContext.AccountData;
            Game.GameMetrics gameMetrics = GlobalManager.GameContext.GameMetricsCollector.GameMetrics;
            Player.PlayerInstance player = GlobalManager.GameContext.PlayerInstance;
            
            // General Metrics
            accountData.AddTotalGamesPlayed(1);
            accountData.AddInteractedEntities(gameMetrics.InteractedEntitiesByEntityId);
            accountData.AddTotalPlacedTileCount(gameMetrics.TotalTilePlaced);
            // Gold is counted as the player's GOLD resource as it stands at run end.
            accountData.AddTotalGoldLooted(player.GetResource(Enums.ResourceTypeEnum.GOLD));
            accountData.AddTotalExploredTileCount(gameMetrics.TotalExploredTiles);
            // XP is banked inside the metrics step, after the completion bonus step has already
            // run.
            BankRunExperience(accountData, player);
            
            // Dungeon type Metrics
            string currentDungeonTag = GlobalManager.GameContext.CurrentDungeonTag;
            accountData.IncreaseProperty(Helpers.AccountDataHelper.GetDungeonTagPropertyKey(currentDungeonTag), 1);
            // Max keeps the value at least 1, so a run that completed no floor still records level
            // 1 for its dungeon tag; 0 completed floors gives 1, 4 gives 4.
            int reachedLevel = System.Math.Max(GlobalManager.GameContext.CompletedFloorCount, 1);
            string maxLevelKey = Helpers.AccountDataHelper.GetDungeonTagMaxLevelPropertyKey(currentDungeonTag);
            // The stored value is a running best: it is overwritten only when this run's level is
            // higher, and the shift-count property below follows the same rule.
            if (reachedLevel > accountData.GetProperty(maxLevelKey))
            {
                accountData.SetProperty(maxLevelKey, reachedLevel);
            }
            int shiftCount = GlobalManager.GameContext.DungeonShiftCount;
            string maxDeepKey = Helpers.AccountDataHelper.GetDungeonTagMaxDeepPropertyKey(currentDungeonTag);
            if (shiftCount > accountData.GetProperty(maxDeepKey))
            {
                accountData.SetProperty(maxDeepKey, shiftCount);
            }

            // Exactly one outcome counter moves: VICTORY raises the per-tag victory count, DEFEAT
            // the total losses, and any other outcome counts as a retreat.
            if (GlobalManager.GameContext.EndOutcome.Equals(Enums.GameEndOutcome.VICTORY))
            {
                accountData.IncreaseProperty(Helpers.AccountDataHelper.GetDungeonTagVictoryPropertyKey(currentDungeonTag), 1);
            }
            else if (GlobalManager.GameContext.EndOutcome.Equals(Enums.GameEndOutcome.DEFEAT))
            {
                accountData.AddTotalGamesLost(1);
            }
            else
            {
                accountData.AddTotalGamesRetreated(1);
            }
        }

        private static void BankRunExperience(Player.AccountData accountData, Player.PlayerInstance player)
        {
            Game.GameContext gameContext = GlobalManager.GameContext;
            // A missing GameManager or ExperienceManager does not stop banking: the tier falls
            // back to 0 and a null transfer table is handed to ResolvePercent.
            Game.GameSetupData gameSetupData = GlobalManager.GameManager != null
                ? GlobalManager.GameManager.CurrentGameSetupData
                : null;
            Game.Experience.ExperienceTransferTable transferTable =
                GlobalManager.ExperienceManager != null ? GlobalManager.ExperienceManager.ExperienceTransferTable : null;
            int dungeonTier = gameSetupData != null ? gameSetupData.Tier : 0;
            // The Prestige level used is the one at run START, stored in the GameContext
            int runStartPrestigeLevel = gameContext.RunPrestigeLevel;
            // The base is the player's XP resource as it stands at run end.
            int baseXp = player.GetResource(Enums.ResourceTypeEnum.XP);
            int percent = Game.Experience.ExperienceTransfer.ResolvePercent(transferTable, runStartPrestigeLevel, dungeonTier);
            int transferredXp = Game.Experience.ExperienceTransfer.Apply(baseXp, percent);
            accountData.AddXp(transferredXp);
            // Tier, prestige, base, percent and result are stored on GameContext so later code can
            // read how this run's transfer was computed.
            gameContext.SetLastRunExperienceTransfer(new Game.Experience.RunExperienceTransfer
            {
                Tier = dungeonTier,
                PrestigeLevel = runStartPrestigeLevel,
                BaseXp = baseXp,
                Percent = percent,
                TransferredXp = transferredXp
            });
            Debug.Log($"GAME_END : PX {baseXp} x {percent}% = {transferredXp} to the guild (Prestige {runStartPrestigeLevel} at run start, dungeon tier {dungeonTier}).");
        }

        /// <summary>
        /// Transfers the items of the run bag to the guild vault and announces it.
        /// Returns the items that reached the vault, which telemetry reports as
        /// banked run loot.
        /// </summary>
        private static IReadOnlyList<Inventory.ItemStack> TransferGuildVaultItems()
        {
            // The list from MoveItemsToVault is both announced through the RunLootBanked event and
            // returned for telemetry, so listeners and telemetry see the same items.
            var bankedLoot = GlobalManager.GuildLogic.MoveItemsToVault(GlobalManager.GameContext.PlayerInstance.InventoryController.ItemContainer);
            GameEventDispatcher.InvokeOnRunLootBanked(new RunLootBankedEvent(bankedLoot));
            return bankedLoot;
        }

        /// <summary>
        /// Banks the gear of the run through the player's gear inventory and
        /// returns its snapshot so telemetry can report it.
        /// </summary>
        private static IReadOnlyList<Inventory.ItemStack> BankRunGear()
        {
            var gearController = GlobalManager.GameContext.PlayerInstance.GearInventoryController;
            // A player with no gear controller yields an empty array, so telemetry always receives
            // a non-null list.
            return gearController != null ? gearController.BankRunGear() : System.Array.Empty<Inventory.ItemStack>();
        }

        /// <summary>
        /// Items placed in the run backpack from the Guild leave with the run.
        /// Each is returned to the mission backpack if it has room for it, else
        /// it falls back to the vault.
        /// </summary>
        private static void ReturnGuildItems()
        {
            var playerInventory = GlobalManager.GameContext.PlayerInstance.InventoryController;
            // With no inventory controller, or no guild items below, the method returns before
            // saving account data.
            if (playerInventory == null)
            {
                return;
            }

            var guildItems = playerInventory.TakeGuildItems();
            if (guildItems.Count == 0)
            {
                return;
            }

            var guildLogic = GlobalManager.GuildLogic;
            Guild.GuildMissionBackpackInventoryController missionBackpack = guildLogic != null ? guildLogic.MissionBackpack : null;
            for (int i = 0; i < guildItems.Count; i++)
            {
                // Each entry pairs an item definition with its amount.
                Inventory.ItemDefinition itemDefinition = guildItems[i].Item1;
                int amount = guildItems[i].Item2;
                // Items that do not return from a mission are used up with the run
                if (!itemDefinition.ReturnsFromMission)
                {
                    Debug.Log($"GAME_END : {amount} x {itemDefinition.name} sent from the Guild are used up with the run.");
                    continue;
                }

                // The value from ReturnFromRun is treated as the part that did not fit; with no
                // mission backpack the whole amount counts as overflow, so 5 items with
                // ReturnFromRun giving 2 send 2 to the vault.
                int overflow = missionBackpack != null ? missionBackpack.ReturnFromRun(itemDefinition, amount) : amount;
                // Overflow goes to the vault only when GuildLogic exists.
                if (overflow > 0 && guildLogic != null)
                {
                    Debug.Log($"GAME_END : {overflow} x {itemDefinition.name} do not fit in the mission backpack and go to the vault.");
                    guildLogic.AddItem(itemDefinition.Id, overflow);
                }
            }

            // Account data is saved once, after every guild item has been routed.
            GlobalManager.GameContext.AccountData.Save();
        }

        private static void UpdateGuildLevel()
        {
            // Runs after the run bag has been moved into the vault.
            GlobalManager.GuildLogic.UpdateGuildLevelState();
        }
        
    }
}
