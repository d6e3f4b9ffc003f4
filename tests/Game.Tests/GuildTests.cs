/*
 * Checks the campaign hub screens of a guild (heroes and deck, library, market, alchemy) by
 * running command scripts and reading both the recorded output and the saved account. NewGuild
 * starts from a new guild, Saved also takes JSON fragments such as unlocked cards or a vault, and
 * Play runs a script on an existing data directory. Vault turns key and quantity pairs into that
 * fragment: Vault("ITEM_GOLD_COIN", 100) gives "Vault":[{"Key":"ITEM_GOLD_COIN","Value":100}]. An
 * odd argument count leaves a last chunk of one, and item[1] throws IndexOutOfRangeException.
 * Saved results are read back with SavedAccount and Entry.
 */
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.GamePlayer;

namespace Game.Tests;

/// <summary>The guild on the campaign hub (heroes, deck, library, market, alchemy) and the rules under them.</summary>
public class GuildTests
{
    /// <summary>A saved vault: "ITEM_X", quantity, ...</summary>
    private static string Vault(params object[] items) => "\"Vault\":[" + string.Join(",",
        items.Chunk(2).Select(item => $"{{\"Key\":\"{item[0]}\",\"Value\":{item[1]}}}")) + "]";

    /// <summary>
    /// Clicking the witch on the heroes page saves her as the selected hero, id 2. The last dump
    /// starts with her avatar layer behind the details.
    /// </summary>
    [Fact]
    public void HeroesPageNamesTheHeroesAndShowsAndSavesTheChosenOneWithItsAvatarBehind()
    {
        string data = NewDataDir();
        string output = NewGuild(data, "Wolves", "click Heroes\nwait 1\nshow\nclick Hero_WITCH\nwait 1\nshow\n");

        Assert.Contains("Hero_ADVENTURER: Adventurer [button]\nHero_WITCH: Witch [button]\nHero_DRUID: Druid [button]", output);
        Assert.Equal(2, SavedAccount(data).GetProperty("SelectedHeroId").GetInt32());
        Assert.Contains("Name: Adventurer\nDescription: A steady explorer who trusts a staff and a full bag.\nHPLabel: HP\nHP: 30", output);
        string witch = Last(output, "BackgroundA");
        Assert.StartsWith("BackgroundA: [image avatar_witch a=0.30]", witch);
        Assert.Contains("Traits: Dark pact: Afflictions last one turn longer.\nName: Witch\nDescription: A caster of shadows who pays in life for power.\n"
            + "HPLabel: HP\nHP: 24\nAPLabel: AP\nAP: 3\nHandSizeLabel: Hand size\nHandSize: 5", witch);
    }

    [Fact]
    public void DeckTabListsOwnedCardsInPagesPreviewsTarotsAndItsSavedDeckIsTheRunsDeck()
    {
        // The account starts with an unlocked card list. The witch's deck tab is dumped, one Fear
        // is removed by a right click on its deck slot, Soul Burst is hovered, and a crypt run is
        // started from that deck.
        string data = NewDataDir();
        string output = Saved(data, "\"UnlockedCards\":[1023]", "click Heroes\nwait 1\nclick Hero_WITCH\nclick DeckTab\nwait 1\nshow\n"
            + "rclick Slot_FEAR/Hit\nhover Card_SOUL_BURST/Hit\nwait 1\nshow\nleave Card_SOUL_BURST/Hit\n"
            + "click Back\nwait 1\nclick Dungeons\nwait 1\nclick Dungeon_crypt\nwait 2\n");

        string first = output.Substring(output.IndexOf("Title: Heroes"));
        Assert.Contains("Card_SOUL_BURST/APCost/Cost: 1", first);
        Assert.Contains("Card_SOUL_BURST/Name: Soul Burst\nCard_SOUL_BURST/Description: Shuffle 2 Tormentum into your deck.", first);
        Assert.Contains("Card_SHADOW_BOLT/AtMax: MAX\nCard_SHADOW_BOLT/Counter/Count: 2/2", first);
        // Six cards before the removal; the log and the run both show five after it, so the saved
        // deck is the one the run deals.
        Assert.Contains("Page: 1/1\nDeckLabel: Cards in deck\nDeckCount: 6", first);
        Assert.Contains("[log] CARD_EVENTS : deck of WITCH has 1x FEAR, 5 cards", output);
        // In the hover dump, Fear's count has dropped to 1 of 2, and the preview lists the tarot
        // card that Soul Burst shuffles in.
        string hovered = Last(output, "Title: Heroes");
        Assert.Contains("Count: 1/2\nHit: [button]", hovered);
        Assert.Contains("Tarot_0/Name: Tormentum", hovered);
        Assert.Contains("Card_SOUL_BURST_Focus/Name: Soul Burst", hovered);
        Assert.Contains("[log] PLAYER : WITCH starts with 24 HP, 3 AP, hand of 5, deck of 5 cards", output);
        // The first saved hero deck holds those five card ids.
        Assert.Equal("[1000,1000,1001,1001,1002]", SavedAccount(data).GetProperty("HeroDecks")[0].GetProperty("Cards").ToString().Replace(" ", "").Replace("\n", ""));

        // A test-mode guild owns enough cards for two pages: Previous is off on page 1 and on
        // after Next.
        string pages = NewGuild(NewDataDir(), "testmode", "click Heroes\nwait 1\nclick Hero_WITCH\nclick DeckTab\nwait 1\nshow\nclick Next\nshow\n");
        Assert.Contains("Previous: Previous [button] [off]\nNext: Next [button]\nPage: 1/", pages);
        Assert.Contains("Previous: Previous [button]\nNext: Next [button", pages);
        Assert.Contains("Page: 2/", pages);
    }

    [Fact]
    public void LibraryResearchesRandomAndTargetedCardsUpgradesRefusesWhatTheVaultCannotPayAndHidesALockedShelf()
    {
        // Fifteen Tome pages pay for one random research at 3 pages, the targeted Firebolt
        // research and its first upgrade. That leaves 2 pages, too few for the targeted Lightning
        // research, which is refused.
        string data = NewDataDir();
        string output = Saved(data, Vault("ITEM_TOME_PAGES", 15), "click Library\nwait 1\nclick Hero_WITCH\nshow\n"
            + "click Research_BASE\nclick Exhibit_FIREBOLT/Research\nclick Exhibit_FIREBOLT/Upgrade\nclick Exhibit_LIGHTNING/Research\n"
            + "hover Exhibit_LIGHTNING/Card/Hit\nwait 1\nshow\nclick GoToDeck\nwait 1\nshow\n");

        // Before any research, 3 of the 7 base-shelf cards are owned, and two researches make it
        // 5/7. The next shelf is locked and not listed at all.
        Assert.Contains("Shelf_BASE: Base shelf 3/7\nResearch_BASE: Research (3 Tome pages) [button]", output);
        Assert.DoesNotContain("Shelf_SHELF_1", output);
        Assert.Contains("[log] CARD_LIBRARY : RANDOM research of shelf BASE for WITCH obtained SOUL_TAP", output);
        Assert.Contains("[log] CARD_LIBRARY : TARGETED research of shelf BASE for WITCH obtained FIREBOLT", output);
        Assert.Contains("[log] CARD_LIBRARY : FIREBOLT upgraded to level 1", output);
        Assert.Contains("[log] CARD_LIBRARY : targeted research of LIGHTNING refused - CANNOT_PAY", output);
        string library = Last(output, "Title: Library");
        Assert.Contains("Shelf_BASE: Base shelf 5/7", library);
        Assert.Contains("Exhibit_FIREBOLT/State: Owned\nExhibit_FIREBOLT/Upgrade: Upgrade (10 Tome pages, 50 Gold coin) [button]", library);
        // Level 1 is shown as mark II; level 2 is shown as III in the upgrade test, so the mark is
        // one above the level.
        Assert.Contains("UpgradeMark: II\n", library);
        Assert.Contains("Exhibit_FIREBOLT/Card/Description: Deal 4 fire damage.", library);
        Assert.Contains("Exhibit_LIGHTNING/State: Locked", library);
        Assert.Contains("Item: Tome pages\nAmount: 2/5", library);
        // GoToDeck jumps to the witch's deck, which now lists Firebolt.
        Assert.Contains("Card_FIREBOLT/Name: Firebolt", Last(output, "Title: Heroes"));
        Assert.Equal(2, Entry(data, "Vault", "ITEM_TOME_PAGES"));
    }

    [Fact]
    public void UpgradesRaiseTheLevelToItsMaxPayEachLevelsCostAndSpendNothingWhenOneItemIsShort()
    {
        // The vault holds 60 gold and 30 pages. Shadow Bolt to level 1 costs 5 pages (25 left),
        // and to level 2 costs 10 pages and 50 gold (15 pages, 10 gold). Fear to level 1 costs 5
        // pages (10 and 10). Fear to level 2 then needs 10 pages and 50 gold: the pages would do
        // but gold is 40 short, so nothing is spent and both stay at 10.
        string data = NewDataDir();
        string output = Saved(data, Vault("ITEM_GOLD_COIN", 60, "ITEM_TOME_PAGES", 30), "click Library\nwait 1\nclick Hero_WITCH\n"
            + "click Exhibit_SHADOW_BOLT/Upgrade\nclick Exhibit_SHADOW_BOLT/Upgrade\nclick Exhibit_FEAR/Upgrade\nclick Exhibit_FEAR/Upgrade\nshow\n");

        Assert.Contains("card upgrade: SHADOW_BOLT of WITCH to level 1, cost 5 x ITEM_TOME_PAGES", output);
        Assert.Contains("card upgrade: SHADOW_BOLT of WITCH to level 2, cost 10 x ITEM_TOME_PAGES, 50 x ITEM_GOLD_COIN", output);
        Assert.Contains("[log] CARD_LIBRARY : FEAR upgraded to level 1", output);
        Assert.Contains("[log] CARD_LIBRARY : upgrade of FEAR refused - CANNOT_PAY", output);
        // The second Shadow Bolt upgrade reached max level 2, shown as mark III.
        Assert.Contains("Exhibit_SHADOW_BOLT/State: Max level\nExhibit_SHADOW_BOLT/Card/APCost/Cost: 2", output);
        Assert.Contains("Description: Deal 5 magic damage.\nUpgradeMark: III\n", output);
        Assert.Contains("Description: The creature stops blocking your way for 3 turns.\nExhibit_FEAR/Card/UpgradeMark: II\n", output);
        Assert.Contains("Exhibit_FEAR/Upgrade: Upgrade (10 Tome pages, 50 Gold coin) [button]", output);
        Assert.Equal(10, Entry(data, "Vault", "ITEM_TOME_PAGES"));
        Assert.Equal(10, Entry(data, "Vault", "ITEM_GOLD_COIN"));
        Assert.Equal(2, Entry(data, "CardLevels", "SHADOW_BOLT"));

        // Continuing from the same data directory shows that the level survived saving.
        string reloaded = Play(data, "click Continue\nwait 2\nclick Heroes\nwait 1\nclick Hero_WITCH\nclick DeckTab\nwait 1\nshow\n");
        Assert.Contains("Card_SHADOW_BOLT/UpgradeMark: III", reloaded);
    }

    [Fact]
    public void DeckCopiesGoFromNoneToTheCardsMaximumByLeftClicksOnTheRosterAndRightClicksOnTheDeck()
    {
        // Right clicks on the deck slot remove copies and left clicks on the roster card add them.
        // A right click on the roster and a left click on a deck slot are also in the script.
        string output = NewGuild(NewDataDir(), "Wolves", "click Heroes\nwait 1\nclick Hero_WITCH\nclick DeckTab\nwait 1\n"
            + "rclick Slot_FEAR/Hit\nrclick Slot_FEAR/Hit\nrclick Card_FEAR/Hit\nclick Slot_LIFE_DRAIN/Hit\nshow\n"
            + "click Card_FEAR/Hit\nclick Card_FEAR/Hit\nclick Card_FEAR/Hit\nshow\n");

        string[] logs = output.Split('\n').Where(line => line.StartsWith("[log] CARD_EVENTS")).ToArray();
        // The whole log list is compared, so those two other clicks must log nothing. Fear goes 2
        // -> 1 -> 0, then 1 and 2, and the third add is refused at the 2/2 maximum.
        Assert.Equal(new[]
        {
            "[log] CARD_EVENTS : deck of WITCH has 1x FEAR, 5 cards", "[log] CARD_EVENTS : deck of WITCH has 0x FEAR, 4 cards",
            "[log] CARD_EVENTS : deck of WITCH has 1x FEAR, 5 cards", "[log] CARD_EVENTS : deck of WITCH has 2x FEAR, 6 cards",
            "[log] CARD_EVENTS : FEAR already 2/2 in the deck of WITCH",
        }, logs);
        // The dump between the first and last heroes titles, taken with no Fear in the deck: its
        // slot is gone but the card still shows in the roster.
        string emptied = output.Substring(output.IndexOf("Title: Heroes"), output.LastIndexOf("Title: Heroes") - output.IndexOf("Title: Heroes"));
        Assert.Contains("DeckCount: 4", emptied);
        Assert.DoesNotContain("Slot_FEAR", emptied);
        Assert.Contains("Name: Fear", emptied);
        Assert.Contains("Count: 2/2\nHit: [button]\nBody: [image card_body]\nIllustration: [image fear]", Last(output, "Title: Heroes"));
    }

    [Fact]
    public void ShortcutsMoveBetweenDeckAndLibraryAndTheDeckOneIsOffForTheGuild()
    {
        // The last four dumps are the witch's deck tab, the library, the druid's deck reached by
        // GoToDeck, and the library for the guild's common shelf, where GoToDeck is off.
        string output = NewGuild(NewDataDir(), "Wolves", "click Heroes\nwait 1\nclick DeckTab\nshow\nclick GoToLibrary\nwait 1\nshow\n"
            + "click Hero_DRUID\nclick GoToDeck\nwait 1\nshow\nclick Back\nclick Library\nwait 1\nclick Hero_COMMON\nshow\n");

        // Split on each title and counted from the end, so earlier dumps do not shift the indexes.
        string[] screens = output.Split("Title: ").Skip(1).ToArray();
        Assert.StartsWith("Heroes", screens[^4]);
        Assert.Contains("GoToLibrary: Go to library [button]", screens[^4]);
        Assert.StartsWith("Library", screens[^3]);
        Assert.StartsWith("Heroes", screens[^2]);
        Assert.Contains("Name: Entangle", screens[^2]);
        Assert.Contains("DeckCount: 6", screens[^2]);
        Assert.StartsWith("Library", screens[^1]);
        Assert.Contains("SelectedHero: The Guild", screens[^1]);
        Assert.Contains("GoToDeck: Go to deck [button] [off]", screens[^1]);
    }

    [Fact]
    public void MarketSellsAQuantityForGoldIntoTheVault()
    {
        // With 100 gold and Tome pages at 10 each, quantity 3 totals 30. That leaves 70 gold, 3
        // pages in the vault and 27 of 30 in stock.
        string data = NewDataDir();
        string output = Saved(data, Vault("ITEM_GOLD_COIN", 100), "click Market\nwait 1\nclick StockSlots/Slot1\nshow\ntype Quantity 3\nshow\nclick Confirm\nshow\n");

        Assert.Contains("Name: <color=#FFFFFF>Tome pages</color>\nUnitPrice: 10", output);
        Assert.Contains("Total: Total price: 10\nBudgetLabel: Gold:\nBudget: 100", output);
        Assert.Contains("Quantity: [input] 3", output);
        Assert.Contains("Total: Total price: 30", output);
        Assert.Contains("[log] MARKET : bought 3 x ITEM_TOME_PAGES for 30 gold.", output);
        string after = Last(output, "Title: Market");
        Assert.Contains("Slot1: Tome pages x27 (10) [button]", after);
        Assert.Contains("VaultSlots/Slot1: Gold coin x70 [button]\nVaultSlots/Slot2: Tome pages x3 [button]", after);
        // The dialog is gone after the purchase.
        Assert.DoesNotContain("UnitPrice", after);
        Assert.Equal(3, Entry(data, "Vault", "ITEM_TOME_PAGES"));
    }

    [Fact]
    public void MarketQuantityBeyondTheBudgetCannotBeConfirmedAndMaxIsWhatTheGoldAndStockAllow()
    {
        // Slot 6 holds Colossus cores at 40 each. Two Plus clicks from 1 give 3 for 120, over the
        // 100 budget, so Confirm and Plus are off and the first Confirm buys nothing. Max gives 2,
        // since 100/40 rounds down, bought for 80. Max on Tome pages at 10 with the 20 gold left
        // is again 2.
        string output = Saved(NewDataDir(), Vault("ITEM_GOLD_COIN", 100), "click Market\nwait 1\nclick StockSlots/Slot6\n"
            + "click Plus\nclick Plus\nshow\nclick Confirm\nclick Max\nshow\nclick Confirm\nclick StockSlots/Slot1\nclick Max\nshow\n");

        // Each dump of the quantity field starts a piece, so dialogs[n] opens with the nth
        // quantity shown.
        string[] dialogs = output.Split("Quantity: [input] ").Skip(1).ToArray();
        Assert.StartsWith("3\n", dialogs[0]);
        Assert.Contains("Plus: + [button] [off]", dialogs[0]);
        Assert.Contains("Total: Total price: 120", dialogs[0]);
        Assert.Contains("Confirm: Buy [button] [off]", dialogs[0]);
        Assert.StartsWith("2\n", dialogs[1]);
        Assert.Contains("Confirm: Buy [button]\n", dialogs[1]);
        // Only one market log line, because the disabled Confirm bought nothing.
        Assert.Single(output.Split('\n'), line => line.StartsWith("[log] MARKET"));
        Assert.Contains("[log] MARKET : bought 2 x ITEM_COLOSSUS_CORE for 80 gold.", output);
        Assert.StartsWith("2\n", dialogs[2]);
        Assert.Contains("Budget: 20", dialogs[2]);
    }

    [Fact]
    public void AlchemyCraftsFromTheVaultOnceAndSavesTheKnownRecipes()
    {
        // The account knows two recipes and holds 2 Red crystals. The first craft spends both for
        // one dust, and the second finds nothing left. The saved recipe list starts with the two
        // given ids, followed by more.
        string data = NewDataDir();
        string output = Saved(data, "\"UnlockedRecipes\":[4002,1000]," + Vault("ITEM_RED_CRYSTALS", 2),
            "click Alchemy\nwait 1\nshow\nclick Craft_RECIPE_RED_CRYSTAL_DUST\nclick Craft_RECIPE_RED_CRYSTAL_DUST\nshow\n");

        Assert.Contains("Craft_RECIPE_RED_CRYSTAL_DUST: Red crystal dust: 2 Red crystals -> 1 Red crystal dust [button]", output);
        Assert.Contains("[log] TELEMETRY : craft: 1 x RECIPE_RED_CRYSTAL_DUST gave 1, 0 xp spent\n[audio] 'craft_success'", output);
        Assert.Contains("[log] ALCHEMY : RECIPE_RED_CRYSTAL_DUST cannot be crafted, the vault lacks its ingredients.", output);
        Assert.Contains("VaultLabel: Vault\nSlot1: Red crystal dust x1 [button]\nMusicPlayer", Last(output, "Title: Alchemy"));
        Assert.Equal("[4002,1000,1001,1002,2000,3000,3001,4000,4001]",
            SavedAccount(data).GetProperty("UnlockedRecipes").ToString().Replace(" ", "").Replace("\n", ""));
    }

    [Fact]
    public void RecipeNeedsEveryIngredientInFullAndExactlyEnoughWillDo()
    {
        // One Red crystal is short of the 2 the dust recipe takes, and the Actionstone recipe also
        // fails, while the Lifestone is made. Its ingredients are spent exactly: the 3 Red crystal
        // dust and the Colossus core leave no slot, while the Red crystal and the 2 Azure crystal
        // dust are untouched.
        string data = NewDataDir();
        string output = Saved(data, Vault("ITEM_RED_CRYSTALS", 1, "ITEM_RED_CRYSTAL_DUST", 3, "ITEM_AZURE_CRYSTAL_DUST", 2, "ITEM_COLOSSUS_CORE", 1),
            "click Alchemy\nwait 1\nclick Craft_RECIPE_RED_CRYSTAL_DUST\nclick Craft_RECIPE_ACTIONSTONE\nclick Craft_RECIPE_LIFESTONE\nshow\n");

        Assert.Contains("[log] ALCHEMY : RECIPE_RED_CRYSTAL_DUST cannot be crafted", output);
        Assert.Contains("[log] ALCHEMY : RECIPE_ACTIONSTONE cannot be crafted", output);
        Assert.Contains("[log] TELEMETRY : craft: 1 x RECIPE_LIFESTONE gave 1", output);
        Assert.Contains("Slot1: Red crystals x1 [button]\nSlot2: Azure crystal dust x2 [button]\nSlot3: Lifestone x1 [button]\nMusicPlayer",
            Last(output, "Title: Alchemy"));
    }

    [Fact]
    public void TestModeGuildOwnsEveryShelfAndCardAndGetsTheVaultKit()
    {
        // A test-mode guild logs its campaign id, counts and vault kit, and owns everything in the
        // library.
        string data = NewDataDir();
        string output = NewGuild(data, "testmode", "click Library\nwait 1\nclick Hero_WITCH\nshow\n");

        string id = SavedAccount(data).GetProperty("CampaignId").GetString();
        Assert.Contains($"[log] CAMPAIGN_TEST_MODE : campaign {id} - quests 1, shelves 1, cards ", output);
        Assert.Contains("tutorial steps 4, vault kit 4000 x ITEM_GOLD_COIN, 100 x ITEM_TOME_PAGES, 1 x ITEM_LIFESTONE, 1 x ITEM_ACTION_PENDANT", output);
        string library = Last(output, "Title: Library");
        // The backreference \2 makes a shelf line match only when the owned count equals the
        // total, so 7/7 matches and 5/7 does not. All three shelves must match, in this order.
        Assert.Equal(new[] { "Base", "Lizardman", "Animagics" },
            Regex.Matches(library, @"Shelf_\w+: (\w+) shelf (\d+)/\2\n").Select(m => m.Groups[1].Value));
        Assert.DoesNotContain("Locked", library);
        Assert.Equal(4000, Entry(data, "Vault", "ITEM_GOLD_COIN"));
        // The test-mode flag is saved in the account.
        Assert.True(SavedAccount(data).GetProperty("TestMode").GetBoolean());
    }
}
