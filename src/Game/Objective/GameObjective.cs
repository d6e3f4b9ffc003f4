using UnityEngine;

namespace Game.Objective
{
    /// <summary>
    /// One goal of a dungeon. The run is a success once every objective is achieved. Progress is
    /// a count, so a saved run keeps it.
    /// </summary>
    public abstract class GameObjective : MonoBehaviour
    {
        protected int _progress;

        public int Progress => _progress;

        public abstract bool Achieved();

        public void SetProgress(int progress)
        {
            _progress = progress;
        }
    }
}
