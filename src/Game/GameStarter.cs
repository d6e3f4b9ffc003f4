using Game.Save;
using Managers;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Starts the run of one dungeon from its menu button: resumes the saved run when one is on
    /// disk, otherwise starts a new run.
    /// </summary>
    public class GameStarter : MonoBehaviour
    {
        [SerializeField] private GameSetupData _gameSetupData;

        /// <summary>
        /// Shows this dungeon on the dungeon card beside the starter.
        /// </summary>
        private void Start()
        {
            GetComponent<UI.DungeonInfoController>().SetupByGameData(_gameSetupData);
        }

        /// <summary>
        /// Whether this dungeon's run snapshot is in the open campaign's folder.
        /// </summary>
        public bool HasResumableRun()
        {
            return RunSnapshotStore.Exists(_gameSetupData.DungeonTag);
        }

        /// <summary>
        /// The dungeon button's action.
        /// </summary>
        public void StartGame()
        {
            if (RunSnapshotStore.TryRead(_gameSetupData.DungeonTag, out RunSnapshot snapshot))
            {
                GlobalManager.GameManager.ResumeRun(_gameSetupData, snapshot);
                return;
            }

            GlobalManager.GameManager.StartRun(_gameSetupData);
        }
    }
}
