/*
 * End-to-end tests of how a run ends, saves and resumes, driven by command strings joined from the
 * constants below. A typical test starts a guild with New and saves the run. It then rewrites
 * fields of that dungeon's snapshot JSON through EditSnapshot and relaunches with Continue, so the
 * game resumes from the edited state. Assertions read the logs, the screens split by Screens, and
 * the saved account through Total and Entry.
 */
using System.Text.Json.Nodes;
using Enums;
using Xunit;
using static Game.Tests.GamePlayer;

namespace Game.Tests;

/// <summary>The end of a run, its save and resume, floors and depth, and the rules under them:
/// experience transfer, per-dungeon records, guild items returning, snapshot round trip. The Sunken Tower (floors,
/// tier 2) is three rows high: a Corridor at (2,1) reaches its stairs, and each floor deals Corridor, Shrine, Lair,
/// Halls, Crossing, Touchy Cactus and Trap in a Bottle at once. The Abyss (endless, tier 3) deals Crossings and Lairs: Crossings
/// at (2,1) and (2,2) reach its exit.</summary>
public class RunEndTests
{
    /// <summary>
    /// Every piece ends in a newline, and most end with a one-second wait, so pieces join by plain
    /// concatenation.
    /// </summary>
    private const string Dungeons = "click Dungeons\nwait 1\n";
    private const string Tower = "click Dungeon_tower\nwait 1\n";
    private const string Abyss = "click Dungeon_abyss\nwait 1\n";
    /// <summary>
    /// Each use ends a tower floor, so using it twice in one run reaches floor 3.
    /// </summary>
    private const string ClimbTower = "drag TileCard_Corridor Cell_2_1\nwait 1\n";
    private const string AbyssExit = "drag TileCard_Crossing Cell_2_1\nwait 1\ndrag TileCard_Crossing Cell_2_2\nwait 1\n";
    /// <summary>
    /// Save writes the snapshot and returns to the hub, and picking the same dungeon later resumes
    /// that run.
    /// </summary>
    private const string SaveRun = "click Menu\nclick Save\nwait 1\n";
    /// <summary>
    /// Leave ends the run: RETREAT while the objective is open, VICTORY once the exit was reached.
    /// Either way the snapshot is deleted.
    /// </summary>
    private const string LeaveRun = "click Menu\nclick Leave\nwait 1\n";

    /// <summary>Turn 1: Halls turned south at (1,0) (its gold room explored, its trap room not); turn 2: the potion's
    /// buff, the trap bottled into a Sagitta tarot, a cactus planted.</summary>
    private const string HallsTrapAndCactus = "hover TileCard_Halls\nkey rotate\nkey rotate\ndrag TileCard_Halls Cell_1_0\nwait 1\n"
        + "drag MINOR_HEALING_POTION Player\ndrag TRAP_IN_A_BOTTLE Tile_1_0\nclick EncounterTrapSmallSpikes\nwait 1\n"
        + "drag TOUCHY_CACTUS Tile_1_0\nclick Selector\nwait 1\n";

    /// <summary>A new guild opens the Dungeons page, then the commands run.</summary>
    private static string New(string data, string commands) => NewGuild(data, "Wolves", Dungeons + commands);

    /// <summary>Continues the last campaign on the Dungeons page.</summary>
    private static string Continue(string data, string commands) => Play(data, "click Continue\nwait 1\n" + Dungeons + commands);

    /// <summary>
    /// Hands Edit a transform that parses the snapshot text, applies the caller's change to the
    /// tree and writes it back compact. Used between a save and a Continue, so the resumed run
    /// starts from the edited values.
    /// </summary>
    private static void EditSnapshot(string data, string dungeon, Action<JsonNode> edit) => Edit(Snapshot(data, dungeon), text =>
    {
        JsonNode json = JsonNode.Parse(text);
        edit(json);
        return json.ToJsonString();
    });

    /// <summary>Snapshot item entries: item, amount, ...</summary>
    private static JsonArray Items(params object[] items) =>
        new(items.Chunk(2).Select(item => (JsonNode)new JsonObject { ["Key"] = (int)(ItemId)item[0], ["Amount"] = (int)item[1] }).ToArray());

    /// <summary>
    /// Reads one integer property of the saved account, such as Xp or TotalGamesPlayed.
    /// </summary>
    private static int Total(string data, string name) => SavedAccount(data).GetProperty(name).GetInt32();

    [Fact]
    public void LeaveEndsTheRunAsARetreatBanksTheTotalsAndTheLootThenTheHubShows()
    {
        string data = NewDataDir();
        // The Shrine at (3,0) is the one placed tile counted in TotalPlacedTiles below.
        New(data, Tower + "drag TileCard_Shrine Cell_3_0\nwait 1\n" + SaveRun);
        // Two tome pages picked up before the save are in the run bag.
        EditSnapshot(data, "tower", json => json["BagItems"] = Items(ItemId.ITEM_TOME_PAGES, 2));
        // The menu is shown before Leave, so its three buttons are checked, then the hub is shown
        // after the run ends.
        string output = Continue(data, Tower + "click Menu\nshow\nclick Leave\nwait 1\nshow\n");

        Assert.Contains("Save: Save and exit [button]\nLeave: Abandon the run [button]\nResume: Resume [button]", output);
        Assert.Contains("[log] GAME MANAGER : Run outcome RETREAT", output);
        // A retreat earns no completion bonus, so 0 PX reaches the guild whatever the percent.
        Assert.Contains("[log] GAME_END : PX 0 x 100% = 0 to the guild (Prestige 1 at run start, dungeon tier 2).", output);
        // The two pages written into BagItems become the one banked loot stack, and the vault
        // holds 2.
        Assert.Contains("[log] GUILD : 2 x ITEM_TOME_PAGES banked in the vault.", output);
        Assert.Contains("[log] TELEMETRY : run ended: 1 loot stack(s) banked, 0 gear stack(s) found", output);
        Assert.Contains("[log] CardManager : Destroying", output);
        // Screens gives each shown screen as an array of lines, and the last screen's first line
        // is the hub title.
        string hub = Screens(output).Last().First();
        Assert.Equal("Title: Dungeons", hub);
        Assert.Equal(1, Total(data, "TotalGamesPlayed"));
        Assert.Equal(1, Total(data, "TotalGamesRetreated"));
        Assert.Equal(1, Total(data, "TotalPlacedTiles"));
        Assert.Equal(2, Total(data, "TotalExploredTiles"));
        Assert.Equal(1, Entry(data, "Properties", "dungeon_tower"));
        Assert.Equal(2, Entry(data, "Vault", "ITEM_TOME_PAGES"));
    }

    [Fact]
    public void DeathBanksADefeatAndASecuredObjectiveThenLeaveAVictoryEachWithItsTrackAndNoBuffOutlivesTheRun()
    {
        string data = NewDataDir();
        New(data, Tower + SaveRun);
        // At 1 HP, the goblin's 1 damage after the staff swipe takes the player to 0 and ends the
        // run in DEFEAT.
        EditSnapshot(data, "tower", json => json["UnitHP"] = 1);
        // After the defeat, a fresh tower run drinks a potion for the buff and climbs to meet the
        // objective. Leave then ends it as a victory, and an abyss run starts and is shown.
        string output = Continue(data, Tower + "drag TileCard_Lair Cell_2_1\nwait 1\ndrag STAFF_SWIPE EncounterGoblin\nwait 1\n"
            + Tower + "drag MINOR_HEALING_POTION Player\n" + ClimbTower + "click Menu\nshow\nclick Leave\nwait 1\n" + Abyss + "show\n");

        // The defeat and victory checks search only the output taken after their trigger lines, so
        // lines of the other run cannot satisfy them.
        string defeat = After(output, "player takes 1 PHYSICAL damage from COMBAT (HP 1 -> 0)");
        Assert.Contains("[log] GAME MANAGER : Run outcome DEFEAT", defeat);
        Assert.Contains("[audio] play 'defeat_theme'", defeat);
        string victory = After(output, "[log] GAME OBJECTIVE : ReachTheExit 1/1");
        Assert.Contains("Leave: Leave with the spoils [button]", victory);
        Assert.Contains("[log] GAME MANAGER : Run outcome VICTORY", victory);
        Assert.Contains("[log] EXPERIENCE MANAGER : Completion bonus of 10 PX", victory);
        Assert.Contains("[audio] play 'victory_theme'", victory);
        // The potion's healing buff is shown while the victorious run is open, yet no BuffWidget
        // appears once the abyss run starts.
        Assert.Contains("BuffWidget_healing_over_time", victory);
        Assert.DoesNotContain("BuffWidget", After(output, "New run in abyss"));
        // Two runs: one lost and one won. Neither is a retreat, so Leave after the objective does
        // not count as one.
        Assert.Equal(2, Total(data, "TotalGamesPlayed"));
        Assert.Equal(1, Total(data, "TotalGamesLost"));
        Assert.Equal(0, Total(data, "TotalGamesRetreated"));
        Assert.Equal(1, Entry(data, "Properties", "dungeon_tower_victory"));
        // The saved Xp of 10 is the victory's completion bonus at 100 percent, so the defeat added
        // nothing.
        Assert.Equal(10, Total(data, "Xp"));
    }

    [Fact]
    public void SaveIsOffInCombatAndOnInTheCardTurnWhereItWritesTheSnapshotAndTheHubMarksTheDungeon()
    {
        string data = NewDataDir();
        // The Lair at (2,1) starts combat, and the menu is shown there. Resume closes it and
        // Retreat leaves the fight. The menu is then shown in the card turn, the run is saved, and
        // the hub is shown.
        string output = New(data, Tower + "drag TileCard_Lair Cell_2_1\nwait 1\nclick Menu\nshow\nclick Resume\nclick Retreat\nwait 1\n"
            + "click Menu\nshow\nclick Save\nwait 1\nshow\n");

        List<string[]> screens = Screens(output);
        // screens[^3] is the combat menu, with Save off and the reason line. screens[^2] is the
        // card-turn menu with Save enabled, and screens[^1] is the hub.
        Assert.Contains("Save: Save and exit [button] [off]\nCannotSave: The run cannot be saved now\nLeave:", string.Join("\n", screens[^3]));
        Assert.Contains("Save: Save and exit [button]\nLeave: Abandon the run [button]", string.Join("\n", screens[^2]));
        string id = CampaignId(data);
        // The snapshot path is campaigns/<campaign id>/runSnapshot<dungeon>.json, with no
        // separator before the dungeon key.
        Assert.Contains($"[log] RUN SNAPSHOT : Saved campaigns/{id}/runSnapshottower.json", output);
        Assert.True(File.Exists(Snapshot(data, "tower")));
        string hub = string.Join("\n", screens[^1]);
        Assert.Contains("Dungeon_tower/Tier/TierValue: II\nSavedRun: Saved run\nDungeon_abyss:", hub);
        // Splitting on the marker leaves exactly one piece after it, so only the tower is marked.
        Assert.Single(hub.Split("SavedRun:").Skip(1));
    }

    [Fact]
    public void ResumeShowsTheRunAsSavedAndTheMarkerGoesWhenItEnds()
    {
        string data = NewDataDir();
        // The script builds a board with Halls, the bottled trap, the cactus and a Shrine, then
        // uses the fountain. It shows the run, saves and shows the hub, resumes and shows, and
        // finally leaves and shows the hub.
        string output = New(data, Tower + HallsTrapAndCactus + "drag TileCard_Shrine Cell_3_0\nwait 1\n"
            + "drag MINOR_HEALING Player\nclick EncounterFountainOfSpirit\nwait 1\nshow\n" + SaveRun + "show\n" + Tower + "show\n" + LeaveRun + "show\n");

        List<string[]> screens = Screens(output);
        // A disarmed trap is not rebuilt on resume: that line aside, the run screen is the same.
        string[] Run(string[] screen) => screen.Where(line => !line.StartsWith("EncounterTrapSmallSpikes")).Order().ToArray();
        // screens[^4] is the run before the save, [^3] the hub after it, [^2] the resumed run and
        // [^1] the hub after Leave. The local Run drops the trap's lines and sorts the rest, so
        // line order does not matter.
        string[] before = screens[^4], resumed = screens[^2];
        Assert.Equal(Run(before), Run(resumed));
        string screen = string.Join("\n", resumed);
        // Cactus growth, the recharge count and the tarot's 2 of 3 charges come back from the
        // snapshot rather than being reset.
        Assert.Contains("Growth: Stage 1/3", screen);
        Assert.Contains("Recharge: 2", screen);
        Assert.Contains("deal 2 ranged damage, 1 per charge.\nCharges: 2/3", screen);
        // Exactly one healing buff widget after resume, so restoring does not stack a second copy.
        Assert.Single(screen.Split("BuffWidget_healing_over_time(Clone): ").Skip(1));
        Assert.Contains("[log] GAME MANAGER : Resuming the run in tower at turn 3", output);
        Assert.Contains("[log] DUNGEON BOARD : Board restored with 4 tile(s)", output);
        Assert.Contains("SavedRun: Saved run", string.Join("\n", screens[^3]));
        Assert.DoesNotContain("SavedRun:", string.Join("\n", screens[^1]));
        // Once the resumed run ends, the snapshot is deleted and the hub loses its marker.
        Assert.False(File.Exists(Snapshot(data, "tower")));
        // The gold coins of the Halls' west room, kept in the saved bag, are the guild's once the run ends.
        Assert.Equal(5, Entry(data, "Vault", "ITEM_GOLD_COIN"));
    }

    [Fact]
    public void ExitBuildsTheNextFloorWithoutTheTarotsInHandOrSproutsOrShiftsTheAbyssWhoseDepthGrowsNextTurnAndIsShownOnResume()
    {
        string data = NewDataDir();
        // Shows come in this order: after the tower climb, at the abyss start, after the abyss
        // exit, and after the abyss save and resume.
        string output = New(data, Tower + HallsTrapAndCactus + ClimbTower + "show\n" + LeaveRun + Abyss + "show\n" + AbyssExit + "show\n" + SaveRun + Abyss + "show\n");

        // After the first exit, floor 2 begins. The SAGITTA tarot made from the bottled trap is
        // destroyed, no sprout fires for the planted cactus, and a fresh 5x3 board with a new run
        // deck is built.
        string floor = After(output, "[log] GAME MANAGER : Exit reached");
        Assert.Contains("[log] GAME MANAGER : Floor 2", floor);
        Assert.Contains("[log] PLAYER DECK MANAGER : floor ended, tarot SAGITTA in hand destroyed.", floor);
        Assert.DoesNotContain("SPROUT :", floor);
        Assert.Contains("[log] DUNGEON BUILDER : Built Dungeon_FLOORS (FLOORS, 5x3)", floor);
        Assert.Contains("[log] PLAYER DECK MANAGER : Initializing deck with card set source RunDeck", floor);
        List<string[]> screens = Screens(output);
        // The first floor's Halls tile and its tarot are gone, while the starting swipe and
        // Corridor cards are in hand.
        string nextFloor = string.Join("\n", screens[^4]);
        Assert.DoesNotContain("SAGITTA", nextFloor);
        Assert.DoesNotContain("Tile_1_0", nextFloor);
        Assert.Contains("STAFF_SWIPE: [button]", nextFloor);
        Assert.Contains("TileCard_Corridor: [button]", nextFloor);

        // The abyss starts at depth 0.
        Assert.Contains("DepthValue: 0", string.Join("\n", screens[^3]));
        string shift = After(output, "[log] GAME MANAGER : New run in abyss");
        // After the abyss exit, the shift, the new exit door at (2,3,N), the two-row shift and the
        // start of turn 3 are logged in that order.
        Assert.Contains("[log] GAME MANAGER : The board shifts, depth 1\n[log] DUNGEON BOARD : Tile_ExitDoor placed at (2,3,N)", shift);
        Assert.Contains("[log] DUNGEON BOARD : board shifted by 2 row(s)", shift);
        Assert.Contains("[log] GAME MANAGER : Turn 3 starts", shift);
        Assert.Contains("DepthValue: 1", string.Join("\n", screens[^2]));
        // Depth 1 is saved with the run and shown again after resume.
        Assert.Contains("DepthValue: 1", string.Join("\n", screens[^1]));
    }

    [Fact]
    public void ExperienceReachesTheGuildAtThePercentOfItsRunStartLevelAboveTheDungeonTier()
    {
        string data = NewDataDir();
        // Level 3, 5 experience short of level 4: the tower's bonus levels the guild up, the abyss run starts at 4.
        string output = Saved(data, "\"GuildLevel\":3,\"Xp\":295", Dungeons + Tower + ClimbTower + LeaveRun + Abyss + AbyssExit + LeaveRun);
        // Worked numbers: 10 PX at 75 percent is 7.5, logged as 7, so the fraction is dropped.
        // Both runs start one level above their dungeon's tier and get 75 percent.
        Assert.Contains("[log] GAME_END : PX 10 x 75% = 7 to the guild (Prestige 3 at run start, dungeon tier 2).", output);
        Assert.Contains("[log] GUILD : the guild reaches level 4.", output);
        Assert.Contains("[log] GAME_END : PX 10 x 75% = 7 to the guild (Prestige 4 at run start, dungeon tier 3).", output);
        // 295 + 7 + 7 = 309, so Xp keeps growing across the level-up rather than restarting.
        Assert.Equal(309, Total(data, "Xp"));
    }

    [Fact]
    public void EachDungeonCountsItsRunsAndVictoriesAndKeepsItsHighestFloorAndDepth()
    {
        string data = NewDataDir();
        // A saved abyss depth record of 3 is higher than the single shift reached here, so it must
        // stay 3.
        string output = Saved(data, "\"Properties\":[{\"Key\":\"dungeon_abyss_max_deep\",\"Value\":3}]",
            Dungeons + Tower + ClimbTower + ClimbTower + LeaveRun + Tower + LeaveRun + Abyss + AbyssExit + LeaveRun);

        Assert.Contains("[log] GAME MANAGER : Floor 3", output);
        // The tower ran twice: once climbing two floors and leaving as a victory, once leaving at
        // once as the only retreat.
        Assert.Equal(2, Entry(data, "Properties", "dungeon_tower"));
        Assert.Equal(2, Entry(data, "Properties", "dungeon_tower_max_level"));
        Assert.Equal(1, Entry(data, "Properties", "dungeon_tower_victory"));
        Assert.Equal(1, Entry(data, "Properties", "dungeon_abyss"));
        Assert.Equal(1, Entry(data, "Properties", "dungeon_abyss_max_level"));
        Assert.Equal(3, Entry(data, "Properties", "dungeon_abyss_max_deep"));
        Assert.Equal(1, Entry(data, "Properties", "dungeon_abyss_victory"));
        Assert.Equal(1, Total(data, "TotalGamesRetreated"));
    }

    [Fact]
    public void GuildItemsGoBackToTheMissionBackpackWhatDoesNotFitToTheVaultAndTheRestIsUsedUp()
    {
        string data = NewDataDir();
        // One saved run in each dungeon, so both snapshots can be given guild items before
        // Continue.
        New(data, Tower + SaveRun + Abyss + SaveRun);
        // The run bag and the mission backpack have 12 slots of 999: the tower's lifestones fill the backpack.
        EditSnapshot(data, "tower", json => json["GuildItems"] = Items(ItemId.ITEM_LIFESTONE, 11988));
        EditSnapshot(data, "abyss", json => json["GuildItems"] = Items(ItemId.ITEM_LIFESTONE, 5, ItemId.ITEM_TOME_PAGES, 3));
        string output = Continue(data, Tower + LeaveRun + Abyss + LeaveRun);

        // 12 slots of 999 make 11988, so the tower's lifestones fill the backpack exactly. The
        // abyss then returns 0, and its 5 go to the vault.
        Assert.Contains("[log] GUILD : 11988 x ITEM_LIFESTONE back in the mission backpack.", output);
        Assert.Contains("[log] GUILD : 0 x ITEM_LIFESTONE back in the mission backpack.", output);
        Assert.Contains("[log] GAME_END : 5 x ITEM_LIFESTONE do not fit in the mission backpack and go to the vault.", output);
        // Guild-sent tome pages are used up, not banked, unlike the BagItems pages that reach the
        // vault in the retreat test.
        Assert.Contains("[log] GAME_END : 3 x ITEM_TOME_PAGES sent from the Guild are used up with the run.", output);
        Assert.Equal(5, Entry(data, "Vault", "ITEM_LIFESTONE"));
        Assert.Equal(0, Entry(data, "Vault", "ITEM_TOME_PAGES"));
    }

    [Fact]
    public void SavingAResumedRunWritesTheSameSnapshotKeepsThePreviousAsBakAndTheEndDeletesBoth()
    {
        string data = NewDataDir();
        // The abyss fight is retreated from at 29 HP. The run is saved, then resumed and saved
        // again without a change.
        New(data, Abyss + "drag TileCard_Lair Cell_2_1\nwait 1\ndrag STAFF_SWIPE EncounterGoblin\nwait 1\nclick Retreat\nwait 1\n"
            + SaveRun + Abyss + SaveRun);

        string file = Snapshot(data, "abyss");
        // The earlier save is kept as .bak and matches the new file, since nothing changed in
        // between. No .tmp file remains.
        Assert.Equal(File.ReadAllText(file + ".bak"), File.ReadAllText(file));
        Assert.Contains("\"UnitHP\": 29", File.ReadAllText(file));
        Assert.False(File.Exists(file + ".tmp"));

        // The resumed fight keeps the goblin at 4 HP and the player at 29 of 30. Leave then
        // deletes both the snapshot and its .bak.
        string output = Continue(data, Abyss + "click EncounterGoblin\nwait 1\nshow\n" + LeaveRun);
        Assert.Contains("Creature/HP: HP 4", output);
        Assert.Contains("HP: HP 29/30", output);
        Assert.Contains($"[log] RUN SNAPSHOT : Deleted campaigns/{CampaignId(data)}/runSnapshotabyss.json", output);
        Assert.False(File.Exists(file));
        Assert.False(File.Exists(file + ".bak"));
    }
}
