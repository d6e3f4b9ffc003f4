using Game;
using Managers;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A dungeon entry in the menu. It shows the saved-run marker only when its own dungeon has a
    /// resumable run on disk.
    /// </summary>
    public class DungeonExplorationButtonController : MonoBehaviour
    {
        [Tooltip("SnapshotPresent child. Enabled when this dungeon has a resumable run.")]
        [SerializeField]
        private GameObject _snapshotPresent;

        [Tooltip("GameStarter of this dungeon. Per-instance: it carries the GameSetupData that identifies which dungeon this button is for.")]
        [SerializeField]
        private GameStarter _gameStarter;

        private void OnEnable()
        {
            RefreshSnapshotPresent();
        }

        private void RefreshSnapshotPresent()
        {
            // With a reference missing, the error is logged and the marker is left as it was.
            if (_snapshotPresent == null || _gameStarter == null)
            {
                Debug.LogError("DUNGEON EXPLORATION BUTTON : Missing references on " + gameObject.name, this);
                return;
            }
            // The SnapshotPresent child shows the SAVED-RUN indicator: it must reflect only
            // a resumable run waiting on disk, NOT whether a run is currently live.
            bool snapshotAvailable = GlobalManager.Instance != null && _gameStarter.HasResumableRun();
            _snapshotPresent.SetActive(snapshotAvailable);
        }
    }
}
