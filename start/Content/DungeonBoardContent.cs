using Dungeon;
using DungeonTileInteractions;
using DungeonTiles;
using GameEvents;
using TMPro;
using UI;
using UnityEngine;

namespace Start.Data
{
    /// <summary>
    /// The board's scene objects for the run screen: the board (controller, tile builder, movement), the dungeon
    /// builder, the tile interaction and game event managers, and the debug overlay; they are handed to GlobalManager.
    /// </summary>
    public static class DungeonBoardContent
    {
        /// <summary>
        /// Builds the board under the parent; the board controller sits on the child "DungeonBoard" (tile cards read
        /// the parent's scale), the movement pans the parent.
        /// </summary>
        public static void Build(Transform parent)
        {
            DungeonContent.Build();
            DungeonBoardMovement movement = parent.gameObject.AddComponent<DungeonBoardMovement>();

            GameObject board = new GameObject("DungeonBoard");
            board.transform.SetParent(parent, false);
            DungeonBoardController controller = board.AddComponent<DungeonBoardController>();
            StandIn.Content.Set(controller, "_dungeonTileBuilder", board.AddComponent<DungeonTileBuilder>());

            GameObject managers = new GameObject("DungeonManagers");
            managers.transform.SetParent(parent, false);
            DungeonBuilder builder = managers.AddComponent<DungeonBuilder>();
            DungeonTileInteractionManager interactionManager = managers.AddComponent<DungeonTileInteractionManager>();
            GameEventManager gameEventManager = managers.AddComponent<GameEventManager>();

            GameObject overlay = new GameObject("DebugOverlay");
            overlay.transform.SetParent(parent, false);
            DebugOverlayController debugOverlay = overlay.AddComponent<DebugOverlayController>();
            TMP_Text[] lines = new TMP_Text[3];
            for (int i = 0; i < lines.Length; i++)
            {
                GameObject line = new GameObject("Debug" + (i + 1));
                line.transform.SetParent(overlay.transform, false);
                lines[i] = line.AddComponent<TextMeshProUGUI>();
            }
            StandIn.Content.Set(debugOverlay, "_debugTextArray", lines);

            Managers.GlobalManager globalManager = Start.Scenes.FrontScene.GlobalManager;
            StandIn.Content.Set(globalManager, "_dungeonBoardController", controller);
            StandIn.Content.Set(globalManager, "_dungeonBoardMovement", movement);
            StandIn.Content.Set(globalManager, "_dungeonBuilder", builder);
            StandIn.Content.Set(globalManager, "_dungeonTileInteractionManager", interactionManager);
            StandIn.Content.Set(globalManager, "_gameEventManager", gameEventManager);
            StandIn.Content.Set(globalManager, "_debugOverlayController", debugOverlay);
        }
    }
}
