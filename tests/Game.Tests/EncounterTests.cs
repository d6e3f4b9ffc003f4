/*
 * Plays scripted runs in the Catacombs and checks what the game player records: log lines, audio
 * cues and the screen dumps written by each show command. Run starts the adventurer with a seed
 * that fixes the dealt hand. Witch first edits the witch's deck on the hub, then enters with seed
 * 43. Scripts drag tile cards onto Cell_x_y, rotate them, drag cards onto tiles and creatures,
 * click, wait and show. Assertions slice the single output string at markers such as "Turn 3
 * starts" with After, Between and Count, so they depend on the order in which the game writes
 * those markers.
 */
using Xunit;
using static Game.Tests.GamePlayer;

namespace Game.Tests;

/// <summary>Encounters and dungeon spells on the board (fountains, sprouts, traps, spells) and their rules: recharge turns, sprout stage
/// and wither timing, the 3x3 block, trap liveness. The Catacombs deal the whole dungeon deck, three cards at a time; the
/// seed fixes the deal (first hand per seed: 3 Spring/Summon Door/Shrine, 7 Touchy Cactus/Trap in a Bottle/Halls,
/// 9 Lightning/Lair/Halls, 15 Corridor/Halls/Gate, 33 Spring/Halls/Corner, 51 Meddling Tangle/Halls/Gate,
/// 55 Spring/Wall Hammer/Halls, 57 Touchy Cactus/Corner/Spring, 69 Halls/Treasury/Summon Door, 92 Wayfarer's
/// Berry/Halls/Gate, 273 Halls/Trap in a Bottle/Halls).</summary>
public class EncounterTests
{
    /// <summary>A new guild's adventurer starts a run in the Catacombs with the seed, then the commands run.</summary>
    private static string Run(int seed, string commands) => NewRun("catacombs", seed, commands);

    /// <summary>A test-mode guild's witch (deck: 2 Shadow Bolt, Agony, Soul Tap; her Fears and Life Drains taken out)
    /// starts a run in the Catacombs with seed 43 (Lair, Hex, Spring), then the commands run.</summary>
    private static string Witch(string commands) =>
        NewGuild(NewDataDir(), "testmode", "wait 0.5\nclick Heroes\nwait 1\nclick Hero_WITCH\nclick DeckTab\nwait 1\nrclick Slot_FEAR/Hit\n"
            + "rclick Slot_FEAR/Hit\nrclick Slot_LIFE_DRAIN/Hit\nrclick Slot_LIFE_DRAIN/Hit\nclick Card_AGONY/Hit\nclick Card_SOUL_TAP/Hit\nclick Back\nwait 1\n"
            + "click Dungeons\nwait 1\nclick Dungeon_catacombs\nwait 1\n" + commands, "--seed", "43");

    /// <summary>
    /// Takes what After returns for from and cuts it at the first to inside it, e.g. one turn
    /// between "Turn 2 starts" and "Turn 3 starts". When to is absent, IndexOf gives -1 and
    /// Substring throws ArgumentOutOfRangeException, so the test fails instead of comparing against
    /// a wrong slice.
    /// </summary>
    private static string Between(string output, string from, string to)
    {
        string after = After(output, from);
        return after.Substring(0, after.IndexOf(to));
    }

    /// <summary>Halls turned west at (2,1): its west room is reached (gold), its east room (a spike trap) is not.</summary>
    private const string HallsWest = "hover TileCard_Halls\nkey rotate\nkey rotate\nkey rotate\ndrag TileCard_Halls Cell_2_1\nwait 1\n";

    /// <summary>The Lair at (2,1): its goblin (6 HP) blocks the way.</summary>
    private const string Lair = "drag TileCard_Lair Cell_2_1\nwait 1\n";

    /// <summary>
    /// Seed 33 deals Spring, Halls and Corner. Halls opens (2,1) and the Spring, turned once, goes
    /// to (1,1). The fountain is clicked, hovered, then clicked again while it recharges. The
    /// Corner at (1,0) gives a later dump in which the recharge has dropped from 3 to 2.
    /// </summary>
    [Fact]
    public void FountainHealsWithItsNumberThenShowsItsRechargeInItsTooltipAndIgnoresClicksWhileRecharging()
    {
        string output = Run(33, "drag TileCard_Halls Cell_2_1\nwait 1\nhover TileCard_Spring\nkey rotate\ndrag TileCard_Spring Cell_1_1\nwait 1\n"
            + "click EncounterFountainOfLife\nwait 1\nhover EncounterFountainOfLife\nshow\nwait 1\nshow\nleave EncounterFountainOfLife\n"
            + "click EncounterFountainOfLife\nwait 1\ndrag TileCard_Corner Cell_1_0\nwait 1\nshow\n");

        // The 2 damage taken first leaves the player at 28 of 30, so the heal is measurable. The
        // log shows 2 restored, up to the 30 maximum, although the tooltip names 3.
        Assert.Contains("[log] COMBAT LOGIC : player takes 2 PHYSICAL damage from CARDS (HP 30 -> 28)", output);
        Assert.Contains("[log] GAME EVENT MANAGER : Spawned Game Event 'GameEvent_Fountain'\n"
            + "[log] HealingLogic : Healed Player for 2 HP (from 28 to 30)\n[log] DAMAGE NUMBER : +2 HP", output);
        // The second click came while recharging, so exactly one heal may be logged.
        Assert.Equal(1, Count(output, "HealingLogic : Healed"));
        // Everything from the first heal on, so the recharge and HP checks read the state after
        // the fountain was used.
        string used = After(output, "HealingLogic");
        Assert.Contains("EncounterFountainOfLife: [button]\nRecharge: 3\n", used);
        Assert.Contains("TooltipText: Fountain of Life\nHeals. Recharges after use.\nHeals 3 HP.\nRecharging: ready in 3 turns.\n", used);
        // Only one of the three show dumps carries a tooltip, and Count pins that to exactly one.
        Assert.Equal(1, Count(output, "TooltipText:"));
        Assert.Contains("HP: HP 30/30", used);
        // At the next turn start the counter reads 2, one less per turn, from the 3 that matched
        // "ready in 3 turns".
        Assert.Contains("EncounterFountainOfLife: [button]\nRecharge: 2\n", After(used, "Turn 4 starts"));
    }

    /// <summary>
    /// Seed 3 deals Spring, Summon Door and Shrine. MINOR_HEALING spends one AP, and the fountain's
    /// +1 brings AP back to 3/3. The fountain is clicked twice in the same turn. Springs placed at
    /// (1,1) and (3,1) carry the run into later turns, and in the last turn MINOR_HEALING and the
    /// fountain are used once more.
    /// </summary>
    [Fact]
    public void SpiritFountainRechargesForItsRoundsThenGivesActionPointsAgain()
    {
        string output = Run(3, "drag TileCard_Shrine Cell_2_1\nwait 1\ndrag MINOR_HEALING Player\n"
            + "click EncounterFountainOfSpirit\nwait 1\nclick EncounterFountainOfSpirit\nwait 1\nshow\n"
            + "hover TileCard_Spring\nkey rotate\ndrag TileCard_Spring Cell_1_1\nwait 1\nshow\n"
            + "hover TileCard_Spring\nkey rotate\ndrag TileCard_Spring Cell_3_1\nwait 1\nshow\n"
            + "drag MINOR_HEALING Player\nclick EncounterFountainOfSpirit\nwait 1\nshow\n");

        string turn2 = After(output, "Turn 2 starts");
        // Between limits the count to turn 2, so the second click in that turn must give no AP.
        Assert.Equal(1, Count(Between(output, "Turn 2 starts", "Turn 3 starts"), "DAMAGE NUMBER : +1 AP"));
        Assert.Contains("EncounterFountainOfSpirit: [button]\nRecharge: 2\n", turn2);
        Assert.Contains("AP: AP 3/3", turn2);
        // The counter drops by one per turn start: 2 in turn 2, 1 in turn 3.
        Assert.Contains("EncounterFountainOfSpirit: [button]\nRecharge: 1\n", After(turn2, "Turn 3 starts"));
        string turn4 = After(output, "Turn 4 starts");
        // In turn 4 no Recharge line follows the Spirit fountain's button; the next entry is the
        // Life fountain, so the Spirit fountain is ready again.
        Assert.Contains("EncounterFountainOfSpirit: [button]\nEncounterFountainOfLife: [button]\n", turn4);
        // Only the text after the second MINOR_HEALING, so the +1 AP and the fresh recharge of 2
        // belong to the second use.
        string again = After(turn4, "MINOR_HEALING played");
        Assert.Contains("DAMAGE NUMBER : +1 AP", again);
        Assert.Contains("EncounterFountainOfSpirit: [button]\nRecharge: 2\n", again);
        Assert.Contains("AP: AP 3/3", again);
    }

    /// <summary>
    /// Seed 57 deals Touchy Cactus, Corner and Spring. The cactus card dropped on the Spring at
    /// (2,1) starts a plant interaction that shows a ghost on each free sprout spot, and clicking
    /// the selector plants it. The Corner, Crossing and Gate placements then carry the run through
    /// turns 3 to 5.
    /// </summary>
    [Fact]
    public void SproutCardShowsFreeSpotsAndItsSproutGrowsActsEachRoundThenWithersAtItsLastStage()
    {
        string output = Run(57, "drag TileCard_Spring Cell_2_1\nwait 1\ndrag TOUCHY_CACTUS Tile_2_1\nshow\n"
            + "click Spring/SproutSpot/Selector\nwait 1\nshow\ndrag TileCard_Corner Cell_1_0\nwait 1\nshow\n"
            + "drag TileCard_Crossing Cell_2_2\nwait 1\ndrag TileCard_Gate Cell_2_3\nwait 1\nshow\n");

        string picking = After(output, "DungeonTileInteractionPlantSprout started on Tile_2_1, click a target or cancel");
        Assert.Contains("Selector: [button]\nLabel: GhostSproutTouchyCactus\n", picking);
        string planted = After(picking, "DungeonTileInteractionPlantSprout done on Selector");
        Assert.Contains("EncounterSproutTouchyCactus: [button]\nGrowth: Stage 0/3\n", planted);
        // Between the planting and turn 3 the card is no longer in the hand dump.
        Assert.DoesNotContain("TOUCHY_CACTUS: [button]", Between(planted, "Growth", "Turn 3 starts"));
        // Growth happens at each turn start: stage 1 in turn 3, stage 2 in turn 4. At 3/3 in turn
        // 5 the sprout is spent instead of acting.
        Assert.Contains("Turn 3 starts\n[log] SPROUT : EncounterSproutTouchyCactus acts at stage 1/3", planted);
        Assert.Contains("Growth: Stage 1/3\nValue: 1\n", After(planted, "Turn 3 starts"));
        Assert.Contains("Turn 4 starts\n[log] SPROUT : EncounterSproutTouchyCactus acts at stage 2/3", planted);
        Assert.Contains("Turn 5 starts\n[log] SPROUT : EncounterSproutTouchyCactus spent at stage 3/3", planted);
        // Once spent, the spot shows Growth: Spent right after the Spring's fountain entry.
        Assert.Contains("EncounterFountainOfLife: [button]\nGrowth: Spent\n", After(planted, "Turn 5 starts"));
        // Two acts in all, at stages 1 and 2; the last stage only withers.
        Assert.Equal(2, Count(output, "acts at stage"));
    }

    /// <summary>
    /// Seed 92 deals Wayfarer's Berry, Halls and Gate. With HallsWest the west room is explored and
    /// the east one is not. The berry is planted on the east spot, the Gate turned three times at
    /// (1,0) passes a turn, and the Crossing at (3,1) explores the east room.
    /// </summary>
    [Fact]
    public void HarvestSproutGrowsOnlyOnUnexploredSpotsAndHealsForItsStageWhenItsRoomIsExplored()
    {
        string output = Run(92, HallsWest + "drag WAYFARERS_BERRY Tile_2_1\nshow\nclick East/SproutSpot/Selector\nwait 1\n"
            + "hover TileCard_Gate\nkey rotate\nkey rotate\nkey rotate\ndrag TileCard_Gate Cell_1_0\nwait 1\nshow\n"
            + "drag TileCard_Crossing Cell_3_1\nwait 1\nshow\n");

        string picking = After(output, "DungeonTileInteractionPlantSprout started");
        // The spot in the explored room is offered but marked blocked; the one in the unexplored
        // east room is a live target.
        Assert.Contains("Label: GhostSproutWayfarersBerry (blocked)\n", picking);
        Assert.Contains("East/SproutSpot/Selector: [button]\nEast/SproutSpot/Selector/Label: GhostSproutWayfarersBerry\n", picking);
        Assert.Contains("EncounterSproutWayfarersBerry: [button]\nGrowth: Stage 1/3\nValue: 1\n", After(output, "Turn 3 starts"));
        // Exploring the berry's room fires a Harvest event that heals by the stage value: at stage
        // 1 it heals 1, from 28 to 29.
        Assert.Contains("[log] GAME EVENT MANAGER : Spawned Game Event 'GameEvent_Harvest'\n"
            + "[log] HealingLogic : Healed Player for 1 HP (from 28 to 29)", output);
        Assert.Contains("[log] SPROUT : EncounterSproutWayfarersBerry spent at stage 1/3", output);
        Assert.Contains("Growth: Spent\n", After(output, "Turn 4 starts"));
        // Nothing in this run logs an act: the berry only grows and is spent when harvested.
        Assert.DoesNotContain("acts at stage", output);
    }

    /// <summary>
    /// Seed 55 deals Spring, Wall Hammer and Halls. The hammer is dragged onto (2,1) and cancelled,
    /// then dragged again and aimed at the west internal wall model.
    /// </summary>
    [Fact]
    public void DungeonSpellCardsStartTheirInteractionOnATileCompleteOnATargetAndCancelBackToTheHand()
    {
        string hammer = Run(55, HallsWest + "drag WALL_HAMMER Tile_2_1\nkey cancel\nshow\n"
            + "drag WALL_HAMMER Tile_2_1\nclick Tile_2_1/West/Render/InternalWall/Model1\nwait 1\nshow\n");
        Assert.Contains("DungeonTileInteractionWallHammer started on Tile_2_1, click a target or cancel", hammer);
        // The slice ends at the second "started", so it shows the state between the cancel and the
        // second try: AP still 3/3 and the card back in the hand.
        string cancelled = Between(hammer, "DungeonTileInteractionWallHammer cancelled, WALL_HAMMER goes back to the hand", "started");
        Assert.Contains("AP: AP 3/3", cancelled);
        Assert.Contains("WALL_HAMMER: [button]", cancelled);
        string done = After(hammer, "DungeonTileInteractionWallHammer done on InternalWall");
        // Breaking the wall springs a trap for 2 damage. The spell costs 1 AP and leaves the hand,
        // and no turn start follows it.
        Assert.Contains("Spawned Game Event 'GameEvent_TrapSprung'\n[log] COMBAT LOGIC : player takes 2 PHYSICAL damage", done);
        Assert.Contains("AP: AP 2/3", done);
        Assert.DoesNotContain("WALL_HAMMER: [button]", done);
        Assert.DoesNotContain("Turn 3 starts", done);

        // Seed 69 deals Halls, Treasury and Summon Door. The Halls turned once leaves openings on
        // (2,1) that the door spell lists as targets.
        string door = Run(69, "hover TileCard_Halls\nkey rotate\ndrag TileCard_Halls Cell_2_1\nwait 1\n"
            + "drag SUMMON_DOOR Tile_2_1\nshow\nclick West/Render/OpeningO1\nwait 1\nshow\n");
        Assert.Contains("OpeningO1: [button]\nOpeningS2: [button]", After(door, "DungeonTileInteractionSummonDoor started on Tile_2_1"));
        string summoned = After(door, "DungeonTileInteractionSummonDoor done on OpeningO1");
        // The chosen opening becomes a one-tile door encounter and stops being offered.
        Assert.Contains("EncounterDoorOneTile: [button]", summoned);
        Assert.DoesNotContain("SUMMON_DOOR: [button]", summoned);
        Assert.DoesNotContain("OpeningO1: [button]", summoned);

        // Seed 9 deals Lightning, Lair and Halls. After Retreat, the Lightning card is dropped on
        // the Lair tile itself with no target click, and it hits every encounter there: one
        // goblin, 6 -> 3.
        string lightning = Run(9, Lair + "click Retreat\nwait 1\ndrag LIGHTNING Tile_2_1\nwait 1\nshow\n");
        Assert.Contains("DungeonSpellDamage.Cast: Inflicting 3 LIGHTNING damage to all encounters on tile (2,1,N) Count: 1\n"
            + "[log] COMBAT : Goblin takes 3 LIGHTNING damage from CARDS (HP 6 -> 3)", lightning);
        Assert.DoesNotContain("LIGHTNING: [button]", After(lightning, "DungeonSpellDamage.Cast"));
    }

    /// <summary>
    /// Seed 15 deals Corridor, Halls and Gate. The first show comes straight after the door click
    /// with no wait, so it catches the door event while it still plays, and the exit door clicked
    /// then must be refused. The later Halls at (2,2) springs a trap, which is dumped once at once
    /// and once after two seconds.
    /// </summary>
    [Fact]
    public void DoorTrapAndDeathPlayTheirEventsOverFramesAndClicksWaitForTheInhibitingOnes()
    {
        string output = Run(15, "drag TileCard_Corridor Cell_2_1\nwait 1\nhover TileCard_Gate\nkey rotate\nkey rotate\nkey rotate\n"
            + "drag TileCard_Gate Cell_1_0\nwait 1\nclick EncounterDoorOneTile\nshow\nclick EncounterExitDoor\nwait 2\nshow\n"
            + "drag TileCard_Halls Cell_2_2\nshow\nwait 2\nshow\n");

        string opening = After(output, "Spawned Game Event 'GameEvent_OpenDoor'\n[audio] 'door_open'");
        // Debug1 counts running game events: 1 while the door opens.
        Assert.Contains("EncounterExitDoor: [button]\nDebug1: GameEvents: 1\n", opening);
        // The refusal says interaction is not allowed rather than not reachable, so it comes from
        // the running event.
        Assert.Contains("[log] INTERACTION : EncounterExitDoor ignores the click, interaction is not allowed", opening);
        Assert.DoesNotContain("EncounterExitDoor is not reachable", opening);
        // After wait 2 the event has finished and the count is back to 0.
        Assert.Contains("Debug1: GameEvents: 0\n", After(opening, "ignores the click"));
        Assert.DoesNotContain("EncounterDoorOneTile", opening);
        Assert.DoesNotContain("IRON_KEYS", After(opening, "Resources:"));
        string sprung = After(output, "Spawned Game Event 'GameEvent_TrapSprung'");
        Assert.Contains("[audio] 'trap_sprung'", sprung);
        // A sprung trap runs two events at once, and both end within the two-second wait.
        Assert.Contains("Debug1: GameEvents: 2\n", sprung);
        Assert.Contains("Debug1: GameEvents: 0\n", After(sprung, "GameEvents: 2"));

        // The witch's Soul Tap on the 6 HP goblin of the Lair kills it, so the death event can be
        // timed the same way.
        string death = Witch(Lair + "drag SOUL_TAP EncounterGoblin\nshow\nwait 2\nshow\n");
        Assert.Contains("[log] COMBAT : Goblin dies\n[log] GAME EVENT MANAGER : Spawned Game Event 'GameEvent_Death'", death);
        string dying = After(death, "GameEvent_Death");
        Assert.Contains("Debug1: GameEvents: 2\n", dying);
        Assert.Contains("Debug1: GameEvents: 0\n", After(dying, "GameEvents: 2"));
        // Once the death event is spawned, the goblin is gone from later dumps.
        Assert.DoesNotContain("EncounterGoblin", dying);
    }

    /// <summary>
    /// Seed 273 deals Halls, Trap in a Bottle and Halls. The bottle disarms the east spike trap
    /// into a SAGITTA card with 2 charges, and the Lair turned once at (1,0) brings a goblin.
    /// SAGITTA dropped on (2,4) cannot reach that goblin and cancel returns it. Dropped on (2,1),
    /// whose 3x3 block holds (1,0), it can.
    /// </summary>
    [Fact]
    public void SpellsPickTheirCreatureOnTheThreeByThreeBlockAroundTheTile()
    {
        string sagitta = Run(273, HallsWest + "drag MINOR_HEALING Player\ndrag TRAP_IN_A_BOTTLE Tile_2_1\n"
            + "click East/Spawner/EncounterTrapSmallSpikes\nwait 1\nshow\nhover TileCard_Lair\nkey rotate\ndrag TileCard_Lair Cell_1_0\nwait 1\n"
            + "click Retreat\nwait 1\ndrag SAGITTA Tile_2_4\nclick EncounterGoblin\nkey cancel\ndrag SAGITTA Tile_2_1\nclick EncounterGoblin\nwait 1\nshow\n");
        Assert.Contains("DungeonTileInteractionDisarmTrapToTarot : trap 'EncounterTrapSmallSpikes' disarmed, 2 charge(s) to SAGITTA: Created", sagitta);
        Assert.Contains("SAGITTA: [button]\nTarot: [image tarot]\n", sagitta);
        Assert.Contains("deal 2 ranged damage, 1 per charge.\nCharges: 2/3\n", sagitta);
        Assert.Contains("DungeonTileInteractionDamagePerCharge started on Tile_2_4, click a target or cancel\n"
            + "[log] DUNGEON TILE INTERACTION MANAGER : EncounterGoblin is not a target of DungeonTileInteractionDamagePerCharge\n"
            + "[log] DUNGEON TILE INTERACTION MANAGER : DungeonTileInteractionDamagePerCharge cancelled, SAGITTA goes back to the hand", sagitta);
        // Damage is charges times 1: 2 x 1 = 2, goblin 6 -> 4, and only once.
        Assert.Contains("DungeonTileInteractionDamagePerCharge : 2 charge(s) x 1 = 2 damage to EncounterGoblin\n"
            + "[log] COMBAT : Goblin takes 2 RANGED damage from CARDS (HP 6 -> 4)", sagitta);
        Assert.DoesNotContain("SAGITTA: [button]", After(sagitta, "2 damage to EncounterGoblin"));
        Assert.Equal(1, Count(sagitta, "takes 2 RANGED damage"));

        // The witch's Lair is at (2,1). Agony goes first, then HEX is dropped on (2,4), three rows
        // off, and on (2,0), next to the Lair.
        string hex = Witch(Lair + "drag AGONY EncounterGoblin\nwait 1\nclick Retreat\nwait 1\n"
            + "drag HEX Tile_2_4\ndrag HEX Tile_2_0\nclick EncounterGoblin\nwait 1\nshow\n");
        // Unlike SAGITTA, which starts on a far tile and only refuses the creature, HEX is refused
        // on the tile itself.
        Assert.Contains("[log] CARD PLAY : HEX cannot be cast on Tile_2_4", hex);
        Assert.Contains("DungeonTileInteractionApplyBuff started on Tile_2_0", hex);
        Assert.Contains("DungeonTileInteractionApplyBuff done on EncounterGoblin", hex);
        // The goblin then carries both effects, each in its own bubble.
        Assert.Contains("EncounterGoblin: [button]\nBubble1: Agony 2\nBubble2: Hex 3\n", hex);
    }

    /// <summary>
    /// Seed 51 deals Meddling Tangle, Halls and Gate. The tangle jams the east spike trap before
    /// the Gate turned once at (3,1) explores its room.
    /// </summary>
    [Fact]
    public void OnlyALiveTrapIsJammedOrDisarmedAndAJammedOneStaysQuietWhenItsRoomIsExplored()
    {
        string jammed = Run(51, HallsWest + "drag MEDDLING_TANGLE Tile_2_1\nclick East/Spawner/EncounterTrapSmallSpikes\nwait 1\nshow\n"
            + "hover TileCard_Gate\nkey rotate\ndrag TileCard_Gate Cell_3_1\nwait 1\nshow\n");
        Assert.Contains("DungeonTileInteractionJamTrap done on EncounterTrapSmallSpikes", jammed);
        Assert.Contains("EncounterTrapSmallSpikes: [button]\nBubble1: Jammed 3\n", jammed);
        // From the Gate placement on, two rooms count as explored.
        string explored = After(jammed, "Tile_Gate placed at (3,1,E)");
        Assert.Contains("[log] DUNGEON BOARD : exploration ended, 2 room(s) explored", explored);
        // The whole run must hold no sprung trap and no physical damage, so the jammed trap stayed
        // quiet in its explored room.
        Assert.DoesNotContain("TrapSprung", jammed);
        Assert.DoesNotContain("PHYSICAL damage", jammed);
        // The jam counts down by one per turn, from 3 to 2 at turn 3.
        Assert.Contains("EncounterTrapSmallSpikes: [button]\nBubble1: Jammed 2\n", After(explored, "Turn 3 starts"));
        Assert.Contains("HP: HP 30/30", After(explored, "Turn 3 starts"));

        // Seed 7 deals Touchy Cactus, Trap in a Bottle and Halls. The unrotated Halls at (2,1)
        // springs its trap on placement, so the bottle then finds no live trap.
        string sprung = Run(7, "drag TileCard_Halls Cell_2_1\nwait 1\ndrag TRAP_IN_A_BOTTLE Tile_2_1\nwait 1\nshow\n");
        Assert.Contains("Spawned Game Event 'GameEvent_TrapSprung'", sprung);
        // The card is refused before any interaction starts and goes back to the hand.
        Assert.Contains("[log] CARD PLAY : TRAP_IN_A_BOTTLE cannot be cast on Tile_2_1\n[log] CARD PLAY : TRAP_IN_A_BOTTLE goes back to the hand", sprung);
        Assert.DoesNotContain("started on Tile_2_1", sprung);
        Assert.Contains("TRAP_IN_A_BOTTLE: [button]", After(sprung, "goes back to the hand"));
    }
}
