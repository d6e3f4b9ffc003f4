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
    /// builder, the tile interaction and game event managers, and the debug overlay.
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
            parent.gameObject.AddComponent<DungeonBoardMovement>();

            GameObject board = new GameObject("DungeonBoard");
            board.transform.SetParent(parent, false);
            DungeonBoardController controller = board.AddComponent<DungeonBoardController>();
            StandIn.Content.Set(controller, "_dungeonTileBuilder", board.AddComponent<DungeonTileBuilder>());

            GameObject managers = new GameObject("DungeonManagers");
            managers.transform.SetParent(parent, false);
            managers.AddComponent<DungeonBuilder>();
            managers.AddComponent<DungeonTileInteractionManager>();
            managers.AddComponent<GameEventManager>();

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
        }
    }
}
