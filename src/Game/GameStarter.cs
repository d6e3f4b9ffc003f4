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

        public GameSetupData GameSetupData => _gameSetupData;

        /// <summary>
        /// Shows this dungeon on the dungeon card beside the starter.
        /// </summary>
        private void Start()
        {
            if (_gameSetupData != null && TryGetComponent(out UI.DungeonInfoController dungeonInfo))
            {
                dungeonInfo.SetupByGameData(_gameSetupData);
            }
        }

        /// <summary>
        /// Whether this dungeon's run snapshot is in the open campaign's folder.
        /// </summary>
        public bool HasResumableRun()
        {
            return _gameSetupData != null && RunSnapshotStore.Exists(_gameSetupData.DungeonTag);
        }

        /// <summary>
        /// The dungeon button's action.
        /// </summary>
        public void StartGame()
        {
            GameManager gameManager = GlobalManager.GameManager;
            if (gameManager == null || _gameSetupData == null)
            {
                Debug.LogError("GAME STARTER : Missing GameManager or GameSetupData on " + name);
                return;
            }

            if (HasResumableRun() && RunSnapshotStore.TryRead(_gameSetupData.DungeonTag, out RunSnapshot snapshot))
            {
                gameManager.ResumeRun(_gameSetupData, snapshot);
                return;
            }

            gameManager.StartRun(_gameSetupData);
        }
    }
}
