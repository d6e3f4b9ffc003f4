/*
 * Builds the run part of DungeonScene in code: one RunManagers object carries the game, drag,
 * deck, card, board and sound components, which are then registered on the GlobalManager taken
 * from FrontScene. The run screen is built under an inactive Run root. Board content is built
 * first, and its controllers are found with inactive search and wired into the board manager and
 * the GlobalManager. The player, hands, draw pile, depth widget and pause menu follow. GameManager
 * is given both the run root and the hub menu root. Each setup in RunContent.Setups then gets a
 * button on the hub's Dungeons page. FrontScene's GlobalManager, Menu and DungeonsPage must exist
 * before Build runs.
 */
using Buffs;
using DecksOfCards;
using Game;
using Game.Experience;
using Game.Objective;
using Game.Save;
using Interaction;
using Inventory;
using Player;
using Sound;
using Start.Data;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The run's part of DungeonScene: the run managers, the run screen (board, hand, dungeon cards, player texts, depth,
    /// pause menu) and one button per dungeon on the hub's Dungeons page.
    /// </summary>
    public static class RunScene
    {
        public static void Build()
        {
            GameObject managers = new GameObject("RunManagers");
            GameManager gameManager = managers.AddComponent<GameManager>();
            DragController dragController = managers.AddComponent<DragController>();
            PlayerDeckManager playerDeckManager = managers.AddComponent<PlayerDeckManager>();
            DeckOfCards deckOfCards = managers.AddComponent<DeckOfCards>();
            CardManager cardManager = managers.AddComponent<CardManager>();
            DungeonBoardManager boardManager = managers.AddComponent<DungeonBoardManager>();
            SoundBoard soundBoard = managers.AddComponent<SoundBoard>();
            // Each tile and hand cue is a new SoundCue on the Sfx group, while button hover reuses
            // the shared FrontContent cue.
            StandIn.Content.Set(soundBoard, "_dungeonTileRotationCue", Cue("tile_rotate"));
            StandIn.Content.Set(soundBoard, "_dungeonTilePlacedCue", Cue("tile_placed"));
            StandIn.Content.Set(soundBoard, "_dungeonTileMovedCue", Cue("tile_moved"));
            StandIn.Content.Set(soundBoard, "_playerCardHandResetCue", Cue("hand_reset"));
            StandIn.Content.Set(soundBoard, "_uiButtonOverCue", FrontContent.HoverCue);

            Managers.GlobalManager globalManager = FrontScene.GlobalManager;
            StandIn.Content.Set(globalManager, "_gameManager", gameManager);
            // The objective system, experience manager and content registry are added inline, so
            // the GlobalManager holds the only references kept to them here.
            StandIn.Content.Set(globalManager, "_gameObjectiveSystem", managers.AddComponent<GameObjectiveSystem>());
            StandIn.Content.Set(globalManager, "_dragController", dragController);
            StandIn.Content.Set(globalManager, "_experienceManager", managers.AddComponent<ExperienceManager>());
            StandIn.Content.Set(globalManager, "_runContentRegistry", managers.AddComponent<RunContentRegistry>());
            StandIn.Content.Set(globalManager, "_playerDeckManager", playerDeckManager);
            StandIn.Content.Set(globalManager, "_cardManager", cardManager);
            // The Input System raises started once when an action begins, so each press of rotate
            // or cancel reaches the drag controller once.
            StandIn.InputActions.Get("rotate").started += dragController.OnRotate;
            StandIn.InputActions.Get("cancel").started += dragController.OnCancel;

            // The run screen, shown while a run is on.
            GameObject run = new GameObject("Run");
            // Deactivating the root before children are added delays Awake on everything built
            // beneath it until the run is shown, so the fields set below are in place by then.
            run.SetActive(false);
            GameObject board = new GameObject("Board");
            board.transform.SetParent(run.transform, false);
            DungeonBoardContent.Build(board.transform);
            // The true argument makes the search include inactive objects; without it nothing
            // under the inactive Run root would be found.
            StandIn.Content.Set(boardManager, "_dungeonBoardController", board.GetComponentInChildren<Dungeon.DungeonBoardController>(true));
            StandIn.Content.Set(boardManager, "_dungeonBoardMovement", board.GetComponentInChildren<Dungeon.DungeonBoardMovement>(true));
            StandIn.Content.Set(globalManager, "_dungeonBoardController", board.GetComponentInChildren<Dungeon.DungeonBoardController>(true));
            StandIn.Content.Set(globalManager, "_dungeonBoardMovement", board.GetComponentInChildren<Dungeon.DungeonBoardMovement>(true));
            StandIn.Content.Set(globalManager, "_dungeonBuilder", board.GetComponentInChildren<Dungeon.DungeonBuilder>(true));
            StandIn.Content.Set(globalManager, "_dungeonTileInteractionManager", board.GetComponentInChildren<DungeonTileInteractions.DungeonTileInteractionManager>(true));
            StandIn.Content.Set(globalManager, "_gameEventManager", board.GetComponentInChildren<GameEvents.GameEventManager>(true));
            StandIn.Content.Set(globalManager, "_debugOverlayController", board.GetComponentInChildren<DebugOverlayController>(true));

            PlayerInstance player = BuildPlayer(run.transform);
            // The player is registered on the GameContext component that sits on the
            // GlobalManager's own object.
            StandIn.Content.Set(globalManager.GetComponent<GameContext>(), "_playerInstance", player);

            CardHandLayout hand = FrontContent.Node(run.transform, "Hand", typeof(CardHandLayout)).GetComponent<CardHandLayout>();
            CardHandLayout dungeonCards = FrontContent.Node(run.transform, "DungeonCards", typeof(CardHandLayout)).GetComponent<CardHandLayout>();
            // Only the dungeon card row is switched off here; the player hand keeps its default
            // for this flag.
            StandIn.Content.Set(dungeonCards, "_raisesHandChanged", false);
            // An empty node whose transform marks where the top card of the draw pile sits.
            GameObject topCard = FrontContent.Node(run.transform, "DrawPile");
            StandIn.Content.Set(playerDeckManager, "_cardHandLayout", hand);
            StandIn.Content.Set(playerDeckManager, "_deckOfCardsId", Enums.DeckOfCardsId.PLAYER_DECK);
            StandIn.Content.Set(playerDeckManager, "_deckOfCards", deckOfCards);
            StandIn.Content.Set(playerDeckManager, "_topCardPosition", topCard.transform);

            GameObject depth = FrontContent.Node(run.transform, "Depth", typeof(DungeonDeepWidget));
            FrontContent.Text(depth.transform, "DepthLabel", "Depth");
            // The label is fixed text; the widget holds only the value text, which starts at "0".
            StandIn.Content.Set(depth.GetComponent<DungeonDeepWidget>(), "_valueText", FrontContent.Text(depth.transform, "DepthValue", "0"));

            BuildPauseMenu(run.transform);

            StandIn.Content.Set(gameManager, "_runRoot", run);
            // The hub root is the menu from FrontScene, so the run screen and the hub are both
            // known to one GameManager.
            StandIn.Content.Set(gameManager, "_hubRoot", FrontScene.Menu.gameObject);
            StandIn.Content.Set(gameManager, "_dungeonCardLayout", dungeonCards);
            StandIn.Content.Set(gameManager, "_dungeonBoardManager", boardManager);
            StandIn.Content.Set(gameManager, "_victoryTrack", new MusicTrack { Clip = Art.Clip("victory_theme", 30f), MixerGroup = FrontContent.Group("Music") });
            StandIn.Content.Set(gameManager, "_defeatTrack", new MusicTrack { Clip = Art.Clip("defeat_theme", 30f), MixerGroup = FrontContent.Group("Music") });

            // One button per setup, in list order; an empty list leaves the page without dungeon
            // buttons.
            foreach (GameSetupData setup in RunContent.Setups)
            {
                BuildDungeonButton(FrontScene.DungeonsPage.transform, setup);
            }
        }

        private static SoundCue Cue(string name)
        {
            // Builds a new cue on every call, routed to the Sfx mixer group.
            return new SoundCue { Clip = Art.Clip(name, 0.3f), MixerGroup = FrontContent.Group("Sfx") };
        }

        /// <summary>
        /// The hero on the board with its buffs, run bag and HP / AP / resources texts.
        /// </summary>
        private static PlayerInstance BuildPlayer(Transform parent)
        {
            // All player components share one object, and the three texts are created as its
            // children.
            GameObject playerObject = FrontContent.Node(parent, "Player", typeof(PlayerInstance), typeof(BuffManager),
                typeof(PlayerBuffTargetAdapter), typeof(InventoryController), typeof(GearInventoryController));
            PlayerInstance player = playerObject.GetComponent<PlayerInstance>();
            StandIn.Content.Set(player, "_inventoryController", playerObject.GetComponent<InventoryController>());
            StandIn.Content.Set(player, "_gearInventoryController", playerObject.GetComponent<GearInventoryController>());
            StandIn.Content.Set(player, "_hpText", FrontContent.Text(playerObject.transform, "HP", "HP"));
            StandIn.Content.Set(player, "_actionPointsText", FrontContent.Text(playerObject.transform, "AP", "AP"));
            StandIn.Content.Set(player, "_resourcesText", FrontContent.Text(playerObject.transform, "Resources", "-"));
            return player;
        }

        /// <summary>
        /// "Menu" opens the pause menu, a canvas over the run screen whose image blocks the pointer behind its buttons: Save
        /// (and exit), Leave (the run ends as a retreat) and Resume.
        /// </summary>
        private static void BuildPauseMenu(Transform parent)
        {
            Button open = FrontContent.Button(parent, "Menu", "Menu");
            // The pause menu is its own canvas and starts hidden; only the Menu button's listener
            // shows it.
            GameObject pauseMenu = FrontContent.Node(parent, "PauseMenu", typeof(Canvas), typeof(Image));
            pauseMenu.SetActive(false);
            open.onClick.AddPersistentListener(pauseMenu, "SetActive", true);

            Button save = FrontContent.Button(pauseMenu.transform, "Save", "Save and exit");
            CommandPauseRun pauseRun = save.gameObject.AddComponent<CommandPauseRun>();
            // The message object is handed to CommandPauseRun along with the save button it
            // belongs to.
            TextMeshProUGUI cannotSave = FrontContent.Text(pauseMenu.transform, "CannotSave", "The run cannot be saved now");
            StandIn.Content.Set(pauseRun, "_saveButton", save);
            StandIn.Content.Set(pauseRun, "_cannotSaveMessageObject", cannotSave.gameObject);
            // Persistent listeners run in the order added, so the menu is hidden before PauseRun
            // is called.
            save.onClick.AddPersistentListener(pauseMenu, "SetActive", false);
            save.onClick.AddPersistentListener(pauseRun, "PauseRun");

            Button leave = FrontContent.Button(pauseMenu.transform, "Leave", "Leave");
            CommandLeaveGame leaveGame = leave.gameObject.AddComponent<CommandLeaveGame>();
            // The label is read from the Leave button's own object.
            StandIn.Content.Set(leaveGame, "_label", leave.GetComponent<TextMeshProUGUI>());
            leave.onClick.AddPersistentListener(pauseMenu, "SetActive", false);
            // As with Save, the menu closes first and then LeaveGame runs.
            leave.onClick.AddPersistentListener(leaveGame, "LeaveGame");

            Button resume = FrontContent.Button(pauseMenu.transform, "Resume", "Resume");
            resume.onClick.AddPersistentListener(pauseMenu, "SetActive", false);
        }

        /// <summary>
        /// A dungeon on the Dungeons page: its card (name, description, mode, tier, malus), the saved-run marker, and a
        /// click that starts or resumes its run.
        /// </summary>
        private static void BuildDungeonButton(Transform parent, GameSetupData setup)
        {
            // With a tag such as "crypt", the object is named "Dungeon_crypt" and its illustration
            // sprite below is "dungeon_crypt"; the button's caption is the setup's name label.
            Button button = FrontContent.Button(parent, "Dungeon_" + setup.DungeonTag, setup.DungeonNameLabel);
            GameObject node = button.gameObject;
            GameStarter starter = node.AddComponent<GameStarter>();
            StandIn.Content.Set(starter, "_gameSetupData", setup);
            // Each button's GameStarter holds its own setup, so the click starts the run for this
            // dungeon.
            button.onClick.AddPersistentListener(starter, "StartGame");

            DungeonInfoController info = node.AddComponent<DungeonInfoController>();
            // The dungeon name text is the button's own text, while the description starts empty.
            StandIn.Content.Set(info, "_dungeonName", node.GetComponent<TextMeshProUGUI>());
            StandIn.Content.Set(info, "_dungeonDescription", FrontContent.Text(node.transform, "Description", string.Empty));
            Image illustration = FrontContent.Node(node.transform, "Illustration", typeof(Image)).GetComponent<Image>();
            illustration.sprite = Art.Sprite("dungeon_" + setup.DungeonTag);
            StandIn.Content.Set(info, "_illustrationImage", illustration);
            StandIn.Content.Set(info, "_floorWidget", FrontContent.Text(node.transform, "Floors", "Floors").gameObject);
            StandIn.Content.Set(info, "_deepWidget", FrontContent.Text(node.transform, "Deep", "Endless depth").gameObject);
            GameObject tier = FrontContent.Node(node.transform, "Tier");
            FrontContent.Text(tier.transform, "TierLabel", "Tier");
            StandIn.Content.Set(info, "_tierWidget", tier);
            StandIn.Content.Set(info, "_tierText", FrontContent.Text(tier.transform, "TierValue", string.Empty));
            // The malus text serves as both the widget object and its text.
            TextMeshProUGUI malus = FrontContent.Text(node.transform, "Malus", string.Empty);
            StandIn.Content.Set(info, "_tierTransferWidget", malus.gameObject);
            StandIn.Content.Set(info, "_tierTransferText", malus);

            DungeonExplorationButtonController exploration = node.AddComponent<DungeonExplorationButtonController>();
            StandIn.Content.Set(exploration, "_snapshotPresent", FrontContent.Text(node.transform, "SavedRun", "Saved run").gameObject);
            // The exploration controller shares this button's starter, and the SavedRun marker is
            // handed to it.
            StandIn.Content.Set(exploration, "_gameStarter", starter);
        }
    }
}
