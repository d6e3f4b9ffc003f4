/*
 * Plays the Sunken Tower in the console player with a chosen hero and a five-card deck written
 * into the save, then checks the combat logs and printed screens. The private Play builds the save
 * fragment, fixes the random seed and strips audio lines. LastScreen and CardLine then pick the
 * final screen and single card fields out of the text, and After is used so asserts only see what
 * follows a given log line. The command constants are reused building blocks: placing the lair
 * straight or turned, retreating, the trap room, and the two-turn sequence that leaves the witch
 * at 1 HP facing a lethal hit back.
 */
using Enums;
using Xunit;
using static Game.Tests.GamePlayer;

namespace Game.Tests;

/// <summary>Combat (engaging, card play, buffs, spells, counterattacks, death) and its rules: damage pipeline order, overkill, lethal prevention arithmetic, buff
/// displacement by unique tags, discount per tag, counterattack with fear. Each run loads a guild whose chosen hero has a
/// deck of exactly five cards (the hand size), so the first hand is the deck; refills draw from the deck reshuffled.
/// The sound lines are left out of the outputs.
/// The Sunken Tower deals a Lair (a Goblin: 6 HP, attack 1) every turn: at (2,1) the stairs lie behind it, at (1,0)
/// (turned east-west) nothing does.</summary>
public class CombatTests
{
    /// <summary>
    /// Ends with a 1 s wait so the placement and the exploration it starts have logged before the
    /// next command.
    /// </summary>
    private const string Lair = "drag TileCard_Lair Cell_2_1\nwait 1\n";
    /// <summary>
    /// The lair card is hovered before the rotate key and turned once, then dropped at (1,0).
    /// </summary>
    private const string SideLair = "hover TileCard_Lair\nkey rotate\ndrag TileCard_Lair Cell_1_0\nwait 1\n";
    /// <summary>
    /// Leaves the engagement; the wait lets the phase change and the next turn start be logged
    /// before the next command.
    /// </summary>
    private const string Retreat = "click Retreat\nwait 1\n";
    /// <summary>The Halls turned south at (3,0): its trap room (small spikes, 2 damage) is explored.</summary>
    private const string TrapHalls = "hover TileCard_Halls\nkey rotate\nkey rotate\ndrag TileCard_Halls Cell_3_0\nwait 3\n";
    /// <summary>Turn 1 the witch swaps her 24 HP for the goblin's 6 and takes its hit back (5 HP); turn 2 Soul Tap spends
    /// 4 of them: the goblin drops to 1 HP and its hit back is lethal.</summary>
    private const string LethalHitBack = SideLair + "click Engage\ndrag YOUR_LIFE_IS_MINE EncounterGoblin\nwait 1\n" + Retreat
        + "click EncounterGoblin\nwait 1\ndrag SOUL_TAP EncounterGoblin\nwait 3\n";

    /// <summary>Loads a guild whose hero plays the given deck (card levels as "CARD":level JSON entries), starts the
    /// tower and runs the commands.</summary>
    private static string Play(string hero, string deck, string commands, int seed = 5, string levels = "")
    {
        // The hero and each card are given by enum name and written into the save as their numeric
        // values.
        int heroId = (int)Enum.Parse<HeroId>(hero);
        string cards = string.Join(",", deck.Split(' ').Select(card => (int)Enum.Parse<CardId>(card)));
        // Every card whose id is 1000 or more is listed as unlocked.
        string owned = string.Join(",", Enum.GetValues<CardId>().Where(card => (int)card >= 1000).Select(card => (int)card));
        // The fragment sets the unlocked cards, selects the hero, gives it the deck and sets the
        // card levels; the commands open the Dungeons menu and enter the tower before the test's
        // own steps, with the seed passed as the --seed option (5 unless a test gives another).
        string output = Saved(NewDataDir(), $"\"UnlockedCards\":[{owned}],\"SelectedHeroId\":{heroId},"
            + $"\"HeroDecks\":[{{\"HeroId\":{heroId},\"Cards\":[{cards}]}}],\"CardLevels\":[{levels}]",
            "click Dungeons\nwait 1\nclick Dungeon_tower\nwait 1\n" + commands, "--seed", seed.ToString());
        // Audio lines are dropped so the expected log sequences can be matched as unbroken text.
        return string.Join("\n", output.Split('\n').Where(line => !line.StartsWith("[audio]")));
    }

    /// <summary>
    /// Screens(output)[^1] is the last printed screen, its lines joined back with newlines.
    /// </summary>
    private static string LastScreen(string output) => string.Join("\n", Screens(output)[^1]);

    /// <summary>A line of a hand card on a screen ("Cost", "Description"): its text, whether its path is shortened or not.</summary>
    private static string CardLine(string screen, string card, string field)
    {
        // The search starts at the card's own button line, so the first following Cost or
        // Description line belongs to that card; the field may stand alone or end a longer path.
        string[] lines = screen.Split('\n');
        // Splitting with a count of 2 keeps the rest of the line whole, so a description that
        // itself holds ": " is returned intact; for "Cost: 1" the result is "1".
        return lines.Skip(Array.IndexOf(lines, card + ": [button]")).First(line => line.StartsWith(field + ": ") || line.Contains("/" + field + ": "))
            .Split(field + ": ", 2)[1];
    }

    [Fact]
    public void ACreatureMetWhileExploringBlocksItAndShowsThePanelAndRetreatLeavesItAndEndsTheEngagement()
    {
        // The lair blocks the exploration as soon as it is placed; Engage and then Retreat must
        // return to tile placement and move on to turn 2.
        string output = Play("ADVENTURER", "STAFF_SWIPE STAFF_SWIPE MINOR_HEALING MINOR_HEALING_POTION BAMBOO_SNACK",
            Lair + "show\nclick Engage\n" + Retreat + "show\n");

        // The block, the stop of the exploration and the switch to the blocked phase must be
        // logged in this order.
        Assert.Contains("[log] COMBAT : Goblin blocks the way\n[log] DUNGEON BOARD : exploration blocked in Tile_2_1/Lair\n"
            + "[log] GAME CONTEXT : Phase DUNGEON_TILE_PLACEMENT -> BLOCKED_EXPLORATION", output);
        Assert.Contains("Creature/Name: Goblin\nLevel: Lv 1\nCreature/HP: HP 6\nArmor: Armor 0\nEngage: Engage [button]\n"
            + "Retreat: Retreat [button]", output);
        Assert.Contains("[log] COMBAT : engaging Goblin\n[log] COMBAT : retreating from Goblin\n"
            + "[log] GAME CONTEXT : Phase BLOCKED_EXPLORATION -> DUNGEON_TILE_PLACEMENT\n[log] DUNGEON BOARD : exploration ended, 0 room(s) explored", output);
        Assert.Contains("[log] GAME MANAGER : Turn 2 starts", output);
        string last = LastScreen(output);
        Assert.DoesNotContain("Engage:", last);
        // After the retreat the goblin stays on the board as a clickable encounter, while the
        // Engage panel is gone.
        Assert.Contains("EncounterGoblin: [button]", output.Substring(output.LastIndexOf("retreating")));
    }

    [Fact]
    public void ACreatureKilledAfterARetreatLetsTheExplorationReachTheRoomsBehindIt()
    {
        // No Engage click: after retreating, the goblin is clicked and Soul Tap kills it, and the
        // exploration must then reach the exit lying behind the lair.
        string output = Play("WITCH", "SOUL_TAP AGONY SHADOW_BOLT LIFE_DRAIN BLOOD_PACT", Lair + Retreat
            + "click EncounterGoblin\nwait 1\ndrag SOUL_TAP EncounterGoblin\nwait 2\n");

        Assert.Contains("[log] GAME MANAGER : Exit reached", After(output, "COMBAT : Goblin dies"));
    }

    /// <summary>
    /// Each row drops one card on the engaged goblin (6 HP) at full HP and 3 AP. Soul Tap makes the
    /// witch pay 23 of her 24 HP while the goblin takes 24 and ends at -18, so its HP is not
    /// clamped at zero, and it costs no AP. Your Life Is Mine swaps 24 with 6, then the goblin's
    /// hit back of 1 leaves 5, and all 3 AP are spent. Life Drain logs a heal of 0 at full HP.
    /// </summary>
    [Theory]
    [InlineData("WITCH", "LIFE_DRAIN", "", "COMBAT : Goblin takes 2 SOUL damage from CARDS (HP 6 -> 4)\n[log] HealingLogic : Healed Player for 0 HP",
        "Creature/HP: HP 4", "AP: AP 2/3")]
    [InlineData("WITCH", "YOUR_LIFE_IS_MINE", "", "CombatSpellSwapHp : player 24 -> 6, Goblin 6 -> 6", "HP: HP 5/24", "AP: AP 0/3")]
    [InlineData("WITCH", "LAST_WORD", "YOUR_LIFE_IS_MINE", "YOUR_LIFE_IS_MINE with cost 4\n[log] COMBAT : Goblin takes 4 SOUL damage from CARDS (HP 6 -> 2)",
        "Creature/HP: HP 2", "AP: AP 2/3")]
    [InlineData("DRUID", "STAFF_COMBO", "", "COMBAT : Goblin takes 2 PHYSICAL damage from CARDS (HP 6 -> 4)", "Creature/HP: HP 4", "AP: AP 2/3")]
    [InlineData("WITCH", "SOUL_TAP", "", "COMBAT LOGIC : player takes 23 PHYSICAL damage from CARDS (HP 24 -> 1)\n"
        + "[log] COMBAT : Goblin takes 24 SOUL damage from CARDS (HP 6 -> -18)", "HP: HP 1/24", "AP: AP 3/3")]
    [InlineData("WITCH", "AGONY", "", "BuffGlobalManager : Registering Buff_agony(Clone)", "EncounterGoblin: [button]\nBubble1: Agony 3", "AP: AP 2/3")]
    [InlineData("ADVENTURER", "EARLY_STRIKE", "STAFF_SWIPE", "COMBAT : Goblin takes 1 PHYSICAL damage from CARDS (HP 6 -> 5)\n"
        + "[log] CombatSpellDrawCard : Casting spell to draw card with tag COMBO", "STAFF_SWIPE#2: [button]", "AP: AP 3/3")]
    [InlineData("WITCH", "SHADOW_SLASH", "", "PLAYER DECK MANAGER : No card definition found for the top card after max iterations", "Creature/HP: HP 4",
        "AP: AP 1/3")]
    public void EachKindOfCombatSpellDroppedOnTheCreatureCastsAndPays(string hero, string card, string other, string effect, string shown, string ap)
    {
        // When a row names no second card, Blood Pact fills its place so the deck stays at five
        // cards, the hand size.
        string deck = $"{card} {(other == "" ? "BLOOD_PACT" : other)} MINOR_HEALING BAMBOO_SNACK NATURE_SHIELD";
        string output = Play(hero, deck, Lair + "click Engage\n" + $"drag {card} EncounterGoblin\nwait 1\nshow\n");

        // Only the text after the engagement starts is searched, so the effect lines must come
        // from this play.
        string play = After(output, "engaging Goblin");
        Assert.Contains(effect, play);
        Assert.Contains($"[log] COMBAT : {card} played for ", play);
        string last = LastScreen(output);
        Assert.Contains(shown, last);
        Assert.Contains(ap, last);
    }

    [Fact]
    public void ACardCostingMoreApThanLeftIsRefusedAndStaysInHand()
    {
        // The cards are dropped on the blocking goblin without clicking Engage. Shadow Bolt costs
        // 2 of the 3 AP; Your Life Is Mine, which leaves 0 of 3 AP in the spell theory, is then
        // refused with 1 AP left and stays in the hand.
        string output = Play("WITCH", "SHADOW_BOLT YOUR_LIFE_IS_MINE AGONY BLOOD_PACT LIFE_DRAIN",
            Lair + "drag SHADOW_BOLT EncounterGoblin\nwait 1\ndrag YOUR_LIFE_IS_MINE EncounterGoblin\nwait 1\nshow\n");

        Assert.Contains("[log] COMBAT : SHADOW_BOLT played for 2", output);
        Assert.Contains("[log] CARD PLAY : YOUR_LIFE_IS_MINE cannot be played (INSUFFICIENT_RESOURCE, phase BLOCKED_EXPLORATION)", output);
        string last = LastScreen(output);
        Assert.Contains("YOUR_LIFE_IS_MINE: [button]", last);
        Assert.Contains("AP: AP 1/3", last);
        // 6 HP minus the 3 the bolt dealt; the refused card changed nothing.
        Assert.Contains("Creature/HP: HP 3", last);
    }

    [Fact]
    public void ASurvivingCreatureHitsBackAndAtZeroHpDiesAndExplorationGoesOnPastIt()
    {
        // Three Staff Swipes at 2 damage each take the goblin 6 -> 4 -> 2 -> 0. The first two
        // leave it alive and each hit back costs 1 HP (30 -> 29 -> 28); the third kills it, so no
        // hit back follows.
        string output = Play("ADVENTURER", "STAFF_SWIPE STAFF_SWIPE STAFF_SWIPE MINOR_HEALING BAMBOO_SNACK", Lair + "click Engage\n"
            + "drag STAFF_SWIPE EncounterGoblin\nwait 1\nshow\ndrag STAFF_SWIPE EncounterGoblin\nwait 1\ndrag STAFF_SWIPE EncounterGoblin\nwait 1\nshow\n");

        Assert.Contains("[log] COMBAT : Goblin takes 2 PHYSICAL damage from CARDS (HP 6 -> 4)\n[log] COMBAT : STAFF_SWIPE played for 1", output);
        Assert.Contains("[log] COMBAT : Goblin hits back for 1\n[log] COMBAT LOGIC : player takes 1 PHYSICAL damage from COMBAT (HP 30 -> 29)", output);
        Assert.Contains("HP: HP 29/30\nAP: AP 2/3", output);
        Assert.Contains("Creature/HP: HP 4", output);
        // Everything after the killing blow must show no hit back, then the death event, the
        // return to tile placement and the exit reached past the lair.
        string death = After(output, "(HP 2 -> 0)");
        Assert.DoesNotContain("hits back", death);
        Assert.Contains("[log] COMBAT : Goblin dies\n[log] GAME EVENT MANAGER : Spawned Game Event 'GameEvent_Death'\n"
            + "[log] GAME CONTEXT : Phase BLOCKED_EXPLORATION -> DUNGEON_TILE_PLACEMENT", death);
        Assert.Contains("[log] GAME MANAGER : Exit reached", death);
        string last = LastScreen(output);
        Assert.Contains("HP: HP 28/30", last);
        Assert.DoesNotContain("Engage:", last);
    }

    /// <summary>
    /// Each row runs its setup steps, then drops the card on the Run table rather than on a
    /// creature. The hand holds the card, the row's other card, Minor Healing, Life Drain and Fear.
    /// In the Minor Healing row the swipe's hit back took the adventurer to 29, so the heal logged
    /// is 1 HP (29 to 30) while the number shown reads +3.
    /// </summary>
    [Theory]
    [InlineData("ADVENTURER", "MINOR_HEALING", "STAFF_SWIPE", Lair + "drag STAFF_SWIPE EncounterGoblin\nwait 1\n",
        "HealingLogic : Healed Player for 1 HP (from 29 to 30)", "DAMAGE NUMBER : +3 HP")]
    [InlineData("ADVENTURER", "MINOR_HEALING_POTION", "STAFF_SWIPE", "", "BuffGlobalManager : Registering Buff_healing_over_time(Clone)", "DAMAGE NUMBER : +1\n")]
    [InlineData("DRUID", "NATURE_SHIELD", "STAFF_SWIPE", "", "BuffGlobalManager : Registering Buff_nature_shield(Clone)", "BuffWidget_nature_shield(Clone): [image buff_nature_shield]")]
    [InlineData("WITCH", "BLOOD_PACT", "STAFF_SWIPE", "", "COMBAT LOGIC : player takes 2 SOUL damage from CARDS (HP 24 -> 22)", "HP: HP 22/24")]
    [InlineData("WITCH", "SEALED_PACT", "AGONY", Lair + "drag AGONY EncounterGoblin\nwait 1\n",
        "COMBAT : Goblin takes 3 SOUL damage from CARDS (HP 6 -> 3)", "EncounterGoblin: [button]\nDebug1")]
    [InlineData("WITCH", "SPIRITS_FLOW", "AGONY", Lair + "drag AGONY EncounterGoblin\nwait 1\n", "COMBAT : SPIRITS_FLOW played for 0", "AP: AP 3/3")]
    [InlineData("WITCH", "ANIMULA", "SHADOW_BOLT", Lair + "drag SHADOW_BOLT EncounterGoblin\nwait 1\n", "DAMAGE NUMBER : +1 AP", "AP: AP 2/3")]
    [InlineData("ADVENTURER", "BAMBOO_SNACK", "STAFF_SWIPE", Lair + "drag STAFF_SWIPE EncounterGoblin\nwait 1\n", "DAMAGE NUMBER : +1 AP", "AP: AP 3/3")]
    [InlineData("WITCH", "SHADOW_RADIANCE", "STAFF_SWIPE", Lair, "COMBAT : Goblin takes 1 MAGIC damage from CARDS (HP 6 -> 5)", "AP: AP 1/3")]
    [InlineData("DRUID", "MEDITATION", "STAFF_SWIPE", "drag MINOR_HEALING Run\nwait 1\n", "GAME MANAGER : Turn skipped by MEDITATION\n[log] DAMAGE NUMBER : Turn skipped +1 AP",
        "GAME MANAGER : Turn 2 starts")]
    [InlineData("WITCH", "SOUL_BURST", "STAFF_SWIPE", "", "PLAYER SPELL ADD TAROT TO DECK : 2/2 TORMENTUM shuffled into the deck", "AP: AP 2/3")]
    [InlineData("DRUID", "CLINGY_VINES", "ENTANGLE", SideLair + "drag ENTANGLE EncounterGoblin\nwait 1\nshow\n", "COMBAT : CLINGY_VINES played for 0",
        "EncounterGoblin: [button]\nBubble1: Entangle 3")]
    public void EachKindOfPlayerSpellDroppedOnTheTableActsAndShowsItsNumber(string hero, string card, string other, string before,
        string effect, string shown)
    {
        string output = Play(hero, $"{card} {other} MINOR_HEALING LIFE_DRAIN FEAR", before + $"drag {card} Run\nwait 1\nshow\n");

        // Searching from the first turn's start skips the boot and menu output.
        string play = After(output, "Turn 1 starts");
        Assert.Contains("[log] " + effect, play);
        Assert.Contains($"[log] COMBAT : {card} played for", play);
        Assert.Contains(shown, play);
    }

    /// <summary>Each row reaches a buff's moment (turn start, a hit taken, an enemy's death); the last screen no longer
    /// shows the buff that ran out.</summary>
    [Theory]
    [InlineData("WITCH", "AGONY HEX MEDITATION SHADOW_BOLT LIFE_DRAIN", Lair + "drag AGONY EncounterGoblin\nwait 1\nshow\n" + Retreat
        + "drag HEX Tile_2_1\nclick EncounterGoblin\nwait 1\nshow\ndrag MEDITATION Run\nwait 1\nshow\n", "Agony 2",
        "EncounterGoblin: [button]\nBubble1: Agony 3\n",
        "[log] GAME MANAGER : Turn 2 starts\n[log] COMBAT : Goblin takes 1 SOUL damage from BUFF (HP 6 -> 5)\n[log] Buff Message: -1",
        "EncounterGoblin: [button]\nBubble1: Agony 2\nBubble2: Hex 3\n",
        "[log] GAME MANAGER : Turn 3 starts\n[log] BUFF HEX : Buff_agony(Clone) hit on Goblin x2: 1 -> 2\n"
        + "[log] COMBAT : Goblin takes 2 SOUL damage from BUFF (HP 5 -> 3)",
        "EncounterGoblin: [button]\nBubble1: Agony 1\nBubble2: Hex 2\n")]
    [InlineData("DRUID", "MINOR_HEALING_POTION NATURE_SHIELD BLOOD_PACT STAFF_COMBO LIFE_DRAIN", "drag BLOOD_PACT Run\nwait 1\n"
        + "drag MINOR_HEALING_POTION Run\nwait 1\ndrag NATURE_SHIELD Run\nwait 1\nshow\n" + SideLair + Retreat
        + "click EncounterGoblin\nwait 1\ndrag STAFF_COMBO EncounterGoblin\nwait 1\nshow\n", "BuffWidget_nature_shield",
        "BuffWidget_healing_over_time(Clone): [image buff_healing_over_time]\nBubble(Clone): [image turn]",
        "BuffWidget_nature_shield(Clone): [image buff_nature_shield]",
        "[log] GAME MANAGER : Turn 2 starts\n[log] HealingLogic : Healed Player for 1 HP (from 26 to 27)\n[log] Buff Message: +1",
        "[log] COMBAT : Goblin hits back for 1\n[log] Nature Shield reduces incoming damage from 1 to 1")]
    [InlineData("WITCH", "DEATH_PROMISE SOUL_COLLECTOR SOUL_TAP AGONY SHADOW_BOLT", Lair + "drag DEATH_PROMISE EncounterGoblin\nwait 1\n"
        + "drag SOUL_COLLECTOR Run\nwait 1\nshow\n" + Retreat + SideLair + "drag SOUL_TAP Tile_1_0/Lair/Spawner/EncounterGoblin\nwait 2\nshow\n",
        "Death Promise",
        "EncounterGoblin: [button]\nBubble1: Death Promise 1\n",
        "BuffWidget_soul_collector(Clone): [image buff_soul_collector]",
        "[log] COMBAT : Goblin dies\n[log] GAME EVENT MANAGER : Spawned Game Event 'GameEvent_Death'\n"
        + "[log] COMBAT : Goblin takes 3 SOUL damage from BUFF (HP 6 -> 3)\n"
        + "[log] PLAYER DECK MANAGER : tarot ANIMULA shuffled into the deck with 0 charge(s).\n"
        + "[log] BUFF TAROT TO DECK : charge 1/2, ANIMULA shuffled into the deck.")]
    public void EachBuffActsAtItsMomentTheBubblesAndThePanelShowItAndItLeavesWhenSpent(string hero, string deck, string commands, string gone,
        params string[] expected)
    {
        // In the Agony row, Agony 3 deals 1 at turn 2 (6 -> 5) and drops to 2; with Hex added, the
        // turn-3 Agony hit is doubled from 1 to 2 (5 -> 3) and the bubble reads Agony 1. Each
        // expected text must appear somewhere in the output, in any order, and the gone text must
        // be absent from the final screen.
        string output = Play(hero, deck, commands);

        foreach (string text in expected)
        {
            Assert.Contains(text, output);
        }
        Assert.DoesNotContain(gone, LastScreen(output));
    }

    /// <summary>Tormentum drawn while the goblin is afflicted is staged, out of play, until its hit lands, then handed
    /// back to the hand.</summary>
    [Fact]
    public void ATarotEnteringTheHandStrikesTheAfflictedThenComesBackToTheHand()
    {
        // Soul Burst shuffles Tormentum into the deck while Agony afflicts the goblin; after the
        // retreat a show is taken at once and another after 3 s.
        string output = Play("WITCH", "SOUL_BURST AGONY SHADOW_BOLT SOUL_TAP LIFE_DRAIN", Lair + "click Engage\n"
            + "drag AGONY EncounterGoblin\nwait 1\ndrag SOUL_BURST Run\nwait 1\n" + Retreat + "show\nwait 3\nshow\n");

        // The second to last screen shows Tormentum by name while its hit is staged, but not yet
        // as a playable button.
        string staged = string.Join("\n", Screens(output)[^2]);
        Assert.Contains("TORMENTUM/Name: Tormentum", staged);
        Assert.DoesNotContain("TORMENTUM: [button]", staged);
        Assert.Contains("[log] TAROT ENTER HAND DAMAGE AFFLICTED : TORMENTUM: 1 damage to 1 afflicted enemy(ies).", output);
        Assert.Contains("TORMENTUM: [button]", LastScreen(output));
    }

    [Fact]
    public void APassiveInHandPaysALethalHitWithAfflictionsAndWithoutItTheRunEndsInDefeat()
    {
        // The two decks differ only in their first card, Death Can Wait or Life Drain; both runs
        // reach 1 HP facing a hit back of 1.
        string saved = Play("WITCH", "DEATH_CAN_WAIT SOUL_TAP AGONY YOUR_LIFE_IS_MINE SHADOW_BOLT", LethalHitBack + "show\n");
        string lost = Play("WITCH", "LIFE_DRAIN SOUL_TAP AGONY YOUR_LIFE_IS_MINE SHADOW_BOLT", LethalHitBack + "show\n");

        // Death Can Wait discards the Agony in hand to prevent the whole hit, so the witch stays
        // at 1 HP and the passive itself leaves the hand.
        Assert.Contains("[log] COMBAT : Goblin hits back for 1\n[log] TELEMETRY : discard AGONY\n"
            + "[log] GAME EVENT MANAGER : Spawned Game Event 'GameEvent_PassiveActivation'\n"
            + "[log] DEATH CAN WAIT : DEATH_CAN_WAIT prevented 1 of a 1 damage hit at 1 HP, discarding AGONY\n"
            + "[log] COMBAT LOGIC : player takes 0 PHYSICAL damage from COMBAT (HP 1 -> 1)", saved);
        string last = LastScreen(saved);
        Assert.Contains("HP: HP 1/24", last);
        Assert.DoesNotContain("DEATH_CAN_WAIT", last);
        Assert.Contains("[log] COMBAT LOGIC : player takes 1 PHYSICAL damage from COMBAT (HP 1 -> 0)\n[log] COMBAT LOGIC : player defeated\n"
            + "[log] GAME MANAGER : Run outcome DEFEAT", lost);
        Assert.Contains("[log] GAME MANAGER : End of the run (DEFEAT)", lost);
        // After the defeat the run ends and the Dungeons menu is shown again.
        Assert.Contains("Title: Dungeons", lost.Substring(lost.LastIndexOf("End of the run")));
    }

    [Fact]
    public void ADiscountMakesTaggedCardsCheaperAndStaffComboTextGrowsWithComboCardsPlayed()
    {
        // Endless Whacks deals 1 and makes Combo cards 1 cheaper for this engagement. Staff Combo
        // counts the Combo cards played, itself included, so it goes from cost 1 and 2 damage to
        // cost 0 and 4, taking the goblin from 5 to 1.
        string output = Play("DRUID", "ENDLESS_WHACKS STAFF_COMBO ENTANGLE WILD_FORM NATURE_SHIELD", Lair + "click Engage\nshow\n"
            + "drag ENDLESS_WHACKS EncounterGoblin\nwait 1\nshow\ndrag STAFF_COMBO EncounterGoblin\nwait 1\n");

        // The description as the card shows it, markup included; the number in brackets is added
        // per case.
        const string text = "<b><smallcaps><font=\"CardDescriptionTags\">Combo</font></smallcaps></b>: Deal 2 damage per Combo card played in this fight, "
            + "this one included ";
        string before = After(output, "engaging Goblin");
        Assert.Equal("1", CardLine(before, "STAFF_COMBO", "Cost"));
        Assert.Equal(text + "(2).", CardLine(before, "STAFF_COMBO", "Description"));
        Assert.Contains("[log] COMBAT : Goblin takes 1 PHYSICAL damage from CARDS (HP 6 -> 5)\n[log] COMBAT : COMBO cards cost 1 less this engagement\n"
            + "[log] COMBAT : ENDLESS_WHACKS played for 1", output);
        string after = After(output, "ENDLESS_WHACKS played for 1");
        Assert.Contains("Creature/HP: HP 5", after);
        Assert.Contains("AP: AP 2/3", after);
        Assert.Equal("0", CardLine(after, "STAFF_COMBO", "Cost"));
        Assert.Equal(text + "(4).", CardLine(after, "STAFF_COMBO", "Description"));
        Assert.Contains("[log] COMBAT : Goblin takes 4 PHYSICAL damage from CARDS (HP 5 -> 1)\n[log] COMBAT : STAFF_COMBO played for 0", after);
    }

    [Fact]
    public void CreatureDamageIsRaisedBeforeTheHitAndEntangleAddsAfterItAndTheHerosHitIsShieldedBeforeItLands()
    {
        // Wild Form is played on turn 1; then Entangle and Staff Combo go on the side goblin, and
        // Nature Shield before Blood Pact. Staff Combo deals 3 here where the spell theory logs 2,
        // and Entangle's 1 BUFF damage is logged before the card is played; the shield cuts Blood
        // Pact's 2 to 1 and is then gone.
        string output = Play("DRUID", "WILD_FORM ENTANGLE STAFF_COMBO NATURE_SHIELD BLOOD_PACT", "drag WILD_FORM Run\nwait 1\n" + SideLair
            + "drag ENTANGLE EncounterGoblin\nwait 1\nclick EncounterGoblin\nwait 1\ndrag STAFF_COMBO EncounterGoblin\nwait 1\n"
            + "drag NATURE_SHIELD Run\nwait 1\ndrag BLOOD_PACT Run\nwait 1\nshow\n");

        Assert.Contains("[log] COMBAT : Goblin takes 3 PHYSICAL damage from CARDS (HP 6 -> 3)\n"
            + "[log] COMBAT : Goblin takes 1 PHYSICAL damage from BUFF (HP 3 -> 2)\n[log] COMBAT : STAFF_COMBO played for 1", output);
        Assert.Contains("[log] Nature Shield reduces incoming damage from 2 to 1\n[log] COMBAT LOGIC : player takes 1 SOUL damage from CARDS", output);
        Assert.DoesNotContain("BuffWidget_nature_shield", LastScreen(output));
    }

    [Fact]
    public void ADevourOverkillReturnsItToHandWithTheOverkillAsItsDamageUnderALowerCeiling()
    {
        // The first show catches the Devourer's text before combat. After the lethal hit back is
        // prevented, the Devourer deals 2 to a goblin at 1 HP; the overkill of 1 becomes its
        // damage, its ceiling drops from 5 to 4, and it returns to the hand with one use counted.
        string output = Play("WITCH", "DEATH_CAN_WAIT SOUL_TAP AGONY WHISKERED_DEVOURER YOUR_LIFE_IS_MINE", "show\n" + LethalHitBack + "show\n"
            + "drag WHISKERED_DEVOURER EncounterGoblin\nwait 1\nshow\n");

        Assert.Contains("<b>Now 0 of 5, use 0 of 3.</b>", output);
        Assert.Contains("discarding AGONY", output);
        Assert.Contains("<b>Now 2 of 5, use 0 of 3.</b>", output);
        Assert.Contains("[log] COMBAT : Goblin takes 2 PHYSICAL damage from CARDS (HP 1 -> -1)\n"
            + "[log] CombatSpellDevour : 2 damage, overkill 1 on use 1; returns with 1/4.\n[log] COMBAT : WHISKERED_DEVOURER played for 1\n"
            + "[log] PLAYER DECK MANAGER : WHISKERED_DEVOURER returned to the hand.\n[log] COMBAT : Goblin dies", output);
        string last = LastScreen(output);
        Assert.Contains("WHISKERED_DEVOURER: [button]", last);
        Assert.Contains("<b>Now 1 of 4, use 1 of 3.</b>", last);
    }

    [Fact]
    public void LethalPreventionSpendsOneTaggedCardPerHpBeyondTheLastAndAShortfallSpendsNothing()
    {
        // Soul Tap kills the side goblin and leaves 1 HP; turn 2 a 2-damage trap springs.
        const string trapAtOneHp = SideLair + "drag SOUL_TAP EncounterGoblin\nwait 2\n" + TrapHalls + "show\n";
        // This deck holds two Agony, so the 2-damage trap at 1 HP is prevented in full by
        // discarding both, while Mirror Affliction stays in the hand.
        string paid = Play("WITCH", "DEATH_CAN_WAIT SOUL_TAP AGONY AGONY MIRROR_AFFLICTION", trapAtOneHp);
        // This deck holds one Agony, too few for 2 damage, so nothing is discarded and the trap is
        // lethal; it runs with seed 1 instead of the default 5.
        string shortfall = Play("WITCH", "DEATH_CAN_WAIT SOUL_TAP AGONY SHADOW_BOLT LIFE_DRAIN", trapAtOneHp, seed: 1);

        Assert.Contains("[log] DEATH CAN WAIT : DEATH_CAN_WAIT prevented 2 of a 2 damage hit at 1 HP, discarding AGONY, AGONY\n"
            + "[log] COMBAT LOGIC : player takes 0 PHYSICAL damage from CARDS (HP 1 -> 1)", paid);
        Assert.Contains("MIRROR_AFFLICTION: [button]", LastScreen(paid));
        Assert.DoesNotContain("DEATH CAN WAIT", shortfall);
        Assert.Contains("[log] COMBAT LOGIC : player takes 2 PHYSICAL damage from CARDS (HP 1 -> 0)\n[log] COMBAT LOGIC : player defeated", shortfall);
    }

    [Fact]
    public void ATargetTagKeepsOneAgonyPerCreatureAndADungeonTagMovesTheMirrorToTheNewCreature()
    {
        // Two Agony on one goblin leave a single Agony 3 bubble; Mirror Affliction on it answers
        // the goblin's hit back of 1 (22 -> 21) with 1 BUFF damage to the goblin. The second
        // Mirror, on the side goblin, takes the first one's place, leaving the first goblin with
        // only Agony.
        string output = Play("WITCH", "AGONY AGONY MIRROR_AFFLICTION MIRROR_AFFLICTION SHADOW_BOLT", Lair + "drag AGONY EncounterGoblin\nwait 1\n"
            + "drag AGONY EncounterGoblin\nwait 1\ndrag MIRROR_AFFLICTION EncounterGoblin\nwait 1\nshow\n" + Retreat + SideLair
            + "drag MIRROR_AFFLICTION Tile_1_0/Lair/Spawner/EncounterGoblin\nwait 1\nshow\n");

        Assert.Contains("[log] COMBAT LOGIC : player takes 1 PHYSICAL damage from COMBAT (HP 22 -> 21)\n"
            + "[log] COMBAT : Goblin takes 1 PHYSICAL damage from BUFF (HP 6 -> 5)", output);
        Assert.Contains("EncounterGoblin: [button]\nBubble1: Agony 3\nBubble2: Mirror 3\nDebug1", output);
        Assert.Contains("[log] GAME MANAGER : Turn 2 starts\n[log] COMBAT : Goblin takes 1 SOUL damage from BUFF (HP 5 -> 4)\n[log] Buff Message: -1\n"
            + "[log] DUNGEON BOARD", output);
        // The second Mirror finds the first through their shared unique tag.
        Assert.Contains("[log] BuffGlobalManager : Unique buff with same tag found", output);
        Assert.Contains("EncounterGoblin: [button]\nBubble1: Agony 2\nTile_1_0/Lair/Spawner/EncounterGoblin: [button]\n"
            + "Tile_1_0/Lair/Spawner/EncounterGoblin/BuffBubbles/Bubble1: Mirror 3", LastScreen(output));
    }

    [Fact]
    public void ADiscountLowersOnlyCardsOfItsTagStacksAndEndsWithTheEngagement()
    {
        // Two Endless Whacks stack the Combo discount: the second costs 0 and the log reports 2
        // less. Only Combo cards drop to 0; Thorn Lash and Nature Shield stay at 1, and after the
        // retreat Staff Combo is back to 1.
        string output = Play("DRUID", "ENDLESS_WHACKS ENDLESS_WHACKS STAFF_COMBO THORN_LASH NATURE_SHIELD", Lair + "click Engage\n"
            + "drag ENDLESS_WHACKS EncounterGoblin\nwait 1\nshow\ndrag ENDLESS_WHACKS EncounterGoblin\nwait 1\n" + Retreat + "show\n");

        string one = After(output, "ENDLESS_WHACKS played for 1");
        Assert.Equal("0", CardLine(one, "ENDLESS_WHACKS", "Cost"));
        Assert.Equal("0", CardLine(one, "STAFF_COMBO", "Cost"));
        Assert.Equal("1", CardLine(one, "THORN_LASH", "Cost"));
        Assert.Equal("1", CardLine(one, "NATURE_SHIELD", "Cost"));
        Assert.Contains("[log] COMBAT : COMBO cards cost 2 less this engagement\n[log] COMBAT : ENDLESS_WHACKS played for 0", output);
        Assert.Equal("1", CardLine(LastScreen(output), "STAFF_COMBO", "Cost"));
    }

    /// <summary>Met again by a click in the card turn, the goblin is frightened: the card turn goes on (a Shadow Bolt
    /// follows) and each hit back is 1 weaker with Fear's second level.</summary>
    [Theory]
    [InlineData("", "FEAR", "Goblin hits back for 1\n[log] COMBAT LOGIC : player takes 1 PHYSICAL damage from COMBAT (HP 24 -> 23)", "HP: HP 22/24")]
    [InlineData("{\"Key\":\"FEAR\",\"Value\":2}", "\"FEAR (level 2)\"", "Goblin hits back for 0\n[log] COMBAT : Goblin takes 3", "HP: HP 24/24")]
    public void FearLetsTheCreatureByInTheCardTurnAndItsSecondLevelWeakensTheHitsBack(string levels, string card, string hitBack, string hp)
    {
        // The goblin is met again by a click after retreating, so the card turn goes on after
        // Fear. At level 1 each hit back is 1 (24 -> 23, then 22 after the bolt's hit back); at
        // level 2, whose card is dragged by its quoted name, each is 0 and HP stays 24.
        string output = Play("WITCH", "FEAR SHADOW_BOLT AGONY LIFE_DRAIN BLOOD_PACT", SideLair + Retreat + "click EncounterGoblin\nwait 1\n"
            + $"drag {card} EncounterGoblin\nwait 1\ndrag SHADOW_BOLT EncounterGoblin\nwait 1\nshow\n", levels: levels);

        string fear = After(output, "Registering Buff_fear");
        Assert.Contains("[log] GAME EVENT MANAGER : Spawned Game Event 'GameEvent_BuffDuration'\n[log] COMBAT : FEAR played for 1\n[log] COMBAT : "
            + hitBack, fear);
        Assert.Contains("[log] COMBAT : SHADOW_BOLT played for 2", fear);
        // No phase change is logged after Fear, so the fight does not block the exploration again.
        Assert.DoesNotContain("GAME CONTEXT", fear);
        Assert.Contains(hp, LastScreen(output));
    }

    /// <summary>Two Entangles on the goblin let it by together; once both have run out it blocks its passage again, so no
    /// tile goes behind it.</summary>
    [Fact]
    public void ACreatureBlocksItsPassageAgainWhenTheLastOfTwoEntanglesRunsOut()
    {
        // Both Entangles go on the side goblin, then two Meditations skip turns up to turn 4, by
        // which both have run out; the Crossing tile at (0,0) must then be refused.
        string output = Play("DRUID", "ENTANGLE ENTANGLE MEDITATION MEDITATION MEDITATION", SideLair + Retreat + "click EncounterGoblin\nwait 1\n"
            + "drag ENTANGLE EncounterGoblin\nwait 1\ndrag ENTANGLE EncounterGoblin\nwait 1\ndrag MEDITATION Run\nwait 2\ndrag MEDITATION Run\nwait 2\n"
            + "drag TileCard_Crossing Cell_0_0\nwait 2\n");

        // The refusal must be the first thing logged once turn 4 starts.
        Assert.Contains("[log] GAME MANAGER : Turn 4 starts\n[log] CARD PLAY : TileCard_Crossing cannot be placed at (0,0,N)", output);
    }
}
