using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.GamePlayer;

namespace Game.Tests;

/// <summary>The dungeon run (start, tile placement, exploration, hand, decks, leaving) and the rules under it: placement, rotation, reachability, decks, hand,
/// spawn ledger. The Crypt deals one each of Corridor, Spring, Crossing, Corner, Gate, Halls, Summon Door and Trap in a
/// Bottle; with --seed 1 the first dungeon hand is Halls, Summon Door, Trap in a Bottle.</summary>
public class RunTests
{
    private const string Crypt = "click Dungeons\nwait 1\nclick Dungeon_crypt\nwait 1\n";

    private static string Run(int seed, string commands, string data = null) => NewRun("crypt", seed, commands, data);

    /// <summary>Continues the campaign and resumes its saved Crypt run, then the commands run.</summary>
    private static string Resume(string data, string commands) => Play(data, "click Continue\nwait 1\n" + Crypt + commands);

    /// <summary>Edits the saved Crypt run (regular expression, replacement).</summary>
    private static void EditSnapshot(string data, params (string From, string To)[] edits) =>
        Edit(Snapshot(data, "crypt"), json => edits.Aggregate(json, (text, edit) =>
        {
            Assert.Matches(edit.From, text);
            return Regex.Replace(text, edit.From, edit.To);
        }));

    private const string HallsTurnedEast = "hover TileCard_Halls\nkey rotate\ndrag TileCard_Halls Cell_2_1\nwait 1\n";
    private const string HallsTurnedWest = "hover TileCard_Halls\nkey rotate\nkey rotate\nkey rotate\ndrag TileCard_Halls Cell_2_1\nwait 1\n";
    private const string SaveRun = "click Menu\nclick Save\nwait 1\n";

    [Fact]
    public void DungeonsPageShowsEachDungeonWithItsTierAndTheMalusOnlyBelowTheGuildLevel()
    {
        string fresh = NewGuild(NewDataDir(), "Testers", "click Dungeons\nwait 1\nshow\n");
        Assert.Contains("Dungeon_crypt: The Crypt [button]\nDescription: One floor of dark halls. Find the exit.", fresh);
        Assert.Contains("TierLabel: Tier\nTierValue: I\nDungeon_tower: The Sunken Tower [button]", fresh);
        Assert.Contains("Floors: Floors\nDungeon_tower/Tier/TierLabel: Tier\nDungeon_tower/Tier/TierValue: II\nDungeon_abyss:", fresh);
        Assert.Contains("Deep: Endless depth\nDungeon_abyss/Tier/TierLabel: Tier\nDungeon_abyss/Tier/TierValue: III", fresh);
        Assert.DoesNotContain("Malus:", fresh);
        Assert.DoesNotContain("SavedRun:", fresh);

        string veteran = Saved(NewDataDir(), "\"GuildLevel\":3", "click Dungeons\nwait 1\nshow\n");
        Assert.Contains("TierValue: I\nMalus: Your guild is 2 level(s) above this tier: 50% of the run experience reaches it.", veteran);
        Assert.Contains("Dungeon_tower/Malus: Your guild is 1 level(s) above this tier: 75% of the run experience reaches it.", veteran);
        Assert.DoesNotContain("Dungeon_abyss/Malus", veteran);
    }

    [Fact]
    public void ClickingADungeonBuildsTheBoardDealsBothHandsAndStartsTurnOne()
    {
        string output = Run(1, "show\n");

        Assert.Contains("[log] GAME MANAGER : New run in crypt", output);
        Assert.Contains("[log] DUNGEON BOARD : Tile_Start placed at (2,0,N)", output);
        Assert.Contains("[log] PLAYER DECK MANAGER : Initializing deck with card set source RunDeck", output);
        Assert.Contains("[log] GAME MANAGER : Turn 1 starts", output);
        string screen = After(output, "Turn 1 starts");
        Assert.Contains("Cell_2_1: [button]", screen);
        Assert.Contains("HP: HP 30/30\nAP: AP 3/3\nResources: -", screen);
        Assert.Contains("STAFF_SWIPE: [button]\nAPCost: [image ap]\nName: Staff Swipe\nCost: 1", screen);
        Assert.Contains("MINOR_HEALING/Name: Minor Healing\nMINOR_HEALING/Cost: 1", screen);
        Assert.Contains("MINOR_HEALING_POTION/Name: Minor Healing Potion", screen);
        Assert.Contains("TileCard_Halls: [button]", screen);
        Assert.Contains("SUMMON_DOOR/Name: Summon Door\nSUMMON_DOOR/Cost: 1", screen);
        Assert.Contains("TRAP_IN_A_BOTTLE: [button]", screen);
        Assert.Contains("DepthValue: 0", screen);
        Assert.DoesNotContain("Dungeon_crypt:", screen);
    }

    [Fact]
    public void ADungeonHandWithoutATileCardIsDealtOneSoThatTheTurnCanEnd()
    {
        // Seed 20: the Catacombs' first three dungeon cards are Summon Door, Lightning and Touchy Cactus.
        string output = NewRun("catacombs", 20, "drag TileCard_Halls Cell_2_1\nwait 1\n");

        Assert.Contains("[log] GAME MANAGER : Turn 2 starts", output);
    }

    [Fact]
    public void ATileCardIsDraggedOntoTheBoardTurnedByKeyAndARefusedDropKeepsIt()
    {
        string output = Run(1, "drag TileCard_Halls Cell_1_4\nshow\n" + HallsTurnedEast + "show\n");

        Assert.Contains("[log] CARD PLAY : TileCard_Halls cannot be placed at (1,4,N)\n[log] CARD PLAY : TileCard_Halls goes back to the hand", output);
        string refused = After(output, "goes back to the hand");
        Assert.Contains("TileCard_Halls: [button]", refused.Substring(0, refused.IndexOf("Menu:")));
        Assert.Contains("[log] DUNGEON BOARD : Tile_Halls turned to E\n[audio] 'tile_rotate'", output);
        Assert.Contains("[log] DUNGEON BOARD : Tile_Halls placed at (2,1,E)", output);
        Assert.Contains("[audio] 'tile_placed'", output);
        string placed = After(output, "placed at (2,1,E)");
        Assert.Contains("TileCard_Corner: [button]", placed);
        Assert.DoesNotContain("TileCard_Halls", placed);
    }

    [Fact]
    public void PlacingATileExploresItsRoomsPicksUpHurtsAndDoorsAskForTheirKey()
    {
        // Seed 13 deals Gate, Corridor, Spring: the gate's door (north) needs the corridor's iron key.
        string output = Run(13, "drag TileCard_Gate Cell_2_1\nwait 1\nshow\nclick EncounterDoorOneTile\nwait 1\n"
            + "drag TileCard_Spring Cell_2_2\nhover TileCard_Corridor\nkey rotate\ndrag TileCard_Corridor Cell_3_0\nwait 1\nshow\n"
            + "click EncounterDoorOneTile\nwait 2\nshow\ndrag TileCard_Spring Cell_2_2\nwait 1\n");

        Assert.Contains("[log] PLAYER : Picked 5 ITEM_GOLD_COIN\n[log] DUNGEON BOARD : exploration ended, 1 room(s) explored", output);
        Assert.Contains("[log] GAME MANAGER : Turn 2 starts", output);
        Assert.Contains("[log] DAMAGE NUMBER : You need 1 iron keys to open this door.\n[log] TRIGGER REQUIREMENT : Unable to trigger "
            + "encounter. Missing required resource : IRON_KEYS x1", output);
        Assert.Contains("[log] CARD PLAY : TileCard_Spring cannot be placed at (2,2,N)", output);
        Assert.Contains("[log] PLAYER : Picked 1 IRON_KEYS", output);
        Assert.Contains("Resources: IRON_KEYS 1", output);
        string opened = After(output, "Resources: IRON_KEYS 1");
        Assert.Contains("[log] GAME EVENT MANAGER : Spawned Game Event 'GameEvent_OpenDoor'", opened);
        Assert.Contains("Resources: -\n", opened);
        Assert.Contains("[log] DUNGEON BOARD : Tile_Spring placed at (2,2,N)", opened);
        Assert.Contains("[log] GAME MANAGER : Turn 4 starts", opened);

        // Seed 1: the turned Halls explores its east room (a trap); a door summoned in its unexplored west room is out of reach.
        string trap = Run(1, HallsTurnedEast + "show\ndrag SUMMON_DOOR Tile_2_1\nclick West/Render/OpeningO1\nwait 1\n"
            + "click EncounterDoorOneTile\nwait 1\n");
        Assert.Contains("[log] COMBAT LOGIC : player takes 2 PHYSICAL damage from CARDS (HP 30 -> 28)", trap);
        Assert.Contains("HP: HP 28/30", trap);
        Assert.Contains("[log] DAMAGE NUMBER : No room beside this door is reached yet.\n"
            + "[log] ENCOUNTER DOOR : EncounterDoorOneTile refused - no reachable room on either side of it", trap);
    }

    [Fact]
    public void TheNextTurnRefillsActionPointsAndTheHandAndATarotShowsItsCharges()
    {
        string output = Run(1, "drag MINOR_HEALING Player\ndrag MINOR_HEALING Player\nshow\nwait 1\nshow\n" + HallsTurnedWest + "show\n"
            + "drag MINOR_HEALING Player\ndrag TRAP_IN_A_BOTTLE Tile_2_1\nclick East/Spawner/EncounterTrapSmallSpikes\nwait 1\nshow\n");

        // The played card burns away over a moment; dragged again while it burns, it plays no more.
        Assert.Contains("MINOR_HEALING/Name", output.Split("\nHP: ")[1]);
        string[] shows = output.Split("\nHP: ").Skip(2).ToArray();
        Assert.Single(Regex.Matches(output.Split("Turn 2 starts")[0], "COMBAT : MINOR_HEALING played"));
        Assert.Contains("AP: AP 2/3", shows[0]);
        Assert.DoesNotContain("MINOR_HEALING/Name", shows[0]);
        Assert.Contains("[log] PLAYER DECK MANAGER : Hand is full 5/5\n[log] GAME MANAGER : Turn 2 starts", output);
        Assert.Contains("AP: AP 3/3", shows[1]);
        Assert.Contains("MINOR_HEALING/Name: Minor Healing", shows[1]);
        Assert.Contains("[log] PLAYER DECK MANAGER : tarot SAGITTA created in hand with 2 charge(s)", output);
        Assert.Contains("SAGITTA: [button]\nTarot: [image tarot]\nSAGITTA/Name: Sagitta", shows[2]);
        Assert.Contains("Charges: 2/3", shows[2]);
        Assert.Contains("AP: AP 1/3", shows[2]);
    }

    [Fact]
    public void TheCrossingsLootAndBonesRollWithTheDungeonLevel()
    {
        // Seed 14 deals Spring, Crossing, Trap in a Bottle; at level 1 (loot 60%, bones 50%) both rolls fail.
        string level1 = Run(14, "drag TileCard_Crossing Cell_2_1\nwait 1\nshow\n");
        Assert.Contains("[log] DUNGEON BOARD : Tile_Crossing placed at (2,1,N)", level1);
        Assert.DoesNotContain("[log] PLAYER : Picked", level1);
        Assert.DoesNotContain("Decor: bones", level1);

        // The same run saved, put at level 3 (both 100%) and its dealt tiles rolled anew on resume.
        string data = NewDataDir();
        Run(14, SaveRun, data);
        EditSnapshot(data, ("\"DungeonLevel\": 1,", "\"DungeonLevel\": 3,"), ("\"HasTile\": true", "\"HasTile\": false"));
        string level3 = Resume(data, "drag TileCard_Crossing Cell_2_1\nwait 1\nshow\n");
        Assert.Contains("[log] DUNGEON BOARD : Tile_Crossing placed at (2,1,N)", level3);
        Assert.Contains("[log] PLAYER : Picked", level3);
        Assert.Contains("Decor: bones", level3);

        // The tower deals the Crossing too: on its second floor (level 2) the roll shows in play.
        string floor2 = NewRun("tower", 1, "drag TileCard_Corridor Cell_2_1\nwait 1\ndrag TileCard_Crossing Cell_1_0\nwait 1\nshow\n");
        Assert.Contains("Decor: bones", After(floor2, "GAME MANAGER : Floor 2"));
    }

    [Fact]
    public void APlacementNeedsAnOpenSideLinkedToAReachedRoomAndExplorationFollowsTheLinks()
    {
        string output = Run(1, HallsTurnedEast + "drag TileCard_Corner Cell_2_2\ndrag TileCard_Corner Tile_2_0\n"
            + "drag TileCard_Corner Player\ndrag TileCard_Corner Cell_3_0\ndrag TileCard_Corner Cell_1_1\nwait 1\nshow\n");

        Assert.Contains("[log] DUNGEON BOARD : exploration ended, 1 room(s) explored", output);
        // Beside the unexplored west half only; on the start tile; not on the board; its wall against the start's opening.
        Assert.Contains("[log] CARD PLAY : TileCard_Corner cannot be placed at (2,2,N)", output);
        Assert.Contains("[log] CARD PLAY : TileCard_Corner cannot be placed at (2,0,N)", output);
        Assert.Contains("[log] CARD PLAY : TileCard_Corner must be dropped on a board cell, not on Player", output);
        Assert.Contains("[log] CARD PLAY : TileCard_Corner cannot be placed at (3,0,N)", output);
        Assert.Equal(4, Count(output, "TileCard_Corner goes back to the hand"));
        // Linked to the east half, the corner explores itself (a trap) and through it the west half (gold).
        string placed = After(output, "Tile_Corner placed at (1,1,N)");
        Assert.DoesNotContain("Picked", output.Substring(0, output.IndexOf("Tile_Corner placed")));
        Assert.Contains("[log] PLAYER : Picked 5 ITEM_GOLD_COIN\n[log] DUNGEON BOARD : exploration ended, 2 room(s) explored", placed);
        Assert.Contains("HP: HP 26/30", placed);
    }

    [Fact]
    public void RotationTurnsTheTileAQuarterClockwiseAndItsOpenSidesWithIt()
    {
        // Seed 4 deals Corridor first: open north and south, it links to the start's east side only when turned.
        string output = Run(4, "drag TileCard_Corridor Cell_3_0\nhover TileCard_Corridor\nkey rotate\nkey rotate\n"
            + "drag TileCard_Corridor Cell_3_0\nkey rotate\nkey rotate\nkey rotate\ndrag TileCard_Corridor Cell_3_0\nwait 1\n");

        Assert.Contains("[log] CARD PLAY : TileCard_Corridor cannot be placed at (3,0,N)", output);
        Assert.Contains("[log] CARD PLAY : TileCard_Corridor cannot be placed at (3,0,S)", output);
        Assert.Equal(new[] { "E", "S", "W", "N", "E" }, Regex.Matches(output, "Tile_Corridor turned to (.)").Select(m => m.Groups[1].Value));
        Assert.Contains("[log] DUNGEON BOARD : Tile_Corridor placed at (3,0,E)", output);
        Assert.Contains("[log] PLAYER : Picked 1 IRON_KEYS", output);
    }

    [Fact]
    public void TheDeckIsShuffledAndDealtAgainWhenItsPileRunsOut()
    {
        string[] Hand(string output) => Regex.Matches(After(output, "Resources:").Substring(0, After(output, "Resources:").IndexOf("Menu:")),
            @"(STAFF_SWIPE|MINOR_HEALING|MINOR_HEALING_POTION)(#\d)?: \[button\]").Select(m => m.Groups[1].Value).ToArray();

        // Seed 1: five of the six cards in the hand; three played, the next turn draws the last one, then a new loop.
        string output = Run(1, "show\ndrag MINOR_HEALING Player\ndrag MINOR_HEALING_POTION Player\ndrag MINOR_HEALING_POTION Player\n"
            + HallsTurnedEast + "show\n");
        Assert.Equal(new[] { "STAFF_SWIPE", "MINOR_HEALING_POTION", "MINOR_HEALING_POTION", "STAFF_SWIPE", "MINOR_HEALING" }, Hand(output));
        Assert.Contains("[log] DECK OF CARDS : Pile empty, shuffling the deck again\n[log] PLAYER DECK MANAGER : Hand is full 5/5", output);
        Assert.Equal(new[] { "STAFF_SWIPE", "STAFF_SWIPE", "MINOR_HEALING", "STAFF_SWIPE", "MINOR_HEALING" }, Hand(After(output, "Turn 2 starts")));
    }

    /// <summary>A second copy of a card in the hand shows as its own path (#2), which plays it.</summary>
    [Fact]
    public void ASecondCopyInTheHandShowsItsOwnPathThatPlaysIt()
    {
        string output = Run(1, "show\ndrag MINOR_HEALING_POTION#2 Player\nwait 1\nshow\n");

        Assert.Contains("MINOR_HEALING_POTION#2: [button]", output);
        Assert.Contains("[log] COMBAT : MINOR_HEALING_POTION played", output);
        Assert.DoesNotContain("MINOR_HEALING_POTION#2", Last(output, "HP: "));
    }

    [Fact]
    public void ATarotGivenToAFullHandIsLost()
    {
        string output = Run(1, HallsTurnedWest + "drag TRAP_IN_A_BOTTLE Tile_2_1\nclick East/Spawner/EncounterTrapSmallSpikes\nwait 1\nshow\n");

        Assert.Contains("[warning] PLAYER DECK MANAGER : hand is full, tarot SAGITTA (2 charge(s)) is lost.", output);
        Assert.Contains("disarmed, 2 charge(s) to SAGITTA: LostHandFull", output);
        Assert.DoesNotContain("SAGITTA: [button]", output);
    }

    [Fact]
    public void ARandomSpawnerSkipsAnEncounterAtItsFloorLimitInTheSpawnLedger()
    {
        // Saved at turn 1, then: level 3 (the Crossing's loot always shows), the Crossing (deck index 2) dealt next, and an
        // iron key ledger entry (at most two a floor). With seed 1 the Crossing's loot draws the iron key first.
        string Loot(int floorCount, int runCount)
        {
            string data = NewDataDir();
            Run(1, SaveRun, data);
            EditSnapshot(data, ("\"DungeonLevel\": 1,", "\"DungeonLevel\": 3,"), ("(\"DungeonDeckOrder\": \\[)", "${1}2,"),
                ("(\"OriginTurn\": 0,\\s*\"Entries\": \\[)", $"${{1}}{{\"EntityId\":1000,\"FloorCount\":{floorCount},\"RunCount\":{runCount},\"LastSpawnTurn\":1}},"));
            string output = Resume(data, HallsTurnedEast + "drag TileCard_Crossing Cell_1_0\nwait 1\n");
            return Regex.Match(After(output, "Tile_Crossing placed"), "PLAYER : Picked .*").Value;
        }

        Assert.Equal("PLAYER : Picked 1 IRON_KEYS", Loot(1, 9));
        Assert.Equal("PLAYER : Picked 5 ITEM_GOLD_COIN", Loot(2, 2));
    }
}
